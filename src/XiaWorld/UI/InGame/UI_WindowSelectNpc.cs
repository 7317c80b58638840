/*
 * Exposes the InGame WindowSelectNpc label through typed fields. Once base.ConstructFromXML has
 * built the children, it caches the six children at indices 0 to 5, including two text fields.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSelectNpc : GLabel
	{
		public UI_WindowFrame m_frame;
		public UI_Button m_n27;
		public GImage m_n30;
		public GList m_n25;
		public GTextField m_n34;
		public GTextField m_n35;
		public const string URL = "ui://0xrxw6g7do0z3b";

		public static UI_WindowSelectNpc CreateInstance()
		{
			return (UI_WindowSelectNpc)UIPackage.CreateObject("InGame", "WindowSelectNpc");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// A child of another type at any of these indices throws InvalidCastException.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n27 = (UI_Button)GetChildAt(1);
			m_n30 = (GImage)GetChildAt(2);
			m_n25 = (GList)GetChildAt(3);
			m_n34 = (GTextField)GetChildAt(4);
			m_n35 = (GTextField)GetChildAt(5);
		}
	}
}
