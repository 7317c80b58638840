/*
 * Binds a vertical slider from the InGame package: CreateInstance builds it through UIPackage, and
 * ConstructFromXML, after the GSlider base setup, stores two images and a UI_Button_icon grip from
 * children 0 to 2.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SliderV : GSlider
    {
        public GImage m_n1;
        public GImage m_bar_v;
        public UI_Button_icon m_grip;
        public const string URL = "ui://0xrxw6g7hdhl1g";

        public static UI_SliderV CreateInstance()
        {
            return (UI_SliderV)UIPackage.CreateObject("InGame", "SliderV");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n1 = (GImage)GetChildAt(0);
            m_bar_v = (GImage)GetChildAt(1);
            m_grip = (UI_Button_icon)GetChildAt(2);
        }
    }
}
