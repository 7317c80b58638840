/*
 * Wraps the InGame ConsoleBtn4 button, which UI_ConsoleWindow binds as m_Collapse. It exposes one
 * controller, an image and the title text.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ConsoleBtn4 : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n0;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7zc5cnq";

        public UI_ConsoleBtn4()
        {
        }

        public static UI_ConsoleBtn4 CreateInstance()
        {
            return (UI_ConsoleBtn4)FairyGUI.UIPackage.CreateObject("InGame", "ConsoleBtn4");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Uses the same index layout as UI_ConsoleBtn3: controller 0, the image at child 0 and
            // the title at child 1.
            this.m_button = this.GetControllerAt(0);
            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(1);
        }
    }
}
