/*
 * Exposes a button from the InGame UI package with one controller, an image and a title text
 * field. It binds the same shape as the text-only item but loads a different package item.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ItemTextOnly_help : GButton
    {
        public Controller m_button;
        public GImage m_n109;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g79fbec8";

        /// <summary>
        /// Left empty, so every field stays null until ConstructFromXML runs.
        /// </summary>
        public UI_ItemTextOnly_help()
        {
        }

        public static UI_ItemTextOnly_help CreateInstance()
        {
            return (UI_ItemTextOnly_help)UIPackage.CreateObject("InGame", "ItemTextOnly_help");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n109 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
