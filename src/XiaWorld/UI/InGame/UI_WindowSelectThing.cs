/*
 * Typed wrapper for the InGame WindowSelectThing component. After the base class builds it,
 * ConstructFromXML caches only two children, the frame at index 0 and the list at index 1.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSelectThing : GComponent
	{
		public UI_WindowFrame m_frame;
		public GList m_things;
		public const string URL = "ui://0xrxw6g7s29t2v";

		public static UI_WindowSelectThing CreateInstance()
		{
			return (UI_WindowSelectThing)UIPackage.CreateObject("InGame", "WindowSelectThing");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_things = (GList)GetChildAt(1);
		}
	}
}
