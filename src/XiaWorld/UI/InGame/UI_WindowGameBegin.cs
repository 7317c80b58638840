/*
 * Wraps the InGame WindowGameBegin button and keeps its GGraph, its title text and two transitions
 * once the base construction has built them.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowGameBegin : GButton
	{
		public static UI_WindowGameBegin CreateInstance()
		{
			return (UI_WindowGameBegin)UIPackage.CreateObject("InGame", "WindowGameBegin");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			this.m_n73 = (GGraph)base.GetChildAt(0);
			this.m_title = (GTextField)base.GetChildAt(1);
			// Transitions have their own index list: index 0 is stored as m_leave and index 1 as
			// m_enter, so reordering them in the package swaps the two fields.
			this.m_leave = base.GetTransitionAt(0);
			this.m_enter = base.GetTransitionAt(1);
		}

		public const string URL = "ui://0xrxw6g79fbec3";

		public GGraph m_n73;

		public GTextField m_title;

		public Transition m_leave;

		public Transition m_enter;
	}
}
