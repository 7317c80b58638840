/*
 * Wraps the InGame ConsoleBtn3 button. UI_ConsoleWindow uses it twice, for m_Clear and m_copy, and
 * each instance binds its own controller, image and title.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ConsoleBtn3 : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n0;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7zc5cnp";

        public UI_ConsoleBtn3()
        {
        }

        public static UI_ConsoleBtn3 CreateInstance()
        {
            return (UI_ConsoleBtn3)FairyGUI.UIPackage.CreateObject("InGame", "ConsoleBtn3");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Binding runs per instance, so the two window buttons never share fields.
            this.m_button = this.GetControllerAt(0);
            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(1);
        }
    }
}
