/*
 * Wraps the InGame CNameInput label, binding an image named m_desc and the text input m_title
 * after the base builds its children.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CNameInput : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_desc;
        public FairyGUI.GTextInput m_title;
        public const string URL = "ui://0xrxw6g7kpjbovo1";

        public UI_CNameInput()
        {
        }

        public static UI_CNameInput CreateInstance()
        {
            return (UI_CNameInput)FairyGUI.UIPackage.CreateObject("InGame", "CNameInput");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // m_desc is bound as a GImage, so it holds no text despite its name.
            this.m_desc = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_title = (FairyGUI.GTextInput)this.GetChildAt(1);
        }
    }
}
