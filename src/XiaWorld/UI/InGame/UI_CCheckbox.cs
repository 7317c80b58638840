/*
 * Wraps the InGame CCheckbox button. After the base builds it from XML, its one controller and
 * four children, ending with the title text field, are bound to typed fields.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CCheckbox : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GLoader m_n6;
        public FairyGUI.GImage m_n3;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7ke7pnw";

        public UI_CCheckbox()
        {
        }

        public static UI_CCheckbox CreateInstance()
        {
            return (UI_CCheckbox)FairyGUI.UIPackage.CreateObject("InGame", "CCheckbox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(0);
            // Child 1 is a loader, not an image. A child of another type at this index makes the
            // cast throw InvalidCastException.
            this.m_n6 = (FairyGUI.GLoader)this.GetChildAt(1);
            this.m_n3 = (FairyGUI.GImage)this.GetChildAt(2);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(3);
        }
    }
}
