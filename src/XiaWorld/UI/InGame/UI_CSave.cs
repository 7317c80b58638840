/*
 * Wraps the InGame CSave button and binds its two controllers, four images, title text and one
 * transition by index after base construction. UI_CSaveListItem embeds it as its first child.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CSave : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.Controller m_select;
        public FairyGUI.GImage m_n0;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GImage m_n2;
        public FairyGUI.GImage m_n4;
        public FairyGUI.GTextField m_title;
        /// <summary>
        /// Holds the component's first transition. It is fetched apart from the children, so its
        /// index counts transitions only.
        /// </summary>
        public FairyGUI.Transition m_t1;
        public const string URL = "ui://0xrxw6g7jsx7nb";

        public UI_CSave()
        {
        }

        public static UI_CSave CreateInstance()
        {
            return (UI_CSave)FairyGUI.UIPackage.CreateObject("InGame", "CSave");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers, children and transitions are each indexed from 0 in their own list.
            this.m_button = this.GetControllerAt(0);
            this.m_select = this.GetControllerAt(1);
            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_n2 = (FairyGUI.GImage)this.GetChildAt(2);
            this.m_n4 = (FairyGUI.GImage)this.GetChildAt(3);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(4);
            this.m_t1 = this.GetTransitionAt(0);
        }
    }
}
