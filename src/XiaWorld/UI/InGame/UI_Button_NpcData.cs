/*
 * Wraps the InGame Button_NpcData button. Once the base has built them, it caches one controller,
 * three images and an icon loader.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_NpcData : GButton
    {
        public Controller m_button;
        public GImage m_n7;
        public GImage m_n8;
        public GLoader m_icon;
        public GImage m_plus;
        public const string URL = "ui://0xrxw6g7b6zr9r";

        public static UI_Button_NpcData CreateInstance()
        {
            return (UI_Button_NpcData)UIPackage.CreateObject("InGame", "Button_NpcData");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n7 = (GImage)GetChildAt(0);
            m_n8 = (GImage)GetChildAt(1);
            m_icon = (GLoader)GetChildAt(2);
            // m_plus is the last bound child, at index 3, and is cast to GImage like the first two
            // images.
            m_plus = (GImage)GetChildAt(3);
        }
    }
}
