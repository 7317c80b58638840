/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A GComponent subclass giving typed access to the Panel_ThingInfo component: three
	/// controllers, 75 children and one transition, all null until ConstructFromXML runs.
	/// </summary>
	public class UI_Panel_ThingInfo : GComponent
	{
		/// <summary>
		/// m_Mode, m_ExInfo and m_Priority are controllers 0, 1 and 2. Controller indices are
		/// counted apart from child indices, so these do not clash with m_n171 at child 0.
		/// </summary>
		public Controller m_Mode;
		public Controller m_ExInfo;
		public Controller m_Priority;
		public GGraph m_n171;
		public GImage m_n34;
		public GRichTextField m_n35;
		public GGroup m_n36;
		public GImage m_n127;
		public GImage m_n6;
		public GImage m_n128;
		public GList m_cmdbnts;
		public UI_NormalSlider m_Ling;
		public UI_ProgressBar_Hp m_Hp;
		public GList m_Producelist;
		public GRichTextField m_n12;
		public UI_FiveForceFlag m_n16;
		public GTextField m_count;
		public UI_NormalSlider m_n39;
		public GTextField m_n41;
		public GGroup m_MindState;
		public GTextField m_n45;
		public GList m_n47;
		public GGroup m_pra;
		public GList m_npcjineng;
		public UI_ComboBox m_Permission;
		public GList m_buffs;
		public UI_Com_Fengshui m_fengshui;
		public UI_Button_iconOnly m_n60;
		public GList m_Level;
		public GImage m_n72;
		public GList m_magicbnts;
		public GGroup m_magicplane;
		public UI_FavourSlider m_n28;
		public GTextField m_n40;
		public GGroup m_n74;
		public UI_NormalSlider m_lingvalue;
		public GTextField m_n76;
		public GTextField m_n102;
		public GGroup m_LingG;
		public GRichTextField m_lvl;
		public GList m_NpcInfoBnts;
		public GList m_fabaoLingList;
		public GGroup m_fabao;
		public UI_Button_Atk m_atk;
		public UI_Button_Atk m_atkleave;
		public UI_Button_Atk m_def;
		public UI_Button_Target m_target;
		public UI_Button_Atk m_moveto;
		public GGroup m_atkPanel;
		public UI_FightInfoLable m_n109;
		public UI_FightInfoLable m_n110;
		public UI_FightInfoLable m_n112;
		public UI_FightInfoLable m_n114;
		public GGraph m_n116;
		public UI_Com_Fengshui m_Roomfengshui;
		public GGraph m_n130;
		public GGroup m_RoomFengshuiGroup;
		public GImage m_n118;
		public GGroup m_RoomGroup;
		public GTextField m_n120;
		public UI_ElementProgressBar m_NpcProgressBar;
		public GTextField m_NpcProgressName;
		public GTextField m_NpcProgressValue;
		public GGroup m_NpcProgress;
		public UI_Button_iconOnly m_n24;
		public UI_Body_P m_zhuji;
		public GImage m_n134;
		public GList m_n131;
		public GList m_bossparts;
		public GTextField m_n145;
		public GImage m_n143;
		public GImage m_lingshavalue;
		public GTextField m_n158;
		public GTextField m_lingshaspeed;
		public GRichTextField m_lingshatip;
		public GImage m_n176;
		public GGroup m_LingSha;
		public UI_Checkbox m_setfocus;
		/// <summary>
		/// This is transition 0 of the component, bound last, after every child.
		/// </summary>
		public Transition m_Change;

		/// <summary>
		/// Opaque package URL of this component, kept as written.
		/// </summary>
		public const string URL = "ui://0xrxw6g7snk12t";

		/// <summary>
		/// Creates the component by package name InGame and item name Panel_ThingInfo, then casts
		/// the result. The InGame package has to be added to UIPackage first.
		/// </summary>
		public static UI_Panel_ThingInfo CreateInstance()
		{
			return (UI_Panel_ThingInfo)UIPackage.CreateObject("InGame","Panel_ThingInfo");
		}

		/// <summary>
		/// The base call builds the display list from the XML, and the indices below are only valid
		/// after it returns.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_ExInfo = GetControllerAt(1);
			m_Priority = GetControllerAt(2);
			// Because binding is positional, inserting a child in the editor shifts every later
			// index. This class must then be regenerated along with the package, or casts will
			// throw or fields will point at the wrong object.
			m_n171 = (GGraph)GetChildAt(0);
			m_n34 = (GImage)GetChildAt(1);
			m_n35 = (GRichTextField)GetChildAt(2);
			m_n36 = (GGroup)GetChildAt(3);
			m_n127 = (GImage)GetChildAt(4);
			m_n6 = (GImage)GetChildAt(5);
			m_n128 = (GImage)GetChildAt(6);
			m_cmdbnts = (GList)GetChildAt(7);
			m_Ling = (UI_NormalSlider)GetChildAt(8);
			m_Hp = (UI_ProgressBar_Hp)GetChildAt(9);
			m_Producelist = (GList)GetChildAt(10);
			m_n12 = (GRichTextField)GetChildAt(11);
			m_n16 = (UI_FiveForceFlag)GetChildAt(12);
			m_count = (GTextField)GetChildAt(13);
			m_n39 = (UI_NormalSlider)GetChildAt(14);
			m_n41 = (GTextField)GetChildAt(15);
			m_MindState = (GGroup)GetChildAt(16);
			m_n45 = (GTextField)GetChildAt(17);
			m_n47 = (GList)GetChildAt(18);
			m_pra = (GGroup)GetChildAt(19);
			m_npcjineng = (GList)GetChildAt(20);
			m_Permission = (UI_ComboBox)GetChildAt(21);
			m_buffs = (GList)GetChildAt(22);
			m_fengshui = (UI_Com_Fengshui)GetChildAt(23);
			m_n60 = (UI_Button_iconOnly)GetChildAt(24);
			m_Level = (GList)GetChildAt(25);
			m_n72 = (GImage)GetChildAt(26);
			m_magicbnts = (GList)GetChildAt(27);
			m_magicplane = (GGroup)GetChildAt(28);
			m_n28 = (UI_FavourSlider)GetChildAt(29);
			m_n40 = (GTextField)GetChildAt(30);
			m_n74 = (GGroup)GetChildAt(31);
			m_lingvalue = (UI_NormalSlider)GetChildAt(32);
			m_n76 = (GTextField)GetChildAt(33);
			m_n102 = (GTextField)GetChildAt(34);
			m_LingG = (GGroup)GetChildAt(35);
			m_lvl = (GRichTextField)GetChildAt(36);
			m_NpcInfoBnts = (GList)GetChildAt(37);
			m_fabaoLingList = (GList)GetChildAt(38);
			m_fabao = (GGroup)GetChildAt(39);
			// m_atk, m_atkleave, m_def and m_moveto are all UI_Button_Atk, at indices 40, 41, 42
			// and 44. A shifted index would not throw here; it would bind the wrong button without
			// any error.
			m_atk = (UI_Button_Atk)GetChildAt(40);
			m_atkleave = (UI_Button_Atk)GetChildAt(41);
			m_def = (UI_Button_Atk)GetChildAt(42);
			m_target = (UI_Button_Target)GetChildAt(43);
			m_moveto = (UI_Button_Atk)GetChildAt(44);
			m_atkPanel = (GGroup)GetChildAt(45);
			// The four UI_FightInfoLable fields at indices 46 to 49 also share a type, so their
			// order alone decides which label each name refers to.
			m_n109 = (UI_FightInfoLable)GetChildAt(46);
			m_n110 = (UI_FightInfoLable)GetChildAt(47);
			m_n112 = (UI_FightInfoLable)GetChildAt(48);
			m_n114 = (UI_FightInfoLable)GetChildAt(49);
			m_n116 = (GGraph)GetChildAt(50);
			m_Roomfengshui = (UI_Com_Fengshui)GetChildAt(51);
			m_n130 = (GGraph)GetChildAt(52);
			m_RoomFengshuiGroup = (GGroup)GetChildAt(53);
			m_n118 = (GImage)GetChildAt(54);
			m_RoomGroup = (GGroup)GetChildAt(55);
			m_n120 = (GTextField)GetChildAt(56);
			m_NpcProgressBar = (UI_ElementProgressBar)GetChildAt(57);
			m_NpcProgressName = (GTextField)GetChildAt(58);
			m_NpcProgressValue = (GTextField)GetChildAt(59);
			m_NpcProgress = (GGroup)GetChildAt(60);
			m_n24 = (UI_Button_iconOnly)GetChildAt(61);
			m_zhuji = (UI_Body_P)GetChildAt(62);
			m_n134 = (GImage)GetChildAt(63);
			m_n131 = (GList)GetChildAt(64);
			m_bossparts = (GList)GetChildAt(65);
			m_n145 = (GTextField)GetChildAt(66);
			m_n143 = (GImage)GetChildAt(67);
			m_lingshavalue = (GImage)GetChildAt(68);
			m_n158 = (GTextField)GetChildAt(69);
			m_lingshaspeed = (GTextField)GetChildAt(70);
			m_lingshatip = (GRichTextField)GetChildAt(71);
			m_n176 = (GImage)GetChildAt(72);
			m_LingSha = (GGroup)GetChildAt(73);
			// Index 74 is the last child, so the component must have at least 75 children or this
			// lookup fails.
			m_setfocus = (UI_Checkbox)GetChildAt(74);
			m_Change = GetTransitionAt(0);
		}
	}
}
