/*
 * Binds the InGame places window, a GComponent, to typed fields. CreateInstance obtains the
 * component from UIPackage. FairyGUI then calls ConstructFromXML, which lets the base class build
 * the component before storing one controller and thirty-seven children by position. Because every
 * field depends on its index, the design's child order and types must match this list exactly. Any
 * mismatch throws InvalidCastException, or silently binds a different child of the same type.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowPlaces : GComponent
	{
		public Controller m_miwen;
		public GImage m_n72;
		public UI_panel_WorldMap m_map;
		public GImage m_n40;
		public UI_GongNameLableBak m_name;
		public UI_WndBnt m_goexp;
		public UI_RichText m_desc;
		public GTextField m_n44;
		public GRichTextField m_school;
		public GTextField m_n76;
		public GTextField m_ling;
		public GImage m_n78;
		public GList m_n79;
		public UI_GongNameLableBak m_n81;
		public GGroup m_chanchu;
		public UI_GongNameLableBak m_allunlock;
		public UI_Bnt_EnterBang m_n91;
		public GImage m_n88;
		public GGroup m_bang;
		public UI_WndBnt m_gostay;
		public GGroup m_lilian;
		public UI_WindowCloseButton m_close;
		public GImage m_n48;
		public GTextField m_npcname;
		public UI_WndBnt m_callbacknpc;
		public GTextField m_doing;
		public UI_ThingMagicButton m_tmjt;
		public UI_ThingMagicButton m_dxdf;
		public GTextField m_dotime;
		public GGroup m_npc;
		public GImage m_n55;
		public GList m_miwenlist;
		public GGroup m_miwen_2;
		public UI_WndBnt2 m_bnt_miwen;
		public UI_WndBnt2 m_goexp2;
		public GImage m_n74;
		public GTextField m_title;
		public GGroup m_n75;
		public const string URL = "ui://0xrxw6g7md4p4d";

		public static UI_WindowPlaces CreateInstance()
		{
			// The cast succeeds only if the object created for this name is a UI_WindowPlaces. A
			// null result stays null through the cast.
			return (UI_WindowPlaces)UIPackage.CreateObject("InGame", "WindowPlaces");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			// This call must run first, since GetControllerAt and GetChildAt only see what the
			// base class has built from the XML.
			base.ConstructFromXML(xml);

			// The controller list is indexed apart from the children, so this 0 is not child 0.
			m_miwen = GetControllerAt(0);
			// Children are read in display-list order from 0 up to 36.
			m_n72 = (GImage)GetChildAt(0);
			m_map = (UI_panel_WorldMap)GetChildAt(1);
			m_n40 = (GImage)GetChildAt(2);
			m_name = (UI_GongNameLableBak)GetChildAt(3);
			m_goexp = (UI_WndBnt)GetChildAt(4);
			m_desc = (UI_RichText)GetChildAt(5);
			m_n44 = (GTextField)GetChildAt(6);
			m_school = (GRichTextField)GetChildAt(7);
			m_n76 = (GTextField)GetChildAt(8);
			m_ling = (GTextField)GetChildAt(9);
			m_n78 = (GImage)GetChildAt(10);
			m_n79 = (GList)GetChildAt(11);
			m_n81 = (UI_GongNameLableBak)GetChildAt(12);
			m_chanchu = (GGroup)GetChildAt(13);
			m_allunlock = (UI_GongNameLableBak)GetChildAt(14);
			m_n91 = (UI_Bnt_EnterBang)GetChildAt(15);
			m_n88 = (GImage)GetChildAt(16);
			m_bang = (GGroup)GetChildAt(17);
			m_gostay = (UI_WndBnt)GetChildAt(18);
			m_lilian = (GGroup)GetChildAt(19);
			m_close = (UI_WindowCloseButton)GetChildAt(20);
			m_n48 = (GImage)GetChildAt(21);
			m_npcname = (GTextField)GetChildAt(22);
			m_callbacknpc = (UI_WndBnt)GetChildAt(23);
			m_doing = (GTextField)GetChildAt(24);
			m_tmjt = (UI_ThingMagicButton)GetChildAt(25);
			m_dxdf = (UI_ThingMagicButton)GetChildAt(26);
			m_dotime = (GTextField)GetChildAt(27);
			m_npc = (GGroup)GetChildAt(28);
			m_n55 = (GImage)GetChildAt(29);
			m_miwenlist = (GList)GetChildAt(30);
			m_miwen_2 = (GGroup)GetChildAt(31);
			m_bnt_miwen = (UI_WndBnt2)GetChildAt(32);
			m_goexp2 = (UI_WndBnt2)GetChildAt(33);
			m_n74 = (GImage)GetChildAt(34);
			m_title = (GTextField)GetChildAt(35);
			// Index 36 is the last child, so the component needs at least thirty-seven children.
			m_n75 = (GGroup)GetChildAt(36);
		}
	}
}
