/*
 * Wraps a selectable item button: after the base build, ConstructFromXML takes one controller and
 * casts five children by position.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ThingSelectItem : GButton
	{
		public Controller m_button;
		public GImage m_n196;
		public GLoader m_icon;
		public GImage m_n195;
		public GTextField m_title;
		public UI_FiveForceFlag m_element;

		public const string URL = "ui://0xrxw6g7fevgbg";

		public static UI_ThingSelectItem CreateInstance()
		{
			return (UI_ThingSelectItem)UIPackage.CreateObject("InGame", "ThingSelectItem");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n196 = (GImage)GetChildAt(0);
			m_icon = (GLoader)GetChildAt(1);
			m_n195 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
			// This cast expects the custom UI_FiveForceFlag type, so a plain component at index 4
			// would throw here.
			m_element = (UI_FiveForceFlag)GetChildAt(4);
		}
	}
}
