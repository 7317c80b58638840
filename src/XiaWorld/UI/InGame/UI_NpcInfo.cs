/*
 * Wraps the InGame NpcInfo component. ConstructFromXML reads two controllers and then twenty-seven
 * children, indices 0 through 26, and stores each in a typed field. The children include a
 * UI_NpcHealthPanel, the practice and info panels, and several frames, lists and groups. There is
 * no transition. Several children share a type, such as four UI_WindowFrame and four
 * UI_Button_iconOnly, so moving those within the package would hand fields the wrong objects with
 * no exception.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NpcInfo : GComponent
	{
		public Controller m_Mode;
		public Controller m_SizeMode;
		public UI_WindowFrame m_frame;
		public UI_NpcHealthPanel m_Heath;
		public UI_NpcPracticePanel m_Practice;
		public UI_panel_NpcInfo m_NpcInfo;
		public GList m_NpcInfoBnts;
		public GGraph m_n115;
		public GImage m_n125;
		public UI_Panel_NpcFavour m_n121;
		public UI_Panel_NpcMood m_n116;
		public GGroup m_n120;
		public UI_WindowFrame m_frame2;
		public GList m_ps;
		public GGroup m_AllProperty;
		public UI_WindowFrame m_frame22;
		public GList m_drugList;
		public GGroup m_Drug;
		public UI_WindowEquip m_equpt;
		public UI_WindowFrame m_frame23;
		public GList m_rs;
		public GGroup m_AllRelation;
		public UI_Button_iconOnly m_n134;
		public UI_Button_iconOnly m_n133;
		public UI_Button_iconOnly m_n142;
		public UI_Button_iconOnly m_n144;
		public GImage m_n148;
		public UI_npctitle_lable m_n149;
		public GGroup m_npctitle;
		public const string URL = "ui://0xrxw6g7jq2v2h";
		
		public UI_NpcInfo()
		{
			
		}
		
		public static UI_NpcInfo CreateInstance()
		{
			return (UI_NpcInfo)UIPackage.CreateObject("InGame", "NpcInfo");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			// Must precede the lookups, because the base call builds the controller and child
			// lists they index.
			base.ConstructFromXML(xml);
			m_Mode = GetControllerAt(0);
			// Second controller, read by position; a package change in controller order swaps
			// m_Mode and m_SizeMode silently.
			m_SizeMode = GetControllerAt(1);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_Heath = (UI_NpcHealthPanel)GetChildAt(1);
			m_Practice = (UI_NpcPracticePanel)GetChildAt(2);
			m_NpcInfo = (UI_panel_NpcInfo)GetChildAt(3);
			m_NpcInfoBnts = (GList)GetChildAt(4);
			m_n115 = (GGraph)GetChildAt(5);
			m_n125 = (GImage)GetChildAt(6);
			m_n121 = (UI_Panel_NpcFavour)GetChildAt(7);
			m_n116 = (UI_Panel_NpcMood)GetChildAt(8);
			// Groups count as children, so this group at index 9 shifts every later index if it is
			// removed.
			m_n120 = (GGroup)GetChildAt(9);
			m_frame2 = (UI_WindowFrame)GetChildAt(10);
			m_ps = (GList)GetChildAt(11);
			m_AllProperty = (GGroup)GetChildAt(12);
			m_frame22 = (UI_WindowFrame)GetChildAt(13);
			m_drugList = (GList)GetChildAt(14);
			m_Drug = (GGroup)GetChildAt(15);
			m_equpt = (UI_WindowEquip)GetChildAt(16);
			m_frame23 = (UI_WindowFrame)GetChildAt(17);
			m_rs = (GList)GetChildAt(18);
			m_AllRelation = (GGroup)GetChildAt(19);
			m_n134 = (UI_Button_iconOnly)GetChildAt(20);
			m_n133 = (UI_Button_iconOnly)GetChildAt(21);
			m_n142 = (UI_Button_iconOnly)GetChildAt(22);
			m_n144 = (UI_Button_iconOnly)GetChildAt(23);
			m_n148 = (GImage)GetChildAt(24);
			m_n149 = (UI_npctitle_lable)GetChildAt(25);
			// Last child index read; a package with fewer than twenty-seven children fails here or
			// earlier.
			m_npctitle = (GGroup)GetChildAt(26);
		}
	}
}
