/*
 * Wraps a button: it binds two controllers and four children by index after GButton parses its
 * XML.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TimePlanLable : GButton
	{
		public Controller m_Kind;
		public Controller m_button;
		public GLoader m_n108;
		public GTextField m_title;
		public GGraph m_n111;
		public GTextField m_n112;

		public const string URL = "ui://0xrxw6g7v4kf33";

		public static UI_TimePlanLable CreateInstance()
		{
			return (UI_TimePlanLable)UIPackage.CreateObject("InGame", "TimePlanLable");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// The first controller here is m_Kind and m_button is second, while the other buttons
			// in this package put m_button at index 0.
			m_Kind = GetControllerAt(0);
			m_button = GetControllerAt(1);
			m_n108 = (GLoader)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
			m_n111 = (GGraph)GetChildAt(2);
			m_n112 = (GTextField)GetChildAt(3);
		}
	}
}
