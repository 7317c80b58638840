/*
 * Wraps the InGame Button_icon button. Once the base has built them from XML, it caches two
 * controllers, four images and an icon loader.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_icon : GButton
    {
        public Controller m_button;
        public Controller m_ShowBg;
        public GImage m_n1;
        public GImage m_n5;
        public GImage m_n2;
        public GImage m_n3;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7hdhl1f";

        public static UI_Button_icon CreateInstance()
        {
            return (UI_Button_icon)UIPackage.CreateObject("InGame", "Button_icon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            // m_ShowBg takes controller index 1, after the button controller at index 0.
            m_ShowBg = GetControllerAt(1);
            m_n1 = (GImage)GetChildAt(0);
            m_n5 = (GImage)GetChildAt(1);
            m_n2 = (GImage)GetChildAt(2);
            m_n3 = (GImage)GetChildAt(3);
            // The icon loader is child 4, after the four images.
            m_icon = (GLoader)GetChildAt(4);
        }
    }
}
