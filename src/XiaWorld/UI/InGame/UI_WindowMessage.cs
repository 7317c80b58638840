/*
 * Typed wrapper for the InGame message window, a GLabel with two controllers, twenty children and
 * one transition. CreateInstance creates it through UIPackage. ConstructFromXML then runs after
 * the base class has built the component and stores each part in a field by index. The field order
 * mirrors the child order, so adding or moving a child in the design shifts every later index.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowMessage : GLabel
	{
		public Controller m_Btn;
		public Controller m_Mode;
		public UI_WindowFrame m_frame;
		public GTextField m_text;
		public UI_WndBnt m_n27;
		public GGroup m_one;
		public UI_WndBnt m_n30;
		public UI_WndBnt m_n31;
		public GGroup m_two;
		public UI_InputTextField m_input;
		public GGroup m_n35;
		public UI_WndBnt2 m_SuffixBnt;
		public UI_SliderH m_n45;
		public GTextField m_slidertxt;
		public GImage m_n51;
		public GImage m_n52;
		public GTextField m_n53;
		public GGroup m_n54;
		public GImage m_n56;
		public GTextField m_n55;
		public GImage m_n57;
		public GGroup m_tip;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7ic0m35";

		public static UI_WindowMessage CreateInstance()
		{
			return (UI_WindowMessage)UIPackage.CreateObject("InGame", "WindowMessage");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// The two controllers sit at indices 0 and 1 of the controller list, which is separate
			// from the child list read below.
			m_Btn = GetControllerAt(0);
			m_Mode = GetControllerAt(1);
			// Each cast requires the child at that position to have exactly this type, otherwise
			// InvalidCastException is thrown during construction.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_text = (GTextField)GetChildAt(1);
			m_n27 = (UI_WndBnt)GetChildAt(2);
			m_one = (GGroup)GetChildAt(3);
			m_n30 = (UI_WndBnt)GetChildAt(4);
			m_n31 = (UI_WndBnt)GetChildAt(5);
			m_two = (GGroup)GetChildAt(6);
			m_input = (UI_InputTextField)GetChildAt(7);
			m_n35 = (GGroup)GetChildAt(8);
			m_SuffixBnt = (UI_WndBnt2)GetChildAt(9);
			m_n45 = (UI_SliderH)GetChildAt(10);
			m_slidertxt = (GTextField)GetChildAt(11);
			m_n51 = (GImage)GetChildAt(12);
			m_n52 = (GImage)GetChildAt(13);
			m_n53 = (GTextField)GetChildAt(14);
			m_n54 = (GGroup)GetChildAt(15);
			m_n56 = (GImage)GetChildAt(16);
			m_n55 = (GTextField)GetChildAt(17);
			m_n57 = (GImage)GetChildAt(18);
			m_tip = (GGroup)GetChildAt(19);
			// Transitions use their own index, so 0 is the first transition, unrelated to child 0.
			m_t0 = GetTransitionAt(0);
		}
	}
}
