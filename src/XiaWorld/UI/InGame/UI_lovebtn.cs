/*
 * Exposes a button from the InGame UI package with controllers named button and lovelevel and two
 * images, each bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_lovebtn : GButton
    {
        public Controller m_button;
        public Controller m_lovelevel;
        public GImage m_n0;
        public GImage m_n1;
        public const string URL = "ui://0xrxw6g7qgzbovon";

        public UI_lovebtn()
        {
        }

        public static UI_lovebtn CreateInstance()
        {
            // The item name is passed as written, in lower case, and is looked up within the
            // InGame package.
            return (UI_lovebtn)UIPackage.CreateObject("InGame", "lovebtn");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_lovelevel = GetControllerAt(1);
            m_n0 = (GImage)GetChildAt(0);
            m_n1 = (GImage)GetChildAt(1);
        }
    }
}
