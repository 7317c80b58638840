/*
 * Exposes a button from the InGame UI package with one controller, two images and a title text
 * field, each bound by index after the base class builds it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ListItem : GButton
    {
        public Controller m_button;
        public GImage m_n1;
        public GImage m_n2;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7hdhl0";

        public UI_ListItem()
        {
        }

        public static UI_ListItem CreateInstance()
        {
            return (UI_ListItem)UIPackage.CreateObject("InGame", "ListItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_n2 = (GImage)GetChildAt(1);
            // The title comes after both images, at child index 2.
            m_title = (GTextField)GetChildAt(2);
        }
    }
}
