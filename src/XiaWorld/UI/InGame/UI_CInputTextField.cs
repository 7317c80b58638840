/*
 * Wraps the InGame CInputTextField label. Its image and its text input are exposed as fields,
 * bound after the base has built the children from XML.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CInputTextField : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n0;
        public FairyGUI.GTextInput m_title;
        public const string URL = "ui://0xrxw6g7mgm1ovnx";

        public UI_CInputTextField()
        {
        }

        public static UI_CInputTextField CreateInstance()
        {
            return (UI_CInputTextField)FairyGUI.UIPackage.CreateObject("InGame", "CInputTextField");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
            // m_title must be a GTextInput, which is the editable field that accepts typing.
            this.m_title = (FairyGUI.GTextInput)this.GetChildAt(1);
        }
    }
}
