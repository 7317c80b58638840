/*
 * Wraps the InGame Button_Atk button. Once the base has built them from XML, it caches three
 * controllers, three images, an icon loader and a graph.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_Atk : GButton
    {
        public Controller m_button;
        public Controller m_AtkMode;
        public Controller m_DefMode;
        public GImage m_n7;
        public GImage m_n8;
        public GLoader m_icon;
        public GGraph m_n9;
        public GImage m_n11;
        public const string URL = "ui://0xrxw6g7xdfl9t";

        public static UI_Button_Atk CreateInstance()
        {
            return (UI_Button_Atk)UIPackage.CreateObject("InGame", "Button_Atk");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            // Controllers 1 and 2 go to m_AtkMode and m_DefMode, after the button controller at
            // index 0.
            m_AtkMode = GetControllerAt(1);
            m_DefMode = GetControllerAt(2);
            m_n7 = (GImage)GetChildAt(0);
            m_n8 = (GImage)GetChildAt(1);
            m_icon = (GLoader)GetChildAt(2);
            // The graph sits at child 3, between the icon and the last image.
            m_n9 = (GGraph)GetChildAt(3);
            m_n11 = (GImage)GetChildAt(4);
        }
    }
}
