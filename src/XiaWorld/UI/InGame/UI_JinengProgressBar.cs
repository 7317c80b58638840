/*
 * Exposes a progress bar from the InGame UI package with two controllers, named Love and Ban, and
 * six children: background and bar images, level and text fields, and two more images. Each is
 * bound by index after the base class builds it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_JinengProgressBar : GProgressBar
    {
        public Controller m_Love;
        public Controller m_Ban;
        public GImage m_barbg;
        public GImage m_bar;
        public GTextField m_level;
        public GTextField m_text;
        public GImage m_n6;
        public GImage m_n9;
        public const string URL = "ui://0xrxw6g7lfk7ac";

        public UI_JinengProgressBar()
        {
        }

        public static UI_JinengProgressBar CreateInstance()
        {
            return (UI_JinengProgressBar)UIPackage.CreateObject("InGame", "JinengProgressBar");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // This call runs first because the children and controllers read below exist only
            // after the base class has parsed the XML.
            base.ConstructFromXML(xml);
            
            m_Love = GetControllerAt(0);
            m_Ban = GetControllerAt(1);
            m_barbg = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_level = (GTextField)GetChildAt(2);
            m_text = (GTextField)GetChildAt(3);
            m_n6 = (GImage)GetChildAt(4);
            m_n9 = (GImage)GetChildAt(5);
        }
    }
}
