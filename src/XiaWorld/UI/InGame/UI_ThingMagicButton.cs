/*
 * Wraps a button: it binds one controller and five children by index after base construction, and
 * CreateInstance builds instances by package and resource name.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ThingMagicButton : GButton
	{
		public Controller m_button;
		public GImage m_n1;
		public GImage m_n7;
		public GLoader m_icon;
		public GImage m_cd;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7b6zr9o";

		public static UI_ThingMagicButton CreateInstance()
		{
			return (UI_ThingMagicButton)UIPackage.CreateObject("InGame", "ThingMagicButton");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_n7 = (GImage)GetChildAt(1);
			m_icon = (GLoader)GetChildAt(2);
			// m_cd and the images at indices 0 and 1 are all GImage, so only their indices keep
			// these fields apart.
			m_cd = (GImage)GetChildAt(3);
			m_title = (GTextField)GetChildAt(4);
		}
	}
}
