/*
 * Exposes a button from the InGame UI package with two controllers, Kind and button, and six
 * children. These include two nested icon-only buttons and an image named error, all bound by
 * index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_LoadLable : GButton
    {
        public Controller m_Kind;
        public Controller m_button;
        public GImage m_n108;
        public GTextField m_title;
        public GGraph m_n111;
        public UI_Button_iconOnly m_n113;
        public GImage m_error;
        public UI_Button_iconOnly m_n116;
        public const string URL = "ui://0xrxw6g7i7jlbu";

        public UI_LoadLable()
        {
        }

        public static UI_LoadLable CreateInstance()
        {
            return (UI_LoadLable)UIPackage.CreateObject("InGame", "LoadLable");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_Kind = GetControllerAt(0);
            m_button = GetControllerAt(1);
            m_n108 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n111 = (GGraph)GetChildAt(2);
            // Nested components are cast to their own generated class. The cast holds only if the
            // package builds that child as this class.
            m_n113 = (UI_Button_iconOnly)GetChildAt(3);
            m_error = (GImage)GetChildAt(4);
            m_n116 = (UI_Button_iconOnly)GetChildAt(5);
        }
    }
}
