/*
 * Exposes the GameMenu component of the InGame package through typed fields, so other code can
 * reach its parts without looking them up. CreateInstance has the package build the component by
 * name and casts the result. ConstructFromXML first lets the base class build the children,
 * controllers and transitions from the XML. It then copies two controllers, fifty-four children
 * and four transitions into fields by index. The fields hold references into the component's own
 * lists, so they stay null until that method has run.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GameMenu : FairyGUI.GComponent
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.Controller m_Update;
        public FairyGUI.GGraph m_BGHelper;
        public FairyGUI.GImage m_n1;
        public UI_WindowFrame m_bbg;
        public UI_ComboBox m_n15;
        public UI_ComboBox m_n16;
        public UI_Button m_n17;
        public FairyGUI.GGraph m_n45;
        public UI_Button m_n59;
        public UI_WindowFrame m_bbg2;
        public FairyGUI.GTextField m_n53;
        public FairyGUI.GGroup m_n54;
        public UI_Checkbox m_n35;
        public UI_Checkbox m_n35_2;
        public FairyGUI.GGroup m_begin;
        public UI_MainMenuBnt m_n32;
        public UI_MainMenuBnt m_n64;
        public UI_MainMenuBnt m_n6;
        public UI_MainMenuBnt m_n67;
        public UI_MainMenuBnt m_n8;
        public UI_MainMenuBnt m_CustomEditor;
        public UI_MainMenuBnt m_n46;
        public UI_MainMenuBnt m_n47;
        public FairyGUI.GGroup m_n94;
        public FairyGUI.GGroup m_n19;
        public UI_WindowFrame m_loadbg;
        public FairyGUI.GImage m_n23;
        public FairyGUI.GList m_n22;
        public UI_Button m_n24;
        public FairyGUI.GGroup m_load;
        public FairyGUI.GTextField m_banben;
        public UI_Button m_n26;
        public UI_WindowFrame m_updatebg;
        public UI_RichTextHelp m_n28;
        public FairyGUI.GGroup m_UpdatePanel;
        public FairyGUI.GTextField m_new;
        public UI_WndBnt_Menu m_n12;
        public UI_WndBnt_Menu m_n36;
        public FairyGUI.GTextField m_n61;
        public UI_FlagSelect m_LagSelect;
        public UI_WindowCloseButton m_n92;
        public UI_Button_iconOnly m_n74;
        public UI_Button_iconOnly m_qqbnt;
        public UI_Button_iconOnly m_twbnt;
        public UI_Button_iconOnly m_fbbnt;
        public UI_Button_iconOnly m_dcbnt;
        public FairyGUI.GGraph m_n38;
        public FairyGUI.GTextField m_n40;
        public FairyGUI.GImage m_n42;
        public FairyGUI.GTextField m_n43;
        public FairyGUI.GImage m_n70;
        public FairyGUI.GTextField m_n71;
        public FairyGUI.GGroup m_n72;
        public FairyGUI.GGroup m_Desc;
        public UI_Bnt_Saving m_saving;
        /// <summary>
        /// Transitions are animations stored with the component; these four fields are filled by
        /// GetTransitionAt in ConstructFromXML and are null before it.
        /// </summary>
        public FairyGUI.Transition m_t0;
        public FairyGUI.Transition m_t1;
        public FairyGUI.Transition m_t2;
        public FairyGUI.Transition m_t3;
        public const string URL = "ui://0xrxw6g7yfwmbr";

        /// <summary>
        /// Left empty, because every field is filled later in ConstructFromXML rather than here.
        /// </summary>
        public UI_GameMenu()
        {
        }

        /// <summary>
        /// Returns the component the package registers under the name GameMenu; the cast throws if
        /// the package creates some other type for that name.
        /// </summary>
        public static UI_GameMenu CreateInstance()
        {
            return (UI_GameMenu)global::FairyGUI.UIPackage.CreateObject("InGame", "GameMenu");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // Must run before any GetChildAt, GetControllerAt or GetTransitionAt call, since this
            // is the step that builds those objects from the XML.
            base.ConstructFromXML(xml);
            // Controller, child and transition indices are three separate sequences, each starting
            // at 0 in the order the package stores them.
            m_Mode = GetControllerAt(0);
            m_Update = GetControllerAt(1);
            // Child indices run from 0 to 53 without gaps. A child added, removed or reordered in
            // the layout shifts every later index, and a type mismatch makes the cast throw.
            m_BGHelper = (FairyGUI.GGraph)GetChildAt(0);
            m_n1 = (FairyGUI.GImage)GetChildAt(1);
            m_bbg = (UI_WindowFrame)GetChildAt(2);
            m_n15 = (UI_ComboBox)GetChildAt(3);
            m_n16 = (UI_ComboBox)GetChildAt(4);
            m_n17 = (UI_Button)GetChildAt(5);
            m_n45 = (FairyGUI.GGraph)GetChildAt(6);
            m_n59 = (UI_Button)GetChildAt(7);
            m_bbg2 = (UI_WindowFrame)GetChildAt(8);
            m_n53 = (FairyGUI.GTextField)GetChildAt(9);
            m_n54 = (FairyGUI.GGroup)GetChildAt(10);
            m_n35 = (UI_Checkbox)GetChildAt(11);
            m_n35_2 = (UI_Checkbox)GetChildAt(12);
            // Groups take an index in the child list like any other child, so they count when
            // numbering the children after them.
            m_begin = (FairyGUI.GGroup)GetChildAt(13);
            m_n32 = (UI_MainMenuBnt)GetChildAt(14);
            m_n64 = (UI_MainMenuBnt)GetChildAt(15);
            m_n6 = (UI_MainMenuBnt)GetChildAt(16);
            m_n67 = (UI_MainMenuBnt)GetChildAt(17);
            m_n8 = (UI_MainMenuBnt)GetChildAt(18);
            m_CustomEditor = (UI_MainMenuBnt)GetChildAt(19);
            m_n46 = (UI_MainMenuBnt)GetChildAt(20);
            m_n47 = (UI_MainMenuBnt)GetChildAt(21);
            m_n94 = (FairyGUI.GGroup)GetChildAt(22);
            m_n19 = (FairyGUI.GGroup)GetChildAt(23);
            m_loadbg = (UI_WindowFrame)GetChildAt(24);
            m_n23 = (FairyGUI.GImage)GetChildAt(25);
            m_n22 = (FairyGUI.GList)GetChildAt(26);
            m_n24 = (UI_Button)GetChildAt(27);
            m_load = (FairyGUI.GGroup)GetChildAt(28);
            m_banben = (FairyGUI.GTextField)GetChildAt(29);
            m_n26 = (UI_Button)GetChildAt(30);
            m_updatebg = (UI_WindowFrame)GetChildAt(31);
            m_n28 = (UI_RichTextHelp)GetChildAt(32);
            m_UpdatePanel = (FairyGUI.GGroup)GetChildAt(33);
            m_new = (FairyGUI.GTextField)GetChildAt(34);
            m_n12 = (UI_WndBnt_Menu)GetChildAt(35);
            m_n36 = (UI_WndBnt_Menu)GetChildAt(36);
            m_n61 = (FairyGUI.GTextField)GetChildAt(37);
            m_LagSelect = (UI_FlagSelect)GetChildAt(38);
            m_n92 = (UI_WindowCloseButton)GetChildAt(39);
            m_n74 = (UI_Button_iconOnly)GetChildAt(40);
            m_qqbnt = (UI_Button_iconOnly)GetChildAt(41);
            m_twbnt = (UI_Button_iconOnly)GetChildAt(42);
            m_fbbnt = (UI_Button_iconOnly)GetChildAt(43);
            m_dcbnt = (UI_Button_iconOnly)GetChildAt(44);
            m_n38 = (FairyGUI.GGraph)GetChildAt(45);
            m_n40 = (FairyGUI.GTextField)GetChildAt(46);
            m_n42 = (FairyGUI.GImage)GetChildAt(47);
            m_n43 = (FairyGUI.GTextField)GetChildAt(48);
            m_n70 = (FairyGUI.GImage)GetChildAt(49);
            m_n71 = (FairyGUI.GTextField)GetChildAt(50);
            m_n72 = (FairyGUI.GGroup)GetChildAt(51);
            m_Desc = (FairyGUI.GGroup)GetChildAt(52);
            m_saving = (UI_Bnt_Saving)GetChildAt(53);
            // Transitions are numbered from 0 separately from children, so m_t0 is the first
            // transition even though child 0 is m_BGHelper.
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
            m_t2 = GetTransitionAt(2);
            m_t3 = GetTransitionAt(3);
        }
    }
}
