/*
 * Binds a compact progress bar from the InGame package: CreateInstance builds it through
 * UIPackage, and ConstructFromXML reads four controllers and nine children, at indices 0 to 8,
 * into fields by position after the GProgressBar base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SkillProgressBarMini : GProgressBar
    {
        public Controller m_Love;
        public Controller m_Ban;
        public Controller m_G;
        public Controller m_skillicon;
        public GLoader m_icon;
        public GTextField m_text;
        public GImage m_n6;
        public GImage m_n9;
        public UI_ElementProgressBar m_globle;
        public GTextField m_n21;
        public GImage m_n22;
        public GRichTextField m_levelb;
        public UI_lovebtn m_love;
        public const string URL = "ui://0xrxw6g7t3s5ovou";

        public static UI_SkillProgressBarMini CreateInstance()
        {
            return (UI_SkillProgressBarMini)UIPackage.CreateObject("InGame", "SkillProgressBarMini");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Love = GetControllerAt(0);
            m_Ban = GetControllerAt(1);
            m_G = GetControllerAt(2);
            // Controller index 3 is read only by this variant; a component with just three
            // controllers makes this lookup fail.
            m_skillicon = GetControllerAt(3);
            m_icon = (GLoader)GetChildAt(0);
            m_text = (GTextField)GetChildAt(1);
            m_n6 = (GImage)GetChildAt(2);
            m_n9 = (GImage)GetChildAt(3);
            m_globle = (UI_ElementProgressBar)GetChildAt(4);
            m_n21 = (GTextField)GetChildAt(5);
            m_n22 = (GImage)GetChildAt(6);
            // Index 7 is a rich text field and index 8 is a UI_lovebtn; the casts throw if the
            // layout changes the type or the order of either.
            m_levelb = (GRichTextField)GetChildAt(7);
            m_love = (UI_lovebtn)GetChildAt(8);
        }
    }
}
