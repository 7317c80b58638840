/*
 * Wraps the InGame Button_GlobleMsg button. After the base builds them, it caches a controller, an
 * image, a title, a group, a nested UI_MsgIcon and two transitions.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_GlobleMsg : GButton
    {
        public Controller m_button;
        public GImage m_n9;
        public GTextField m_title;
        public GGroup m_n11;
        public UI_MsgIcon m_n6;
        public Transition m_enter;
        public Transition m_enter2;
        public const string URL = "ui://0xrxw6g7fqbc44";

        public static UI_Button_GlobleMsg CreateInstance()
        {
            return (UI_Button_GlobleMsg)UIPackage.CreateObject("InGame", "Button_GlobleMsg");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n9 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n11 = (GGroup)GetChildAt(2);
            m_n6 = (UI_MsgIcon)GetChildAt(3);
            // Transitions 0 and 1 are bound as m_enter and m_enter2; these indices follow the
            // transition list, not the child list.
            m_enter = GetTransitionAt(0);
            m_enter2 = GetTransitionAt(1);
        }
    }
}
