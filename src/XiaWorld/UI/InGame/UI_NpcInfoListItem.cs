using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds NpcInfoListItem, one line of a list of the npc panels (such as a work the npc can't do).
	/// </summary>
	public class UI_NpcInfoListItem : GButton
	{
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g73r2bor";

		public static UI_NpcInfoListItem CreateInstance()
		{
			return (UI_NpcInfoListItem)UIPackage.CreateObject("InGame", "NpcInfoListItem");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
