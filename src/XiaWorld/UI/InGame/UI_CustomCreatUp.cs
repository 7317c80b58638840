/*
 * Wraps the InGame CustomCreatUp button. It has the same layout as UI_CSave: two controllers, four
 * images, a title and a transition, each bound by index once base construction has run.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CustomCreatUp : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        /// <summary>
        /// m_select is the second controller, separate from the one bound as m_button.
        /// </summary>
        public FairyGUI.Controller m_select;
        public FairyGUI.GImage m_n0;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GImage m_n2;
        public FairyGUI.GImage m_n4;
        public FairyGUI.GTextField m_title;
        public FairyGUI.Transition m_t1;
        public const string URL = "ui://0xrxw6g7mgm1ovny";

        public UI_CustomCreatUp()
        {
        }

        public static UI_CustomCreatUp CreateInstance()
        {
            return (UI_CustomCreatUp)FairyGUI.UIPackage.CreateObject("InGame", "CustomCreatUp");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_select = this.GetControllerAt(1);
            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_n2 = (FairyGUI.GImage)this.GetChildAt(2);
            this.m_n4 = (FairyGUI.GImage)this.GetChildAt(3);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(4);
            // GetTransitionAt(0) only fetches the first transition. It does not start it.
            this.m_t1 = this.GetTransitionAt(0);
        }
    }
}
