/*
 * Wraps the InGame BntPlace_Npc button and caches its controller, title field and image.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntPlace_Npc : GButton
    {
        public Controller m_button;
        public GTextField m_title;
        public GImage m_n10;
        public const string URL = "ui://0xrxw6g7eb9i4n";

        public static UI_BntPlace_Npc CreateInstance()
        {
            return (UI_BntPlace_Npc)UIPackage.CreateObject("InGame", "BntPlace_Npc");
        }

        public override void ConstructFromXML(XML xml)
        {
            // The base call must come first, because it creates the controllers and children read
            // below.
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_title = (GTextField)GetChildAt(0);
            m_n10 = (GImage)GetChildAt(1);
        }
    }
}
