/*
 * Exposes a button from the InGame UI package with an image, a title text field and an icon
 * loader, each looked up by child index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ItemTextWithIcon : GButton
    {
        public Controller m_button;
        public GImage m_n109;
        public GTextField m_title;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g77xrwaf";

        public UI_ItemTextWithIcon()
        {
        }

        public static UI_ItemTextWithIcon CreateInstance()
        {
            return (UI_ItemTextWithIcon)UIPackage.CreateObject("InGame", "ItemTextWithIcon");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n109 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            // The loader sits at child index 2, after the title, so moving it in the layout
            // changes this index.
            m_icon = (GLoader)GetChildAt(2);
        }
    }
}
