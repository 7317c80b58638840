/*
 * Wraps the InGame Button_icon_text button. It has four images like Button_icon, plus a title
 * field at child 4, with the icon loader moved to child 5. These and one controller are cached
 * after the base builds them.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_icon_text : GButton
    {
        public Controller m_button;
        public GImage m_n1;
        public GImage m_n5;
        public GImage m_n2;
        public GImage m_n3;
        public GTextField m_title;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7hdhl1k";

        public static UI_Button_icon_text CreateInstance()
        {
            return (UI_Button_icon_text)UIPackage.CreateObject("InGame", "Button_icon_text");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_n5 = (GImage)GetChildAt(1);
            m_n2 = (GImage)GetChildAt(2);
            m_n3 = (GImage)GetChildAt(3);
            m_title = (GTextField)GetChildAt(4);
            // Because the title takes index 4 here, the icon is child 5, unlike in Button_icon.
            m_icon = (GLoader)GetChildAt(5);
        }
    }
}
