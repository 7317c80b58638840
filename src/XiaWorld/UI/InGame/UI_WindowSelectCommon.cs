/*
 * Exposes the InGame WindowSelectCommon label through typed fields. After the base class builds
 * the component, ConstructFromXML stores its five children, at positions 0 to 4, with no
 * controllers.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSelectCommon : GLabel
	{
		public UI_WindowFrame m_frame;
		public UI_Button m_n27;
		public GImage m_n30;
		public GList m_n25;
		public GTextField m_n34;
		public const string URL = "ui://0xrxw6g7yvh83t";

		public static UI_WindowSelectCommon CreateInstance()
		{
			return (UI_WindowSelectCommon)UIPackage.CreateObject("InGame", "WindowSelectCommon");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Each cast throws InvalidCastException if the child at that index has another type.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n27 = (UI_Button)GetChildAt(1);
			m_n30 = (GImage)GetChildAt(2);
			m_n25 = (GList)GetChildAt(3);
			m_n34 = (GTextField)GetChildAt(4);
		}
	}
}
