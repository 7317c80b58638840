/*
 * Wraps the InGame Button_NpcData2 button, which binds a title and a group ahead of the images and
 * icon seen in Button_NpcData. One controller and six children are cached after the base builds
 * them.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_NpcData2 : GButton
    {
        public Controller m_button;
        public GImage m_n10;
        public GTextField m_title;
        public GGroup m_n11;
        public GImage m_n7;
        public GImage m_n8;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7lfk7aa";

        public static UI_Button_NpcData2 CreateInstance()
        {
            return (UI_Button_NpcData2)UIPackage.CreateObject("InGame", "Button_NpcData2");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n10 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            // A GGroup counts as a child like any other, so it takes index 2 in the same sequence.
            m_n11 = (GGroup)GetChildAt(2);
            m_n7 = (GImage)GetChildAt(3);
            m_n8 = (GImage)GetChildAt(4);
            m_icon = (GLoader)GetChildAt(5);
        }
    }
}
