/*
 * Wraps the InGame ModPreviewBtn button: ConstructFromXML stores one controller, four images, a
 * title text field and one transition in fields, each found by its index.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModPreviewBtn : GButton
	{
		public Controller m_button;
		public GImage m_n0;
		public GImage m_n1;
		public GImage m_n2;
		public GImage m_n4;
		public GTextField m_title;
		public Transition m_t1;
		public const string URL = "ui://0xrxw6g7bv7omz";
		
		public UI_ModPreviewBtn()
		{
			
		}
		
		public static UI_ModPreviewBtn CreateInstance()
		{
			return (UI_ModPreviewBtn)UIPackage.CreateObject("InGame", "ModPreviewBtn");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			m_n0 = (GImage)GetChildAt(0);
			m_n1 = (GImage)GetChildAt(1);
			m_n2 = (GImage)GetChildAt(2);
			m_n4 = (GImage)GetChildAt(3);
			m_title = (GTextField)GetChildAt(4);
			// Transitions are numbered apart from children, so index 0 here is the first
			// transition, not child 0.
			m_t1 = GetTransitionAt(0);
		}
	}
}
