/*
 * Exposes the InGame package's WindowBug component. CreateInstance builds it, and ConstructFromXML
 * stores its one controller and eleven children in typed fields by index, after the base pass has
 * built them.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowBug : GComponent
	{
		public static UI_WindowBug CreateInstance()
		{
			return (UI_WindowBug)UIPackage.CreateObject("InGame", "WindowBug");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			this.m_Mode = base.GetControllerAt(0);
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_n97 = (UI_InputTextArea)base.GetChildAt(1);
			this.m_n99 = (UI_WndBnt)base.GetChildAt(2);
			this.m_n100 = (UI_Checkbox)base.GetChildAt(3);
			this.m_n103 = (GImage)base.GetChildAt(4);
			this.m_n104 = (GTextField)base.GetChildAt(5);
			this.m_n105 = (GGroup)base.GetChildAt(6);
			this.m_n107 = (GImage)base.GetChildAt(7);
			// Two children are GTextInput fields, at indexes 8 and 10, alongside the
			// UI_InputTextArea at index 1; their positions, not their names, decide which field
			// each one lands in.
			this.m_n98 = (GTextInput)base.GetChildAt(8);
			this.m_n110 = (GImage)base.GetChildAt(9);
			this.m_nLIanxi = (GTextInput)base.GetChildAt(10);
		}

		public const string URL = "ui://0xrxw6g7pee8hb";

		public Controller m_Mode;

		public UI_WindowFrame m_frame;

		public UI_InputTextArea m_n97;

		public UI_WndBnt m_n99;

		public UI_Checkbox m_n100;

		public GImage m_n103;

		public GTextField m_n104;

		public GGroup m_n105;

		public GImage m_n107;

		public GTextInput m_n98;

		public GImage m_n110;

		public GTextInput m_nLIanxi;
	}
}
