/*
 * Wraps the InGame BossPartProgressBar, a GProgressBar. Once the base has built them from XML, its
 * one controller and four children are cached.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BossPartProgressBar : GProgressBar
    {
        public Controller m_Ban;
        public GImage m_barbg;
        public GImage m_bar;
        public GTextField m_level;
        public GTextField m_text;
        public const string URL = "ui://0xrxw6g7te3vn6";

        public static UI_BossPartProgressBar CreateInstance()
        {
            return (UI_BossPartProgressBar)UIPackage.CreateObject("InGame", "BossPartProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Ban = GetControllerAt(0);
            // The background image comes before the bar image, at children 0 and 1, followed by
            // the level and text fields.
            m_barbg = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_level = (GTextField)GetChildAt(2);
            m_text = (GTextField)GetChildAt(3);
        }
    }
}
