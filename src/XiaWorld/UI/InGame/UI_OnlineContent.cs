/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A GLabel subclass whose public fields hold typed references to the children, controllers and
	/// transition of the OnlineContent component. Every field stays null until ConstructFromXML has
	/// run.
	/// </summary>
	public class UI_OnlineContent : GLabel
	{
		/// <summary>
		/// Controllers are numbered apart from children, so m_type is controller 0 while m_frame is
		/// child 0, and the two never clash.
		/// </summary>
		public Controller m_type;
		public Controller m_state;
		public UI_WindowFrame m_frame;
		public UI_EnterBnt m_make;
		public GList m_typelist;
		public UI_mainlist_bg m_contentbg;
		public GList m_modlist;
		public GImage m_n95;
		public GTextField m_n108;
		public GTextField m_n109;
		public GTextField m_n110;
		public GTextField m_n111;
		public GImage m_n163;
		public GTextField m_modtitle;
		public GTextField m_modactorname;
		public GTextField m_modsub;
		public GTextField m_modtype;
		public UI_modcreat m_modactor;
		public GTextField m_modvotename;
		public GTextField m_modvote;
		public GTextField m_modsubname;
		public GTextField m_modtypename;
		public GImage m_n160;
		public UI_ModNpcInfo m_modcontent;
		public GTextField m_downnum;
		public UI_ModMenuBnt m_search;
		public UI_StoriesPersonTxt m_refresh;
		public UI_StoriesPersonTxt m_downpage;
		public UI_StoriesPersonTxt m_uppage;
		public GImage m_n135;
		public GRichTextField m_n139;
		public GList m_tagslist;
		public GGroup m_n137;
		public GImage m_n140;
		public GRichTextField m_n87;
		public UI_ModTagSelect m_owned;
		public UI_ModTagSelect m_loacl;
		public GGraph m_n125;
		public GImage m_load;
		public GGroup m_loading;
		public UI_ReincarnationPropertyPanelComboBox m_sortorder;
		public UI_ModUpBtn m_good;
		public UI_ModUpBtn m_bad;
		public GGroup m_vote;
		public UI_WindowCloseButton m_confirm;
		public GImage m_n164;
		public UI_GodCount m_pagenum;
		public GTextField m_downstate;
		public GTextField m_n167;
		public Transition m_t0;

		/// <summary>
		/// Resource URL of this component inside its package; the string is opaque and is kept
		/// exactly as written.
		/// </summary>
		public const string URL = "ui://0xrxw6g7ikk5vnk";

		/// <summary>
		/// Builds the component by package name InGame and item name OnlineContent, then casts the
		/// result. The InGame package must already be added to UIPackage for the lookup to find the
		/// item.
		/// </summary>
		public static UI_OnlineContent CreateInstance()
		{
			return (UI_OnlineContent)UIPackage.CreateObject("InGame","OnlineContent");
		}

		/// <summary>
		/// FairyGUI runs this when it builds the component from its package description. The base
		/// call must come first, because it creates the children, controllers and transitions that
		/// the lines below read by position.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_type = GetControllerAt(0);
			m_state = GetControllerAt(1);
			// Each child is taken by its position in the display list, so indices 0 to 46 must
			// match the editor's child order exactly. If the child at an index has another type,
			// the cast throws InvalidCastException. Reordering children in the editor without
			// regenerating this class shifts every later binding.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_make = (UI_EnterBnt)GetChildAt(1);
			m_typelist = (GList)GetChildAt(2);
			m_contentbg = (UI_mainlist_bg)GetChildAt(3);
			m_modlist = (GList)GetChildAt(4);
			m_n95 = (GImage)GetChildAt(5);
			m_n108 = (GTextField)GetChildAt(6);
			m_n109 = (GTextField)GetChildAt(7);
			m_n110 = (GTextField)GetChildAt(8);
			m_n111 = (GTextField)GetChildAt(9);
			m_n163 = (GImage)GetChildAt(10);
			m_modtitle = (GTextField)GetChildAt(11);
			m_modactorname = (GTextField)GetChildAt(12);
			m_modsub = (GTextField)GetChildAt(13);
			m_modtype = (GTextField)GetChildAt(14);
			m_modactor = (UI_modcreat)GetChildAt(15);
			m_modvotename = (GTextField)GetChildAt(16);
			m_modvote = (GTextField)GetChildAt(17);
			m_modsubname = (GTextField)GetChildAt(18);
			m_modtypename = (GTextField)GetChildAt(19);
			m_n160 = (GImage)GetChildAt(20);
			m_modcontent = (UI_ModNpcInfo)GetChildAt(21);
			m_downnum = (GTextField)GetChildAt(22);
			m_search = (UI_ModMenuBnt)GetChildAt(23);
			m_refresh = (UI_StoriesPersonTxt)GetChildAt(24);
			m_downpage = (UI_StoriesPersonTxt)GetChildAt(25);
			m_uppage = (UI_StoriesPersonTxt)GetChildAt(26);
			m_n135 = (GImage)GetChildAt(27);
			m_n139 = (GRichTextField)GetChildAt(28);
			m_tagslist = (GList)GetChildAt(29);
			m_n137 = (GGroup)GetChildAt(30);
			m_n140 = (GImage)GetChildAt(31);
			m_n87 = (GRichTextField)GetChildAt(32);
			m_owned = (UI_ModTagSelect)GetChildAt(33);
			m_loacl = (UI_ModTagSelect)GetChildAt(34);
			m_n125 = (GGraph)GetChildAt(35);
			m_load = (GImage)GetChildAt(36);
			m_loading = (GGroup)GetChildAt(37);
			m_sortorder = (UI_ReincarnationPropertyPanelComboBox)GetChildAt(38);
			m_good = (UI_ModUpBtn)GetChildAt(39);
			m_bad = (UI_ModUpBtn)GetChildAt(40);
			m_vote = (GGroup)GetChildAt(41);
			m_confirm = (UI_WindowCloseButton)GetChildAt(42);
			m_n164 = (GImage)GetChildAt(43);
			m_pagenum = (UI_GodCount)GetChildAt(44);
			m_downstate = (GTextField)GetChildAt(45);
			m_n167 = (GTextField)GetChildAt(46);
			// The transition is read from its own index list, so adding or moving a child does not
			// change which transition m_t0 gets.
			m_t0 = GetTransitionAt(0);
		}
	}
}
