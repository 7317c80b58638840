/*
 * Typed wrapper for the InGame help window. After base.ConstructFromXML builds the children, it
 * stores the five children at positions 0 to 4 in fields, and it reads no controllers or
 * transitions.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowHelp : GComponent
	{
		public UI_WindowFrame m_frame;
		public GImage m_n91;
		public GList m_menu;
		public UI_RichTextHelp m_Text;
		public UI_BackStoryItem m_boss;
		public const string URL = "ui://0xrxw6g79fbec4";

		public static UI_WindowHelp CreateInstance()
		{
			return (UI_WindowHelp)UIPackage.CreateObject("InGame", "WindowHelp");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// The cast fails with InvalidCastException if the child at this index is of another
			// type.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n91 = (GImage)GetChildAt(1);
			m_menu = (GList)GetChildAt(2);
			m_Text = (UI_RichTextHelp)GetChildAt(3);
			m_boss = (UI_BackStoryItem)GetChildAt(4);
		}
	}
}
