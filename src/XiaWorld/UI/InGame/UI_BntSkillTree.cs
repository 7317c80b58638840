/*
 * Wraps the InGame BntSkillTree button. After the base builds it, four controllers, seventeen
 * children and one transition are cached. The children include an icon, a title, a nested
 * UI_FiveForceFlag, eight UI_TreeLine pieces in two sets named S and B, and a GList. Callers can
 * reach each part through a field without looking it up by name.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntSkillTree : GButton
    {
        public Controller m_button;
        public Controller m_Mode;
        public Controller m_State;
        public Controller m_Level;
        public GImage m_n36;
        public GImage m_n35;
        public GImage m_n37;
        public GLoader m_icon;
        public GTextField m_title;
        public UI_FiveForceFlag m_five;
        public GImage m_n34;
        public GGroup m_n38;
        public UI_TreeLine m_S0;
        public UI_TreeLine m_S3;
        public UI_TreeLine m_S1;
        public UI_TreeLine m_S2;
        public UI_TreeLine m_B0;
        public UI_TreeLine m_B3;
        public UI_TreeLine m_B1;
        public UI_TreeLine m_B2;
        public GList m_layer;
        public Transition m_t0;
        public const string URL = "ui://0xrxw6g7cfyni4";

        public static UI_BntSkillTree CreateInstance()
        {
            return (UI_BntSkillTree)UIPackage.CreateObject("InGame", "BntSkillTree");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_Mode = GetControllerAt(1);
            m_State = GetControllerAt(2);
            m_Level = GetControllerAt(3);
            m_n36 = (GImage)GetChildAt(0);
            m_n35 = (GImage)GetChildAt(1);
            m_n37 = (GImage)GetChildAt(2);
            m_icon = (GLoader)GetChildAt(3);
            m_title = (GTextField)GetChildAt(4);
            m_five = (UI_FiveForceFlag)GetChildAt(5);
            m_n34 = (GImage)GetChildAt(6);
            m_n38 = (GGroup)GetChildAt(7);
            // The S lines are stored in child order 8 to 11 as S0, S3, S1, S2, so the suffix does
            // not give the index: m_S1 is child 10, not 9.
            m_S0 = (UI_TreeLine)GetChildAt(8);
            m_S3 = (UI_TreeLine)GetChildAt(9);
            m_S1 = (UI_TreeLine)GetChildAt(10);
            m_S2 = (UI_TreeLine)GetChildAt(11);
            // The B lines repeat the same pattern at children 12 to 15, so m_B3 is child 13.
            m_B0 = (UI_TreeLine)GetChildAt(12);
            m_B3 = (UI_TreeLine)GetChildAt(13);
            m_B1 = (UI_TreeLine)GetChildAt(14);
            m_B2 = (UI_TreeLine)GetChildAt(15);
            m_layer = (GList)GetChildAt(16);
            m_t0 = GetTransitionAt(0);
        }
    }
}
