/*
 * Exposes a button from the InGame UI package with four controllers (Mode, Layer, button, Open),
 * six children including a nested tree triangle and a tip image component, and one transition
 * named remind. All are bound by index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MessageItem : GButton
    {
        public Controller m_Mode;
        public Controller m_Layer;
        public Controller m_button;
        public Controller m_Open;
        public GImage m_n9;
        public GImage m_n10;
        public UI_TreeTriangle m_ChildFlag;
        public UI_MessageItemTipImager m_n4;
        public GTextField m_n6;
        public GImage m_error;
        public Transition m_remind;
        public const string URL = "ui://0xrxw6g7qp12ly";

        public UI_MessageItem()
        {
        }

        public static UI_MessageItem CreateInstance()
        {
            return (UI_MessageItem)UIPackage.CreateObject("InGame", "MessageItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            // Controllers, children and transitions each have their own index sequence, so each
            // sequence starts again at 0.
            m_Mode = GetControllerAt(0);
            m_Layer = GetControllerAt(1);
            m_button = GetControllerAt(2);
            m_Open = GetControllerAt(3);
            m_n9 = (GImage)GetChildAt(0);
            m_n10 = (GImage)GetChildAt(1);
            // The child flag must be built as UI_TreeTriangle and child 3 as
            // UI_MessageItemTipImager, or these casts throw.
            m_ChildFlag = (UI_TreeTriangle)GetChildAt(2);
            m_n4 = (UI_MessageItemTipImager)GetChildAt(3);
            m_n6 = (GTextField)GetChildAt(4);
            m_error = (GImage)GetChildAt(5);
            // The transition is only fetched here; nothing in this class plays it.
            m_remind = GetTransitionAt(0);
        }
    }
}
