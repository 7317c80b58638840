/*
 * Wraps the main in-game screen component of the InGame package as a typed GComponent.
 * CreateInstance asks UIPackage for the component, and FairyGUI then calls ConstructFromXML. That
 * method lets the base class build the display list, then copies one controller, forty-four
 * children and one transition into public fields. Other code reads these fields instead of looking
 * children up itself, so the fields stay null until construction has finished.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowGameMain : GComponent
	{
		public Controller m_TopShow;
		public GList m_TopMenu;
		public GList m_lisNpcs;
		public GList m_gameplay;
		public GTextField m_n32;
		public GImage m_pauseicon;
		public UI_Panel_HeadMsg m_HeadMsg;
		public UI_Bagua m_guanxing;
		public UI_TimePanel m_Clock;
		public GImage m_n44;
		public GTextField m_n43;
		public GTextField m_n99;
		public GGroup m_n60;
		public GImage m_n93;
		public GList m_task;
		public GTextField m_n98;
		public GGroup m_n94;
		public GList m_weathers;
		public UI_sesson m_sesson;
		public GList m_msg;
		public GTextField m_n100;
		public UI_WndBnt_MenuBuild m_buildbnt;
		public UI_Button_iconOnly m_ShowElement;
		public GGraph m_n111;
		public UI_Button_Target m_n110;
		public GGroup m_npcheadctrl;
		public UI_GameMainList m_MainList;
		public GImage m_n67;
		public GList m_cmds;
		public GGroup m_n70;
		public UI_MessageWindowBox m_n108;
		public UI_panel_resneed m_ResNeed;
		public UI_Panel_ThingInfo m_thinginfo;
		public UI_FiveElement m_n79;
		public UI_PanelTeach m_TeachPanel;
		public UI_fengshuiView m_ElementShow;
		public GTextField m_n90;
		public GList m_MainMenu;
		public UI_panel_Res m_resfull;
		public UI_MiniMap m_n102;
		public UI_WndBnt_Menu m_n103;
		public GImage m_n104;
		public GList m_buildmenulist;
		public GGroup m_buildmenu;
		public UI_Bnt_Saving m_saving;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7el231y";

		/// <summary>
		/// The cast succeeds only if the object UIPackage creates for this name is a
		/// UI_WindowGameMain. A null result passes through the cast unchanged, and the InGame
		/// package has to be loaded beforehand.
		/// </summary>
		public static UI_WindowGameMain CreateInstance()
		{
			return (UI_WindowGameMain)UIPackage.CreateObject("InGame", "WindowGameMain");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			// This call must come first: the children, controllers and transitions read below
			// exist only after the base class has parsed the XML.
			base.ConstructFromXML(xml);

			m_TopShow = GetControllerAt(0);
			// Each field takes the child at that position in the component's child list. If the
			// design reorders the children, a cast throws InvalidCastException, or a field points
			// at another child of the same type without any error.
			m_TopMenu = (GList)GetChildAt(0);
			m_lisNpcs = (GList)GetChildAt(1);
			m_gameplay = (GList)GetChildAt(2);
			m_n32 = (GTextField)GetChildAt(3);
			m_pauseicon = (GImage)GetChildAt(4);
			m_HeadMsg = (UI_Panel_HeadMsg)GetChildAt(5);
			m_guanxing = (UI_Bagua)GetChildAt(6);
			m_Clock = (UI_TimePanel)GetChildAt(7);
			m_n44 = (GImage)GetChildAt(8);
			m_n43 = (GTextField)GetChildAt(9);
			m_n99 = (GTextField)GetChildAt(10);
			m_n60 = (GGroup)GetChildAt(11);
			m_n93 = (GImage)GetChildAt(12);
			m_task = (GList)GetChildAt(13);
			m_n98 = (GTextField)GetChildAt(14);
			m_n94 = (GGroup)GetChildAt(15);
			m_weathers = (GList)GetChildAt(16);
			m_sesson = (UI_sesson)GetChildAt(17);
			m_msg = (GList)GetChildAt(18);
			m_n100 = (GTextField)GetChildAt(19);
			m_buildbnt = (UI_WndBnt_MenuBuild)GetChildAt(20);
			m_ShowElement = (UI_Button_iconOnly)GetChildAt(21);
			m_n111 = (GGraph)GetChildAt(22);
			m_n110 = (UI_Button_Target)GetChildAt(23);
			m_npcheadctrl = (GGroup)GetChildAt(24);
			m_MainList = (UI_GameMainList)GetChildAt(25);
			m_n67 = (GImage)GetChildAt(26);
			m_cmds = (GList)GetChildAt(27);
			m_n70 = (GGroup)GetChildAt(28);
			m_n108 = (UI_MessageWindowBox)GetChildAt(29);
			m_ResNeed = (UI_panel_resneed)GetChildAt(30);
			m_thinginfo = (UI_Panel_ThingInfo)GetChildAt(31);
			m_n79 = (UI_FiveElement)GetChildAt(32);
			m_TeachPanel = (UI_PanelTeach)GetChildAt(33);
			m_ElementShow = (UI_fengshuiView)GetChildAt(34);
			m_n90 = (GTextField)GetChildAt(35);
			m_MainMenu = (GList)GetChildAt(36);
			m_resfull = (UI_panel_Res)GetChildAt(37);
			m_n102 = (UI_MiniMap)GetChildAt(38);
			m_n103 = (UI_WndBnt_Menu)GetChildAt(39);
			m_n104 = (GImage)GetChildAt(40);
			m_buildmenulist = (GList)GetChildAt(41);
			m_buildmenu = (GGroup)GetChildAt(42);
			// Index 43 is the last child read, so the component must have at least forty-four
			// children or the lookup fails.
			m_saving = (UI_Bnt_Saving)GetChildAt(43);
			// Transitions use their own index sequence, so 0 here is the first and only transition
			// fetched.
			m_t0 = GetTransitionAt(0);
		}
	}
}
