/*
 * Wraps a pop-up component: after the base build, it binds six children by index and one
 * transition, m_ShowAni, which can be played to animate the component.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowAchievementShow : GComponent
	{
		public GImage m_n76;
		public GLoader m_n70;
		public GImage m_n71;
		public GImage m_n67;
		public GTextField m_Title2;
		public GTextField m_title;
		public Transition m_ShowAni;

		public const string URL = "ui://0xrxw6g7g125hw";

		public static UI_WindowAchievementShow CreateInstance()
		{
			return (UI_WindowAchievementShow)UIPackage.CreateObject("InGame", "WindowAchievementShow");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n76 = (GImage)GetChildAt(0);
			m_n70 = (GLoader)GetChildAt(1);
			m_n71 = (GImage)GetChildAt(2);
			m_n67 = (GImage)GetChildAt(3);
			m_Title2 = (GTextField)GetChildAt(4);
			// m_Title2 and m_title are both plain text fields, so only indices 4 and 5 decide
			// which field gets which child.
			m_title = (GTextField)GetChildAt(5);
			m_ShowAni = GetTransitionAt(0);
		}
	}
}
