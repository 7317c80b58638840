/*
 * Binds the InGame WindowFrame label, which the windows in these files place among their children
 * and store as m_frame. After the base pass it reads four controllers and nine children by
 * position, including two GGraph areas, the title text and a UI_WindowCloseButton.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowFrame : GLabel
	{
		public static UI_WindowFrame CreateInstance()
		{
			return (UI_WindowFrame)UIPackage.CreateObject("InGame", "WindowFrame");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Controllers are indexed separately from children, so controller 0 and child 0 are
			// unrelated; each list has its own order.
			this.m_hasClose = base.GetControllerAt(0);
			this.m_hasHead = base.GetControllerAt(1);
			this.m_NoUpDown = base.GetControllerAt(2);
			this.m_HeadStay = base.GetControllerAt(3);
			this.m_n0 = (GImage)base.GetChildAt(0);
			this.m_n8 = (GImage)base.GetChildAt(1);
			this.m_n9 = (GImage)base.GetChildAt(2);
			this.m_icon = (GLoader)base.GetChildAt(3);
			this.m_n1 = (GLoader)base.GetChildAt(4);
			this.m_contentArea = (GGraph)base.GetChildAt(5);
			this.m_dragArea = (GGraph)base.GetChildAt(6);
			this.m_title = (GTextField)base.GetChildAt(7);
			this.m_n5 = (UI_WindowCloseButton)base.GetChildAt(8);
		}

		public const string URL = "ui://0xrxw6g7hdhl1j";

		public Controller m_hasClose;

		public Controller m_hasHead;

		public Controller m_NoUpDown;

		public Controller m_HeadStay;

		public GImage m_n0;

		public GImage m_n8;

		public GImage m_n9;

		public GLoader m_icon;

		public GLoader m_n1;

		public GGraph m_contentArea;

		public GGraph m_dragArea;

		public GTextField m_title;

		public UI_WindowCloseButton m_n5;
	}
}
