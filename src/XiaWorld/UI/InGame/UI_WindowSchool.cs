/*
 * Typed wrapper for the InGame school window, a GLabel with two controllers and forty-one
 * children. CreateInstance creates it through UIPackage. ConstructFromXML first lets the base
 * class build the display list, then assigns each field from the controller or child at a fixed
 * index. Several fields share a type, such as GImage, GList or UI_GongNameLableBak, so a reordered
 * child can land in the wrong field of the same type without raising any error.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSchool : GLabel
	{
		public Controller m_Mode;
		public Controller m_Show;
		public GList m_Head;
		public UI_WindowFrame m_frame;
		public UI_WndBnt2 m_create;
		public GTextField m_createtip;
		public GGroup m_CreateView;
		public UI_GongNameLableBak m_n104;
		public UI_Button_iconOnly m_n103;
		public GGroup m_gongGroup;
		public GImage m_n34;
		public UI_Checkbox m_n32;
		public GList m_n31;
		public GGroup m_n35;
		public GImage m_n105;
		public GImage m_n92;
		public UI_Com_Fengshui m_n87;
		public UI_GongNameLableBak m_n94;
		public GImage m_n107;
		public UI_SchoolBall m_n81;
		public UI_GongNameLableBak m_n110;
		public UI_GongNameLableBak m_n95;
		public UI_ScoreBG m_n98;
		public GTextField m_n97;
		public GList m_FightPs;
		public GGroup m_Base;
		public UI_Checkbox m_n115;
		public GImage m_n111;
		public GList m_n46;
		public GGroup m_List;
		public GImage m_n112;
		public GList m_relation;
		public GGroup m_Re;
		public GImage m_n116;
		public GImage m_n137;
		public GImage m_n119;
		public GList m_n133;
		public UI_ItemTextOnly_help m_n136;
		public GImage m_n140;
		public GTextField m_n141;
		public GGroup m_jiegou;
		public GGroup m_n109;
		public UI_Button_iconOnly m_n114;
		public const string URL = "ui://0xrxw6g7v4kf32";

		public static UI_WindowSchool CreateInstance()
		{
			// A null result from CreateObject passes through this cast, while an object of another
			// type throws InvalidCastException.
			return (UI_WindowSchool)UIPackage.CreateObject("InGame", "WindowSchool");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			// The base class must build children and controllers before the lookups below can find
			// them.
			base.ConstructFromXML(xml);

			// Controllers 0 and 1 come from the controller list, indexed separately from the
			// children.
			m_Mode = GetControllerAt(0);
			m_Show = GetControllerAt(1);
			// Children are taken in order from index 0 to 40, and each cast must match the child's
			// actual type.
			m_Head = (GList)GetChildAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(1);
			m_create = (UI_WndBnt2)GetChildAt(2);
			m_createtip = (GTextField)GetChildAt(3);
			m_CreateView = (GGroup)GetChildAt(4);
			m_n104 = (UI_GongNameLableBak)GetChildAt(5);
			m_n103 = (UI_Button_iconOnly)GetChildAt(6);
			m_gongGroup = (GGroup)GetChildAt(7);
			m_n34 = (GImage)GetChildAt(8);
			m_n32 = (UI_Checkbox)GetChildAt(9);
			m_n31 = (GList)GetChildAt(10);
			m_n35 = (GGroup)GetChildAt(11);
			m_n105 = (GImage)GetChildAt(12);
			m_n92 = (GImage)GetChildAt(13);
			m_n87 = (UI_Com_Fengshui)GetChildAt(14);
			m_n94 = (UI_GongNameLableBak)GetChildAt(15);
			m_n107 = (GImage)GetChildAt(16);
			m_n81 = (UI_SchoolBall)GetChildAt(17);
			m_n110 = (UI_GongNameLableBak)GetChildAt(18);
			m_n95 = (UI_GongNameLableBak)GetChildAt(19);
			m_n98 = (UI_ScoreBG)GetChildAt(20);
			m_n97 = (GTextField)GetChildAt(21);
			m_FightPs = (GList)GetChildAt(22);
			m_Base = (GGroup)GetChildAt(23);
			m_n115 = (UI_Checkbox)GetChildAt(24);
			m_n111 = (GImage)GetChildAt(25);
			m_n46 = (GList)GetChildAt(26);
			m_List = (GGroup)GetChildAt(27);
			m_n112 = (GImage)GetChildAt(28);
			m_relation = (GList)GetChildAt(29);
			m_Re = (GGroup)GetChildAt(30);
			m_n116 = (GImage)GetChildAt(31);
			m_n137 = (GImage)GetChildAt(32);
			m_n119 = (GImage)GetChildAt(33);
			m_n133 = (GList)GetChildAt(34);
			m_n136 = (UI_ItemTextOnly_help)GetChildAt(35);
			m_n140 = (GImage)GetChildAt(36);
			m_n141 = (GTextField)GetChildAt(37);
			m_jiegou = (GGroup)GetChildAt(38);
			m_n109 = (GGroup)GetChildAt(39);
			// The final index, 40, means the component needs at least forty-one children.
			m_n114 = (UI_Button_iconOnly)GetChildAt(40);
		}
	}
}
