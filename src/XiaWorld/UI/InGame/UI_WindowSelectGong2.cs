/*
 * Typed wrapper for the InGame WindowSelectGong2 component. CreateInstance creates it from
 * UIPackage, and ConstructFromXML stores its five children at indices 0 to 4 after the base class
 * has built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSelectGong2 : GComponent
	{
		public GImage m_n56;
		public GList m_list;
		public GImage m_n58;
		public UI_WindowCloseButton m_n59;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7fevgb5";

		public static UI_WindowSelectGong2 CreateInstance()
		{
			return (UI_WindowSelectGong2)UIPackage.CreateObject("InGame", "WindowSelectGong2");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Positional lookups depend on the design keeping this child order.
			m_n56 = (GImage)GetChildAt(0);
			m_list = (GList)GetChildAt(1);
			m_n58 = (GImage)GetChildAt(2);
			m_n59 = (UI_WindowCloseButton)GetChildAt(3);
			m_title = (GTextField)GetChildAt(4);
		}
	}
}
