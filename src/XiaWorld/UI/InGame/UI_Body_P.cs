/*
 * Wraps the InGame Body_P component, a GProgressBar rather than a button. After the base builds
 * it, one controller, two images and eight UI_NickItem children are cached in fields.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Body_P : GProgressBar
    {
        public Controller m_Mode;
        public GImage m_n81;
        public GImage m_bar_v;
        public UI_NickItem m_nick1;
        public UI_NickItem m_nick2;
        public UI_NickItem m_nick3;
        public UI_NickItem m_nick4;
        public UI_NickItem m_nick5;
        public UI_NickItem m_nick6;
        public UI_NickItem m_nick7;
        public UI_NickItem m_nick8;
        public const string URL = "ui://0xrxw6g7b6zr9q";

        public static UI_Body_P CreateInstance()
        {
            return (UI_Body_P)UIPackage.CreateObject("InGame", "Body_P");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n81 = (GImage)GetChildAt(0);
            m_bar_v = (GImage)GetChildAt(1);
            // The eight nick slots sit at children 2 to 9, so slot n is child n + 1: m_nick1 is
            // child 2 and m_nick8 is child 9. Each cast needs a UI_NickItem at that position.
            m_nick1 = (UI_NickItem)GetChildAt(2);
            m_nick2 = (UI_NickItem)GetChildAt(3);
            m_nick3 = (UI_NickItem)GetChildAt(4);
            m_nick4 = (UI_NickItem)GetChildAt(5);
            m_nick5 = (UI_NickItem)GetChildAt(6);
            m_nick6 = (UI_NickItem)GetChildAt(7);
            m_nick7 = (UI_NickItem)GetChildAt(8);
            m_nick8 = (UI_NickItem)GetChildAt(9);
        }
    }
}
