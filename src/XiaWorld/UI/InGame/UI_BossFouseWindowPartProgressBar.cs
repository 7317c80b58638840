/*
 * Wraps the InGame BossFouseWindowPartProgressBar, a GProgressBar. After the base builds them, it
 * caches one controller, a background image, a bar image and two text fields.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BossFouseWindowPartProgressBar : GProgressBar
    {
        public Controller m_Ban;
        public GImage m_barbg;
        public GImage m_bar;
        public GTextField m_level;
        public GTextField m_text;
        public const string URL = "ui://0xrxw6g7pm4wvmy";

        public static UI_BossFouseWindowPartProgressBar CreateInstance()
        {
            return (UI_BossFouseWindowPartProgressBar)UIPackage.CreateObject("InGame", "BossFouseWindowPartProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The layout matches UI_BossPartProgressBar, but this component is created from its
            // own component name and URL.
            m_Ban = GetControllerAt(0);
            m_barbg = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_level = (GTextField)GetChildAt(2);
            m_text = (GTextField)GetChildAt(3);
        }
    }
}
