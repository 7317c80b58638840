/*
 * Binds the InputWindow component. CreateInstance builds it from the InGame package by name, and
 * ConstructFromXML stores eight children by index after the base class has created them, including
 * a list, a close button and a nested UI_InitKeys button.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InputWindow : FairyGUI.GComponent
    {
        public FairyGUI.GGraph m_n10;
        public UI_WindF m_n19;
        public FairyGUI.GList m_n1;
        public FairyGUI.GTextField m_n12;
        public FairyGUI.GImage m_n13;
        public FairyGUI.GGroup m_NeedEPoint;
        public UI_WindowCloseButton m_CloseBtn;
        public UI_InitKeys m_InitKeys;
        public const string URL = "ui://0xrxw6g7k8u8m2";

        public UI_InputWindow()
        {
        }

        public static UI_InputWindow CreateInstance()
        {
            return (UI_InputWindow)global::FairyGUI.UIPackage.CreateObject("InGame", "InputWindow");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n10 = (FairyGUI.GGraph)GetChildAt(0);
            m_n19 = (UI_WindF)GetChildAt(1);
            m_n1 = (FairyGUI.GList)GetChildAt(2);
            m_n12 = (FairyGUI.GTextField)GetChildAt(3);
            m_n13 = (FairyGUI.GImage)GetChildAt(4);
            // The group takes index 5 like any other child, so the close button and the InitKeys
            // button follow it at 6 and 7.
            m_NeedEPoint = (FairyGUI.GGroup)GetChildAt(5);
            m_CloseBtn = (UI_WindowCloseButton)GetChildAt(6);
            m_InitKeys = (UI_InitKeys)GetChildAt(7);
        }
    }
}
