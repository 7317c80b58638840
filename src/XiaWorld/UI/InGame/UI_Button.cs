/*
 * Wraps the InGame Button component. After the base builds it from XML, one controller, three
 * images, an icon loader and a title field are cached by position.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button : GButton
    {
        public Controller m_button;
        public GImage m_n1;
        public GImage m_n5;
        public GImage m_n3;
        public GLoader m_icon;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7hdhl18";

        public static UI_Button CreateInstance()
        {
            return (UI_Button)UIPackage.CreateObject("InGame", "Button");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_n5 = (GImage)GetChildAt(1);
            m_n3 = (GImage)GetChildAt(2);
            // The icon and title come last, at children 3 and 4, after the three images.
            m_icon = (GLoader)GetChildAt(3);
            m_title = (GTextField)GetChildAt(4);
        }
    }
}
