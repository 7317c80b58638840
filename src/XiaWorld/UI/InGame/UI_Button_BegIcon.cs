/*
 * Wraps the InGame Button_BegIcon component as a GLabel, not a GButton, while still binding a
 * controller named m_button. Three controllers, three images and an icon loader are cached after
 * the base builds them.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_BegIcon : GLabel
    {
        public Controller m_button;
        public Controller m_Mode;
        public Controller m_Enough;
        public GImage m_n8;
        public GImage m_n9;
        public GLoader m_icon;
        public GImage m_n12;
        public const string URL = "ui://0xrxw6g7joca7w";

        public static UI_Button_BegIcon CreateInstance()
        {
            return (UI_Button_BegIcon)UIPackage.CreateObject("InGame", "Button_BegIcon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_Mode = GetControllerAt(1);
            m_Enough = GetControllerAt(2);
            m_n8 = (GImage)GetChildAt(0);
            m_n9 = (GImage)GetChildAt(1);
            // The icon loader is child 2, between the two leading images and m_n12.
            m_icon = (GLoader)GetChildAt(2);
            m_n12 = (GImage)GetChildAt(3);
        }
    }
}
