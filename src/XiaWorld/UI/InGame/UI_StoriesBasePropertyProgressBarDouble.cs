/*
 * Binds a progress bar from the InGame package that nests a UI_StoriesSkillSliderH at child index
 * 1. CreateInstance builds it through UIPackage, and ConstructFromXML, after the GProgressBar base
 * setup, reads two controllers and four children into fields by position.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_StoriesBasePropertyProgressBarDouble : GProgressBar
    {
        public Controller m_Ban;
        public Controller m_Color;
        public GTextField m_text;
        public UI_StoriesSkillSliderH m_level;
        public GRichTextField m_leveltxt;
        public GImage m_n27;
        public const string URL = "ui://0xrxw6g7p7bwnu";

        public static UI_StoriesBasePropertyProgressBarDouble CreateInstance()
        {
            return (UI_StoriesBasePropertyProgressBarDouble)UIPackage.CreateObject("InGame", "StoriesBasePropertyProgressBarDouble");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Ban = GetControllerAt(0);
            m_Color = GetControllerAt(1);
            m_text = (GTextField)GetChildAt(0);
            // This cast throws InvalidCastException if the package creates a different class for
            // child 1.
            m_level = (UI_StoriesSkillSliderH)GetChildAt(1);
            m_leveltxt = (GRichTextField)GetChildAt(2);
            m_n27 = (GImage)GetChildAt(3);
        }
    }
}
