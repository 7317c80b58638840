/*
 * Wraps a button: after base construction, it binds one controller, five children and one
 * transition by their index in the component.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_SwitchBtn : GButton
	{
		public Controller m_button;
		public GImage m_n0;
		public GImage m_n1;
		public GImage m_n2;
		public GImage m_n4;
		public GTextField m_title;
		public Transition m_t1;

		public const string URL = "ui://0xrxw6g7xko6m7";

		public static UI_SwitchBtn CreateInstance()
		{
			return (UI_SwitchBtn)UIPackage.CreateObject("InGame", "SwitchBtn");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n0 = (GImage)GetChildAt(0);
			m_n1 = (GImage)GetChildAt(1);
			m_n2 = (GImage)GetChildAt(2);
			m_n4 = (GImage)GetChildAt(3);
			m_title = (GTextField)GetChildAt(4);
			// Transitions are numbered on their own, so index 0 here has nothing to do with child
			// 0 or controller 0.
			m_t1 = GetTransitionAt(0);
		}
	}
}
