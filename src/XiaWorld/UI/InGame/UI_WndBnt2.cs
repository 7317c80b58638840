using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WndBnt2, the second style of the windows' text button.
	/// </summary>
	public class UI_WndBnt2 : GButton
	{
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7pwkeoj";

		public static UI_WndBnt2 CreateInstance()
		{
			return (UI_WndBnt2)UIPackage.CreateObject("InGame", "WndBnt2");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
