/*
 * Wraps the InGame CSFItemBtn button, the add control nested in UI_CSFItem, and binds its Mode
 * controller and its title text by index.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CSFItemBtn : FairyGUI.GButton
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7wbawovog";

        public UI_CSFItemBtn()
        {
        }

        public static UI_CSFItemBtn CreateInstance()
        {
            return (UI_CSFItemBtn)FairyGUI.UIPackage.CreateObject("InGame", "CSFItemBtn");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_Mode = this.GetControllerAt(0);
            // m_title must sit at child index 0. A layout change that moves it breaks this
            // binding.
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(0);
        }
    }
}
