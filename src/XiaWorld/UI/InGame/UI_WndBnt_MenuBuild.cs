using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WndBnt_MenuBuild, the build button of the main menu bar.
	/// </summary>
	public class UI_WndBnt_MenuBuild : GButton
	{
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7fst23v";

		public static UI_WndBnt_MenuBuild CreateInstance()
		{
			return (UI_WndBnt_MenuBuild)UIPackage.CreateObject("InGame", "WndBnt_MenuBuild");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
