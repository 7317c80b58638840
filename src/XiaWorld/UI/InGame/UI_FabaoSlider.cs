/*
 * Exposes a progress bar, despite the slider name, made of a background image, a vertical bar
 * image and title text. All three are bound by index after base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FabaoSlider : GProgressBar
    {
        public GImage m_n99;
        public GImage m_bar_v;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7xdfl9x";

        public static UI_FabaoSlider CreateInstance()
        {
            return (UI_FabaoSlider)UIPackage.CreateObject("InGame","FabaoSlider");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n99 = (GImage)GetChildAt(0);
            m_bar_v = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
        }
    }
}
