/*
 * Binds the InputTextArea label. CreateInstance creates it by name, and ConstructFromXML keeps
 * child 0 as an image and child 1 as an editable GTextInput in m_title, reading both after the
 * base label has built them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InputTextArea : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n0;
        public FairyGUI.GTextInput m_title;
        public const string URL = "ui://0xrxw6g7hdhl1d";

        public UI_InputTextArea()
        {
        }

        public static UI_InputTextArea CreateInstance()
        {
            return (UI_InputTextArea)global::FairyGUI.UIPackage.CreateObject("InGame", "InputTextArea");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n0 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextInput)GetChildAt(1);
        }
    }
}
