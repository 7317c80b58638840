/*
 * Exposes a component from the InGame UI package with an image, a list and a nested icon-only
 * button, each bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MessageWindowBox : GComponent
    {
        public GImage m_n7;
        public GList m_n2;
        public UI_Button_iconOnly m_n5;
        public const string URL = "ui://0xrxw6g7qp12m0";

        public UI_MessageWindowBox()
        {
        }

        public static UI_MessageWindowBox CreateInstance()
        {
            return (UI_MessageWindowBox)UIPackage.CreateObject("InGame", "MessageWindowBox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_n7 = (GImage)GetChildAt(0);
            m_n2 = (GList)GetChildAt(1);
            // Child 2 must be built as the icon-only button class, or this cast throws.
            m_n5 = (UI_Button_iconOnly)GetChildAt(2);
        }
    }
}
