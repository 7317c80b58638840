/*
 * Wraps a HUD label: it binds two controllers and four children by index once the base label has
 * parsed its XML.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ThingHUD : GLabel
	{
		public Controller m_Mode;
		public Controller m_TitleMode;
		public GTextField m_title;
		public GImage m_Progress;
		public GList m_NeedList;
		public GTextField m_npctitle;

		public const string URL = "ui://0xrxw6g7swr650";

		public static UI_ThingHUD CreateInstance()
		{
			return (UI_ThingHUD)UIPackage.CreateObject("InGame", "ThingHUD");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			// Nothing tells m_Mode and m_TitleMode apart except controller index 0 and index 1.
			m_TitleMode = GetControllerAt(1);
			m_title = (GTextField)GetChildAt(0);
			m_Progress = (GImage)GetChildAt(1);
			m_NeedList = (GList)GetChildAt(2);
			m_npctitle = (GTextField)GetChildAt(3);
		}
	}
}
