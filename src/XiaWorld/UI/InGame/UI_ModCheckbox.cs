/*
 * Exposes a button from the InGame UI package with controllers named button and color, two images,
 * one text field and one transition, each bound by index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ModCheckbox : GButton
    {
        public Controller m_button;
        public Controller m_color;
        public GImage m_n7;
        public GImage m_n10;
        public GTextField m_n11;
        public Transition m_t0;
        public const string URL = "ui://0xrxw6g7a1h9mk";

        public UI_ModCheckbox()
        {
        }

        public static UI_ModCheckbox CreateInstance()
        {
            return (UI_ModCheckbox)UIPackage.CreateObject("InGame", "ModCheckbox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            // Controllers and the transition are read by position too, so their order in the
            // layout matters as much as the children's order.
            m_button = GetControllerAt(0);
            m_color = GetControllerAt(1);
            m_n7 = (GImage)GetChildAt(0);
            m_n10 = (GImage)GetChildAt(1);
            m_n11 = (GTextField)GetChildAt(2);
            m_t0 = GetTransitionAt(0);
        }
    }
}
