/*
 * Wraps the InGame ComboBox_popup component, binding an image and a GList after base construction.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ComboBox_popup : FairyGUI.GComponent
    {
        public FairyGUI.GImage m_n0;
        public FairyGUI.GList m_list;
        public const string URL = "ui://0xrxw6g7hdhl7";

        public UI_ComboBox_popup()
        {
        }

        public static UI_ComboBox_popup CreateInstance()
        {
            return (UI_ComboBox_popup)FairyGUI.UIPackage.CreateObject("InGame", "ComboBox_popup");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            // m_list is a GList, so callers add or read its items through this field.
            this.m_list = (FairyGUI.GList)this.GetChildAt(1);
        }
    }
}
