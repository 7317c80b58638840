/*
 * Binds the InputTextField label, laid out like InputTextArea: child 0 is an image and child 1 is
 * an editable GTextInput stored as m_title. Both are fetched in ConstructFromXML after the base
 * label creates them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InputTextField : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n0;
        public FairyGUI.GTextInput m_title;
        public const string URL = "ui://0xrxw6g7hdhl1c";

        public UI_InputTextField()
        {
        }

        public static UI_InputTextField CreateInstance()
        {
            return (UI_InputTextField)global::FairyGUI.UIPackage.CreateObject("InGame", "InputTextField");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n0 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextInput)GetChildAt(1);
        }
    }
}
