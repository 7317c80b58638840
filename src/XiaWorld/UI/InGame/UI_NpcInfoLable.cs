using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds NpcInfoLable, a caption label of the npc info panels.
	/// </summary>
	public class UI_NpcInfoLable : GLabel
	{
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g77w0301";

		public static UI_NpcInfoLable CreateInstance()
		{
			return (UI_NpcInfoLable)UIPackage.CreateObject("InGame", "NpcInfoLable");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
