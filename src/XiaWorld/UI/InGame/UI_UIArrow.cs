/*
 * Wraps a component: after the base build, it binds one controller, one image and one transition,
 * each at index 0 of its own numbering.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_UIArrow : GComponent
	{
		public Controller m_Dir;
		public GImage m_n88;
		public Transition m_t0;

		public const string URL = "ui://0xrxw6g7h1t8c0";

		public static UI_UIArrow CreateInstance()
		{
			return (UI_UIArrow)UIPackage.CreateObject("InGame", "UIArrow");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Dir = GetControllerAt(0);
			m_n88 = (GImage)GetChildAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
