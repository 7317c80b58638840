/*
 * Wraps a task item: after the base parses its XML, it binds two controllers, two children and one
 * transition by index.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TaskItem : GButton
	{
		public Controller m_button;
		public Controller m_Mode;
		public GImage m_n88;
		public GTextField m_title;
		public Transition m_Update;

		public const string URL = "ui://0xrxw6g7mykkjy";

		public static UI_TaskItem CreateInstance()
		{
			return (UI_TaskItem)UIPackage.CreateObject("InGame", "TaskItem");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			// Both controllers are of type Controller, so if their order were swapped in the
			// editor, these two fields would swap with no error.
			m_Mode = GetControllerAt(1);
			m_n88 = (GImage)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
			m_Update = GetTransitionAt(0);
		}
	}
}
