/*
 * Binds a progress bar's two controllers, background image, bar image and title text by index,
 * after the base bar is built.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_ElementProgressBar : GProgressBar
    {
        public Controller m_Mode;
        public Controller m_ShowTitle;
        public GImage m_n1;
        public GImage m_bar;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g79fbecg";

        public static UI_ElementProgressBar CreateInstance()
        {
            return (UI_ElementProgressBar)UIPackage.CreateObject("InGame","ElementProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            // GProgressBar's setup finds its bar and title by item name, so m_bar and m_title are
            // typed handles to the same children.
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_ShowTitle = GetControllerAt(1);
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
        }
    }
}
