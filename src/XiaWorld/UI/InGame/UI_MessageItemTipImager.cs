/*
 * Exposes a button from the InGame UI package with controllers named button and level and four
 * children (three images and an icon loader), each bound by index once the base class has built
 * it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MessageItemTipImager : GButton
    {
        public Controller m_button;
        public Controller m_level;
        public GImage m_Notice;
        public GImage m_Tip;
        public GImage m_Erron;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7qp12lw";

        public UI_MessageItemTipImager()
        {
        }

        public static UI_MessageItemTipImager CreateInstance()
        {
            return (UI_MessageItemTipImager)UIPackage.CreateObject("InGame", "MessageItemTipImager");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            // The level controller is second, at controller index 1.
            m_level = GetControllerAt(1);
            m_Notice = (GImage)GetChildAt(0);
            m_Tip = (GImage)GetChildAt(1);
            m_Erron = (GImage)GetChildAt(2);
            // The loader is the last child, index 3, after the three images.
            m_icon = (GLoader)GetChildAt(3);
        }
    }
}
