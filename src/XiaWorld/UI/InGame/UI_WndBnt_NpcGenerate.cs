using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WndBnt_NpcGenerate, one npc of the new-game list; Mode 1 marks the lead.
	/// </summary>
	public class UI_WndBnt_NpcGenerate : GButton
	{
		public Controller m_Mode;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g78vgr70";

		public static UI_WndBnt_NpcGenerate CreateInstance()
		{
			return (UI_WndBnt_NpcGenerate)UIPackage.CreateObject("InGame", "WndBnt_NpcGenerate");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_title = (GTextField)GetChildAt(0);
		}
	}
}
