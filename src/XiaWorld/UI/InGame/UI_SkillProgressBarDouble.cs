/*
 * Binds a progress-bar variant from the InGame package that nests a UI_ElementProgressBar at child
 * index 4. CreateInstance builds it through UIPackage, and ConstructFromXML, after the
 * GProgressBar base setup, reads three controllers and eleven children, at indices 0 to 10, into
 * fields by position.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SkillProgressBarDouble : GProgressBar
    {
        public Controller m_Love;
        public Controller m_Ban;
        public Controller m_G;
        public GLoader m_icon;
        public GTextField m_text;
        public GImage m_n6;
        public GImage m_n9;
        public UI_ElementProgressBar m_globle;
        public GImage m_n17;
        public GImage m_n18;
        public GImage m_bar;
        public GImage m_bar2;
        public GGroup m_n19;
        public GTextField m_level;
        public const string URL = "ui://0xrxw6g7iu2931";

        public static UI_SkillProgressBarDouble CreateInstance()
        {
            return (UI_SkillProgressBarDouble)UIPackage.CreateObject("InGame", "SkillProgressBarDouble");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Love = GetControllerAt(0);
            m_Ban = GetControllerAt(1);
            m_G = GetControllerAt(2);
            m_icon = (GLoader)GetChildAt(0);
            m_text = (GTextField)GetChildAt(1);
            m_n6 = (GImage)GetChildAt(2);
            m_n9 = (GImage)GetChildAt(3);
            // This cast needs the package to create UI_ElementProgressBar for this child;
            // otherwise it throws InvalidCastException.
            m_globle = (UI_ElementProgressBar)GetChildAt(4);
            m_n17 = (GImage)GetChildAt(5);
            m_n18 = (GImage)GetChildAt(6);
            // The child order here differs from UI_SkillProgressBar, where the bars sit at indices
            // 1 and 2, so the two classes cannot share indices.
            m_bar = (GImage)GetChildAt(7);
            m_bar2 = (GImage)GetChildAt(8);
            m_n19 = (GGroup)GetChildAt(9);
            m_level = (GTextField)GetChildAt(10);
        }
    }
}
