/*
 * Binds a progress bar from the InGame package: CreateInstance builds it through UIPackage, and
 * ConstructFromXML maps three controllers and seven children, at indices 0 to 6, onto fields by
 * position after the GProgressBar base setup. The base class holds the fill value itself.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SkillProgressBar : GProgressBar
    {
        public Controller m_Love;
        public Controller m_Ban;
        public Controller m_S2;
        public GImage m_barbg;
        public GImage m_bar;
        public GImage m_bar2;
        public GTextField m_level;
        public GTextField m_text;
        public GImage m_n6;
        public GImage m_n9;
        public const string URL = "ui://0xrxw6g7izp427";

        public static UI_SkillProgressBar CreateInstance()
        {
            return (UI_SkillProgressBar)UIPackage.CreateObject("InGame", "SkillProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers are read by their own order, 0 to 2, which is separate from the child
            // indices.
            m_Love = GetControllerAt(0);
            m_Ban = GetControllerAt(1);
            m_S2 = GetControllerAt(2);
            m_barbg = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_bar2 = (GImage)GetChildAt(2);
            m_level = (GTextField)GetChildAt(3);
            m_text = (GTextField)GetChildAt(4);
            m_n6 = (GImage)GetChildAt(5);
            m_n9 = (GImage)GetChildAt(6);
        }
    }
}
