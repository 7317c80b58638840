/*
 * Binds the InGame ModMainWindow label to typed fields. CreateInstance asks FairyGUI to build the
 * resource, and FairyGUI then calls ConstructFromXML. That method looks up one controller,
 * forty-one children by position and one transition, and stores each in a public field. Other code
 * drives the window through those fields. Each cast must match the child at that index in the
 * package layout, so moving or retyping a child in the package makes construction throw an
 * InvalidCastException.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModMainWindow : GLabel
	{
		public Controller m_state;
		public UI_WindowFrame m_frame;
		public UI_WndBnt m_game;
		public GImage m_n82;
		public GImage m_n165;
		public GList m_n85;
		public GTextField m_n100;
		public GGroup m_n95;
		public GImage m_n157;
		public GImage m_n101;
		public GLoader m_mod_image;
		public GImage m_n155;
		public GTextField m_mod_auther;
		public GTextField m_n105;
		public GTextField m_mod_versions;
		public GTextField m_n107;
		public GTextField m_mod_gameversions;
		public GTextField m_n109;
		public GImage m_n144;
		public GImage m_n145;
		public GImage m_n146;
		public GGroup m_n152;
		public GImage m_n153;
		public GImage m_n158;
		public GTextField m_n124;
		public UI_ConsoleContext m_modify;
		public GList m_mod_tags;
		public GGroup m_n113;
		public UI_GongNameLableBak m_n138;
		public UI_ConsoleContext m_context;
		public GGroup m_n110;
		public UI_ModUpBtn m_good;
		public UI_ModUpBtn m_bad;
		public GGroup m_vote;
		public UI_WndBnt2 m_modUp;
		public UI_WndBnt2 m_openModUrl;
		public GImage m_n159;
		public GImage m_n161;
		public UI_EnterBnt m_more;
		public UI_WindowCloseButton m_back;
		public UI_WndBnt2 m_cancelsub;
		public UI_WndBnt2 m_upmod;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7a1h9mg";
		
		/// <summary>
		/// Kept empty: every field stays null until FairyGUI calls ConstructFromXML after creating
		/// the object.
		/// </summary>
		public UI_ModMainWindow()
		{
			
		}
		
		public static UI_ModMainWindow CreateInstance()
		{
			// The cast succeeds only when this class is registered as the extension for the
			// resource; a null from CreateObject passes through the cast as null.
			return (UI_ModMainWindow)UIPackage.CreateObject("InGame", "ModMainWindow");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			// Must run first, because the base call builds the children, controllers and
			// transitions that the index lookups below read.
			base.ConstructFromXML(xml);
			// Controllers, children and transitions are separate lists, so index 0 here and
			// GetChildAt(0) below refer to different objects.
			m_state = GetControllerAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_game = (UI_WndBnt)GetChildAt(1);
			m_n82 = (GImage)GetChildAt(2);
			m_n165 = (GImage)GetChildAt(3);
			m_n85 = (GList)GetChildAt(4);
			m_n100 = (GTextField)GetChildAt(5);
			m_n95 = (GGroup)GetChildAt(6);
			m_n157 = (GImage)GetChildAt(7);
			m_n101 = (GImage)GetChildAt(8);
			m_mod_image = (GLoader)GetChildAt(9);
			m_n155 = (GImage)GetChildAt(10);
			m_mod_auther = (GTextField)GetChildAt(11);
			m_n105 = (GTextField)GetChildAt(12);
			m_mod_versions = (GTextField)GetChildAt(13);
			m_n107 = (GTextField)GetChildAt(14);
			m_mod_gameversions = (GTextField)GetChildAt(15);
			m_n109 = (GTextField)GetChildAt(16);
			m_n144 = (GImage)GetChildAt(17);
			m_n145 = (GImage)GetChildAt(18);
			m_n146 = (GImage)GetChildAt(19);
			m_n152 = (GGroup)GetChildAt(20);
			m_n153 = (GImage)GetChildAt(21);
			m_n158 = (GImage)GetChildAt(22);
			m_n124 = (GTextField)GetChildAt(23);
			m_modify = (UI_ConsoleContext)GetChildAt(24);
			m_mod_tags = (GList)GetChildAt(25);
			m_n113 = (GGroup)GetChildAt(26);
			m_n138 = (UI_GongNameLableBak)GetChildAt(27);
			m_context = (UI_ConsoleContext)GetChildAt(28);
			m_n110 = (GGroup)GetChildAt(29);
			m_good = (UI_ModUpBtn)GetChildAt(30);
			m_bad = (UI_ModUpBtn)GetChildAt(31);
			m_vote = (GGroup)GetChildAt(32);
			m_modUp = (UI_WndBnt2)GetChildAt(33);
			m_openModUrl = (UI_WndBnt2)GetChildAt(34);
			m_n159 = (GImage)GetChildAt(35);
			m_n161 = (GImage)GetChildAt(36);
			m_more = (UI_EnterBnt)GetChildAt(37);
			m_back = (UI_WindowCloseButton)GetChildAt(38);
			m_cancelsub = (UI_WndBnt2)GetChildAt(39);
			m_upmod = (UI_WndBnt2)GetChildAt(40);
			m_t0 = GetTransitionAt(0);
		}
	}
}
