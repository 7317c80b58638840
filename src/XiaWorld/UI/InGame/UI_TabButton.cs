/*
 * Wraps a tab button: ConstructFromXML binds one controller and four children by index once
 * GButton has built them.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TabButton : GButton
	{
		public Controller m_button;
		public GImage m_n1;
		public GImage m_n2;
		public GImage m_n3;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7hdhl1l";

		public static UI_TabButton CreateInstance()
		{
			// The explicit cast throws if the package object is not this class, and a null result
			// passes through as null.
			return (UI_TabButton)UIPackage.CreateObject("InGame", "TabButton");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_n2 = (GImage)GetChildAt(1);
			m_n3 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
		}
	}
}
