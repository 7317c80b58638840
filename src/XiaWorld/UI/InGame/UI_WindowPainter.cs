/*
 * Typed wrapper for the InGame painter window, a GLabel. ConstructFromXML lets the base class
 * build the children, then stores one controller and ten children in fields by index. Two of those
 * children are GGraph placeholders and three are UI_Button instances.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowPainter : GLabel
	{
		public Controller m_Mode;
		public UI_WindowFrame m_frame;
		public GImage m_n61;
		public GList m_n25;
		public GTextField m_n47;
		public UI_Button m_n51;
		public UI_Button m_n56;
		public GGraph m_n54;
		public GGraph m_Center;
		public UI_Button m_n62;
		public GTextField m_n63;
		public const string URL = "ui://0xrxw6g7icii51";

		public static UI_WindowPainter CreateInstance()
		{
			return (UI_WindowPainter)UIPackage.CreateObject("InGame", "WindowPainter");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// The controller index and the child indices below count from zero in separate lists.
			m_Mode = GetControllerAt(0);
			// If the child order in the design changes, these positional casts break or bind the
			// wrong child.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n61 = (GImage)GetChildAt(1);
			m_n25 = (GList)GetChildAt(2);
			m_n47 = (GTextField)GetChildAt(3);
			m_n51 = (UI_Button)GetChildAt(4);
			m_n56 = (UI_Button)GetChildAt(5);
			m_n54 = (GGraph)GetChildAt(6);
			m_Center = (GGraph)GetChildAt(7);
			m_n62 = (UI_Button)GetChildAt(8);
			m_n63 = (GTextField)GetChildAt(9);
		}
	}
}
