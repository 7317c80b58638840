using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds npctitle_lable, the npc's title shown on top of the npc window.
	/// </summary>
	public class UI_npctitle_lable : GLabel
	{
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7d12nqo";

		public static UI_npctitle_lable CreateInstance()
		{
			return (UI_npctitle_lable)UIPackage.CreateObject("InGame", "npctitle_lable");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
