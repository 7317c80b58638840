/*
 * Binds a smaller slider, the type of UI_FavourSlider's m_Flag child, with one controller and
 * three images read by index after base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FavourSlider2 : GSlider
    {
        public Controller m_Small;
        public GImage m_bar;
        public GImage m_sss;
        public GImage m_grip;
        public const string URL = "ui://0xrxw6g7izfe2k";

        public static UI_FavourSlider2 CreateInstance()
        {
            return (UI_FavourSlider2)UIPackage.CreateObject("InGame","FavourSlider2");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Small = GetControllerAt(0);
            m_bar = (GImage)GetChildAt(0);
            m_sss = (GImage)GetChildAt(1);
            // This slider has no title child, so the three images are its only parts.
            m_grip = (GImage)GetChildAt(2);
        }
    }
}
