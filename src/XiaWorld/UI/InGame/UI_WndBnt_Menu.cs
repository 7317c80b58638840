using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WndBnt_Menu, a button of the main menu bar; its tooltip is chosen by the title text,
	/// and MsgIcon 1 marks a message waiting behind it.
	/// </summary>
	public class UI_WndBnt_Menu : GButton
	{
		public Controller m_MsgIcon;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7ouvlz7";

		public static UI_WndBnt_Menu CreateInstance()
		{
			return (UI_WndBnt_Menu)UIPackage.CreateObject("InGame", "WndBnt_Menu");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_MsgIcon = GetControllerAt(0);
			m_title = (GTextField)GetChildAt(0);
		}
	}
}
