/*
 * Creates the practice panel from the InGame package. ConstructFromXML binds every field to a
 * controller or child by its index in the package layout, so the field order mirrors the order of
 * the children there. The fields stay null until ConstructFromXML has run. After binding, the
 * m_mijis and m_shufa lists get UI_ItemMiji as their item template.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds NpcPracticePanel, the practice page of the npc window; Mode is the npc's rank page and Neck marks a reached bottleneck.
	/// </summary>
	public class UI_NpcPracticePanel : GComponent
	{
		public Controller m_Mode;
		public Controller m_Neck;
		public UI_Button m_stagename;
		public UI_Button m_gongname;
		public UI_FiveForceFlag m_gongelement;
		public UI_Button m_nextstage;
		public UI_Body_P m_n106;
		public GGroup m_Body;
		public GGroup m_Gold;
		public UI_NormalProgressBar m_zhuji;
		public UI_NormalProgressBar m_broken;
		public GTextField m_n163;
		public GGroup m_canwu;
		public UI_MindStateBall m_n127;
		public GTextField m_n119;
		public GTextField m_n125;
		public GTextField m_n126;
		public GTextField m_n155;
		public GTextField m_n156;
		public GTextField m_n267;
		public GTextField m_prank;
		public GTextField m_tianqian;
		public GTextField m_master;
		public GTextField m_masterrank;
		public GList m_mijis;
		public GList m_shufa;
		public GList m_FightPs;
		public UI_PracticeSpeedItem m_n208;
		public UI_PracticeSpeedItem m_n209;
		public UI_PracticeSpeedItem m_n210;
		public UI_PracticeSpeedItem m_n211;
		public UI_PracticeSpeedItem m_n212;
		public UI_PracticeSpeedItem m_n213;
		public UI_PracticeSpeedItem m_n215;
		public UI_PracticeSpeedItem m_n259;
		public GImage m_n226;
		public GImage m_n269;
		public UI_Button_iconOnly m_n249;
		public GGroup m_n251;
		public UI_Checkbox m_n261;
		public UI_Checkbox m_n262;
		public UI_Checkbox m_n263;
		public UI_WndBnt m_n149;
		/// <summary>
		/// Package address of this component inside the InGame package.
		/// </summary>
		public const string URL = "ui://0xrxw6g7bc12ld";

		public static UI_NpcPracticePanel CreateInstance()
		{
			// The cast succeeds only if this package item is registered with FairyGUI as a
			// UI_NpcPracticePanel extension; otherwise CreateObject gives a plain GComponent and
			// the cast throws.
			return (UI_NpcPracticePanel)UIPackage.CreateObject("InGame", "NpcPracticePanel");
		}

		public override void ConstructFromXML(XML xml)
		{
			// The base call builds the controllers and children from the XML, so the
			// GetControllerAt and GetChildAt calls below have to come after it.
			base.ConstructFromXML(xml);

			// Controllers are numbered separately from children, so both lists start at index 0.
			m_Mode = GetControllerAt(0);
			m_Neck = GetControllerAt(1);
			// Each cast throws if the child at that index has a different type. Adding, removing
			// or reordering a child in the package shifts every later index, and the bindings must
			// be updated to match.
			m_stagename = (UI_Button)GetChildAt(0);
			m_gongname = (UI_Button)GetChildAt(1);
			m_gongelement = (UI_FiveForceFlag)GetChildAt(2);
			m_nextstage = (UI_Button)GetChildAt(3);
			m_n106 = (UI_Body_P)GetChildAt(4);
			m_Body = (GGroup)GetChildAt(5);
			m_Gold = (GGroup)GetChildAt(6);
			m_zhuji = (UI_NormalProgressBar)GetChildAt(7);
			m_broken = (UI_NormalProgressBar)GetChildAt(8);
			m_n163 = (GTextField)GetChildAt(9);
			m_canwu = (GGroup)GetChildAt(10);
			m_n127 = (UI_MindStateBall)GetChildAt(11);
			m_n119 = (GTextField)GetChildAt(12);
			m_n125 = (GTextField)GetChildAt(13);
			m_n126 = (GTextField)GetChildAt(14);
			m_n155 = (GTextField)GetChildAt(15);
			m_n156 = (GTextField)GetChildAt(16);
			m_n267 = (GTextField)GetChildAt(17);
			m_prank = (GTextField)GetChildAt(18);
			m_tianqian = (GTextField)GetChildAt(19);
			m_master = (GTextField)GetChildAt(20);
			m_masterrank = (GTextField)GetChildAt(21);
			m_mijis = (GList)GetChildAt(22);
			m_shufa = (GList)GetChildAt(23);
			m_FightPs = (GList)GetChildAt(24);
			m_n208 = (UI_PracticeSpeedItem)GetChildAt(25);
			m_n209 = (UI_PracticeSpeedItem)GetChildAt(26);
			m_n210 = (UI_PracticeSpeedItem)GetChildAt(27);
			m_n211 = (UI_PracticeSpeedItem)GetChildAt(28);
			m_n212 = (UI_PracticeSpeedItem)GetChildAt(29);
			m_n213 = (UI_PracticeSpeedItem)GetChildAt(30);
			m_n215 = (UI_PracticeSpeedItem)GetChildAt(31);
			m_n259 = (UI_PracticeSpeedItem)GetChildAt(32);
			m_n226 = (GImage)GetChildAt(33);
			m_n269 = (GImage)GetChildAt(34);
			m_n249 = (UI_Button_iconOnly)GetChildAt(35);
			m_n251 = (GGroup)GetChildAt(36);
			m_n261 = (UI_Checkbox)GetChildAt(37);
			m_n262 = (UI_Checkbox)GetChildAt(38);
			m_n263 = (UI_Checkbox)GetChildAt(39);
			m_n149 = (UI_WndBnt)GetChildAt(40);
			// The lists' default items, which the package file would name.
			m_mijis.defaultItem = UI_ItemMiji.URL;
			// m_FightPs is given no default item here, so it keeps whatever its package definition
			// sets.
			m_shufa.defaultItem = UI_ItemMiji.URL;
		}
	}
}
