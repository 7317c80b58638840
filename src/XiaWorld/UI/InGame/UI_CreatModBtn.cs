/*
 * Wraps the InGame CreatModBtn button, which has a graph, a UI_ProgressBar1 named m_down and four
 * text fields: title, type, num and vote. All are bound by index after the base builds them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CreatModBtn : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GGraph m_n105;
        public UI_ProgressBar1 m_down;
        public FairyGUI.GTextField m_title;
        public FairyGUI.GTextField m_type;
        public FairyGUI.GTextField m_num;
        public FairyGUI.GTextField m_vote;
        public const string URL = "ui://0xrxw6g7tifuvnq";

        public UI_CreatModBtn()
        {
        }

        public static UI_CreatModBtn CreateInstance()
        {
            return (UI_CreatModBtn)FairyGUI.UIPackage.CreateObject("InGame", "CreatModBtn");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_n105 = (FairyGUI.GGraph)this.GetChildAt(0);
            this.m_down = (UI_ProgressBar1)this.GetChildAt(1);
            // Children 2 to 5 are all text fields. Only their order decides which one is title,
            // type, num or vote, so a reorder would not make any cast fail.
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(2);
            this.m_type = (FairyGUI.GTextField)this.GetChildAt(3);
            this.m_num = (FairyGUI.GTextField)this.GetChildAt(4);
            this.m_vote = (FairyGUI.GTextField)this.GetChildAt(5);
        }
    }
}
