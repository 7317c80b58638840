/*
 * Binds a horizontal slider from the InGame package whose grip is a UI_Button_iconOnly:
 * CreateInstance builds it through UIPackage, and ConstructFromXML maps one controller and three
 * children by index after the GSlider base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SliderH : GSlider
    {
        public Controller m_Mode;
        public GImage m_n1;
        public GImage m_bar;
        public UI_Button_iconOnly m_grip;
        public const string URL = "ui://0xrxw6g7hdhl1e";

        public static UI_SliderH CreateInstance()
        {
            return (UI_SliderH)UIPackage.CreateObject("InGame", "SliderH");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_grip = (UI_Button_iconOnly)GetChildAt(2);
        }
    }
}
