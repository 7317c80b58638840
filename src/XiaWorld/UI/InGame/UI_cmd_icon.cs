/*
 * Wraps the InGame cmd_icon button, binding its controller, an image, an icon loader and the title
 * text after the base has built them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_cmd_icon : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n68;
        public FairyGUI.GLoader m_icon;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7qah58s";

        public UI_cmd_icon()
        {
        }

        public static UI_cmd_icon CreateInstance()
        {
            return (UI_cmd_icon)FairyGUI.UIPackage.CreateObject("InGame", "cmd_icon");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // If the layout has no controller, GetControllerAt(0) fails before any child is bound.
            this.m_button = this.GetControllerAt(0);
            this.m_n68 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_icon = (FairyGUI.GLoader)this.GetChildAt(1);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(2);
        }
    }
}
