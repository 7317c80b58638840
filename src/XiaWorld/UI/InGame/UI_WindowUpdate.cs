using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WindowUpdate, the update notes; Mode 0 is the notes shown from the main menu.
	/// </summary>
	public class UI_WindowUpdate : GComponent
	{
		public Controller m_Mode;
		public UI_WindowFrame m_frame;
		public GTextField m_n175;
		public const string URL = "ui://0xrxw6g7hrshgl";

		public static UI_WindowUpdate CreateInstance()
		{
			return (UI_WindowUpdate)UIPackage.CreateObject("InGame", "WindowUpdate");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n175 = (GTextField)GetChildAt(1);
		}
	}
}
