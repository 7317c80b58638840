/*
 * Extends GComboBox for the InGame ComboBox item, binding its controller, two images and title
 * text by index once the base has read the XML.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ComboBox : FairyGUI.GComboBox
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GImage m_n6;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7hdhl1i";

        public UI_ComboBox()
        {
        }

        public static UI_ComboBox CreateInstance()
        {
            return (UI_ComboBox)FairyGUI.UIPackage.CreateObject("InGame", "ComboBox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Each index must match the child's position in the layout. A child of the wrong type
            // throws InvalidCastException.
            this.m_button = this.GetControllerAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_n6 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(2);
        }
    }
}
