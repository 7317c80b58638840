/*
 * Wraps a command button: once GButton builds itself from XML, ConstructFromXML reads one
 * controller and casts six children by position.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ThingCMDButton : GButton
	{
		public Controller m_button;
		public GImage m_n1;
		public GImage m_n7;
		public GLoader m_icon;
		public GTextField m_title;
		public GTextField m_shift;
		public GTextField m_inputkey;

		public const string URL = "ui://0xrxw6g7s9299g";

		public static UI_ThingCMDButton CreateInstance()
		{
			return (UI_ThingCMDButton)UIPackage.CreateObject("InGame", "ThingCMDButton");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_n7 = (GImage)GetChildAt(1);
			m_icon = (GLoader)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
			// The three text fields at indices 3 to 5 share one type, so reordering them would mix
			// them up silently instead of failing a cast.
			m_shift = (GTextField)GetChildAt(4);
			m_inputkey = (GTextField)GetChildAt(5);
		}
	}
}
