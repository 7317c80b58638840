using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WndBnt, the plain text button of the windows.
	/// </summary>
	public class UI_WndBnt : GButton
	{
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g78zlx4s";

		public static UI_WndBnt CreateInstance()
		{
			return (UI_WndBnt)UIPackage.CreateObject("InGame", "WndBnt");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
