/*
 * Exposes a button from the InGame UI package that carries only one controller and one image, both
 * bound by index after the base class builds it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MessageOpenBtn : GButton
    {
        public Controller m_button;
        public GImage m_n0;
        public const string URL = "ui://0xrxw6g7qp12lx";

        public UI_MessageOpenBtn()
        {
        }

        public static UI_MessageOpenBtn CreateInstance()
        {
            return (UI_MessageOpenBtn)UIPackage.CreateObject("InGame", "MessageOpenBtn");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            // The button's single bound child is its image at index 0.
            m_n0 = (GImage)GetChildAt(0);
        }
    }
}
