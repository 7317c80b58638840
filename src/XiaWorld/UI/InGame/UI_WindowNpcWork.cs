/*
 * Exposes the WindowNpcWork component of the InGame package through typed fields. ConstructFromXML
 * calls the base first so that the children exist, then caches the six children at positions 0 to
 * 5 without reading any controller.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowNpcWork : GLabel
	{
		public UI_WindowFrame m_frame;
		public GList m_n15;
		public GList m_n23;
		public GTextField m_n25;
		public GImage m_n31;
		public UI_Panel_TimePlan m_n24;
		public const string URL = "ui://0xrxw6g7aigs2m";

		public static UI_WindowNpcWork CreateInstance()
		{
			return (UI_WindowNpcWork)UIPackage.CreateObject("InGame", "WindowNpcWork");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// A wrong child type at any index throws InvalidCastException here.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n15 = (GList)GetChildAt(1);
			m_n23 = (GList)GetChildAt(2);
			m_n25 = (GTextField)GetChildAt(3);
			m_n31 = (GImage)GetChildAt(4);
			m_n24 = (UI_Panel_TimePlan)GetChildAt(5);
		}
	}
}
