using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds Wnd_Save: the save list, the name input and the save button.
	/// </summary>
	public class UI_Wnd_Save : GComponent
	{
		public UI_WindowFrame m_frame;
		public GList m_n2;
		public UI_InputTextField m_input;
		public UI_WndBnt m_n3;
		public const string URL = "ui://0xrxw6g7nthp1v";

		public static UI_Wnd_Save CreateInstance()
		{
			return (UI_Wnd_Save)UIPackage.CreateObject("InGame", "Wnd_Save");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n2 = (GList)GetChildAt(1);
			m_input = (UI_InputTextField)GetChildAt(2);
			m_n3 = (UI_WndBnt)GetChildAt(3);
			// The lists' default items, which the package file would name.
			m_n2.defaultItem = UI_LoadLable.URL;
		}
	}
}
