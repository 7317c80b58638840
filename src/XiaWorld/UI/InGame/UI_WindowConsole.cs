/*
 * Wraps the InGame WindowConsole label and reads its one controller and four children into typed
 * fields after the base construction.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowConsole : GLabel
	{
		public static UI_WindowConsole CreateInstance()
		{
			return (UI_WindowConsole)UIPackage.CreateObject("InGame", "WindowConsole");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			this.m_Mode = base.GetControllerAt(0);
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_n69 = (GImage)base.GetChildAt(1);
			// The help text at index 2 and the input field at index 3 are custom classes, so these
			// casts fail if the package builds those children as plain FairyGUI types.
			this.m_n65 = (UI_RichTextHelp)base.GetChildAt(2);
			this.m_n68 = (UI_InputTextField)base.GetChildAt(3);
		}

		public const string URL = "ui://0xrxw6g7hl5lkd";

		public Controller m_Mode;

		public UI_WindowFrame m_frame;

		public GImage m_n69;

		public UI_RichTextHelp m_n65;

		public UI_InputTextField m_n68;
	}
}
