/*
 * Wraps the InGame CModtxt button. Its controller, image and title are bound by index in the same
 * order as in UI_CItem, once base construction has run.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CModtxt : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n19;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7azeuovoy";

        public UI_CModtxt()
        {
        }

        public static UI_CModtxt CreateInstance()
        {
            return (UI_CModtxt)FairyGUI.UIPackage.CreateObject("InGame", "CModtxt");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers and children are kept in separate lists, so their indexes do not
            // interact.
            this.m_button = this.GetControllerAt(0);
            this.m_n19 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(1);
        }
    }
}
