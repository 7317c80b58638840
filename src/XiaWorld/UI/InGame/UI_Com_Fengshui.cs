/*
 * Wraps the InGame Com_Fengshui label, binding the Fs and Mode controllers, a rich-text title, a
 * graph and an image after base construction. The title is a GRichTextField, so it can show
 * markup.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_Com_Fengshui : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_Fs;
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GRichTextField m_title;
        public FairyGUI.GGraph m_n22;
        public FairyGUI.GImage m_n20;
        public const string URL = "ui://0xrxw6g7dfsa4x";

        public UI_Com_Fengshui()
        {
        }

        public static UI_Com_Fengshui CreateInstance()
        {
            return (UI_Com_Fengshui)FairyGUI.UIPackage.CreateObject("InGame", "Com_Fengshui");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Fs is controller 0 and Mode is controller 1. Swapping them in the layout would swap
            // which page each field drives.
            this.m_Fs = this.GetControllerAt(0);
            this.m_Mode = this.GetControllerAt(1);
            this.m_title = (FairyGUI.GRichTextField)this.GetChildAt(0);
            this.m_n22 = (FairyGUI.GGraph)this.GetChildAt(1);
            this.m_n20 = (FairyGUI.GImage)this.GetChildAt(2);
        }
    }
}
