using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds Wnd_InputNpc: family and given name inputs, the sex choice and the ok button; Mode picks the name-only page.
	/// </summary>
	public class UI_Wnd_InputNpc : GComponent
	{
		public Controller m_Mode;
		public Controller m_sex;
		public UI_WindowFrame m_frame;
		public UI_InputTextField m_F;
		public UI_InputTextField m_L;
		public UI_WndBnt m_ok;
		public const string URL = "ui://0xrxw6g7mbilr4";

		public static UI_Wnd_InputNpc CreateInstance()
		{
			return (UI_Wnd_InputNpc)UIPackage.CreateObject("InGame", "Wnd_InputNpc");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_sex = GetControllerAt(1);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_F = (UI_InputTextField)GetChildAt(1);
			m_L = (UI_InputTextField)GetChildAt(2);
			m_ok = (UI_WndBnt)GetChildAt(3);
		}
	}
}
