/*
 * Exposes a button from the InGame UI package with a controller named Mode, a title text field and
 * an icon loader, each bound by index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_Lable_icon_text : GButton
    {
        public Controller m_Mode;
        public GTextField m_title;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7snk12s";

        public UI_Lable_icon_text()
        {
        }

        public static UI_Lable_icon_text CreateInstance()
        {
            return (UI_Lable_icon_text)UIPackage.CreateObject("InGame", "Lable_icon_text");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_Mode = GetControllerAt(0);
            // This item has no background image, so the title is child 0 here.
            m_title = (GTextField)GetChildAt(0);
            m_icon = (GLoader)GetChildAt(1);
        }
    }
}
