/*
 * Binds a FairyGUI label component from the InGame package to typed fields. CreateInstance builds
 * the component, and ConstructFromXML runs once the base class has built its children, then caches
 * one controller and five children by their position.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowGM : GLabel
	{
		public Controller m_Mode;
		public GList m_n53;
		public UI_WindowFrame m_frame;
		public GList m_n54;
		public GImage m_n58;
		public GTextInput m_n55;
		public const string URL = "ui://0xrxw6g77a6u3p";

		public static UI_WindowGM CreateInstance()
		{
			return (UI_WindowGM)UIPackage.CreateObject("InGame", "WindowGM");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Controllers and children are indexed separately, each starting at zero, so
			// controller 0 and child 0 are different objects.
			m_Mode = GetControllerAt(0);
			m_n53 = (GList)GetChildAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(1);
			m_n54 = (GList)GetChildAt(2);
			m_n58 = (GImage)GetChildAt(3);
			m_n55 = (GTextInput)GetChildAt(4);
		}
	}
}
