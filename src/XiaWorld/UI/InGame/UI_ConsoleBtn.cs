/*
 * Wraps the InGame ConsoleBtn button. Its layout matches UI_CSave and UI_CustomCreatUp except that
 * it binds a single controller, plus four images, a title and one transition, all by index after
 * base construction.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ConsoleBtn : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n0;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GImage m_n2;
        public FairyGUI.GImage m_n4;
        public FairyGUI.GTextField m_title;
        public FairyGUI.Transition m_t1;
        public const string URL = "ui://0xrxw6g7zc5cnn";

        public UI_ConsoleBtn()
        {
        }

        public static UI_ConsoleBtn CreateInstance()
        {
            return (UI_ConsoleBtn)FairyGUI.UIPackage.CreateObject("InGame", "ConsoleBtn");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Only one controller is bound here. No controller at index 1 is read.
            this.m_button = this.GetControllerAt(0);
            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_n2 = (FairyGUI.GImage)this.GetChildAt(2);
            this.m_n4 = (FairyGUI.GImage)this.GetChildAt(3);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(4);
            // The transition index counts transitions only, so 0 is the first one defined.
            this.m_t1 = this.GetTransitionAt(0);
        }
    }
}
