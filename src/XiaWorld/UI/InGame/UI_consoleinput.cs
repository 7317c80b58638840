/*
 * Wraps the InGame consoleinput component, the input box that UI_ConsoleWindow binds as m_n119. It
 * exposes an image and a GTextInput that holds the typed text.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_consoleinput : FairyGUI.GComponent
    {
        public FairyGUI.GImage m_desc;
        public FairyGUI.GTextInput m_title;
        public const string URL = "ui://0xrxw6g7zc5cns";

        public UI_consoleinput()
        {
        }

        public static UI_consoleinput CreateInstance()
        {
            return (UI_consoleinput)FairyGUI.UIPackage.CreateObject("InGame", "consoleinput");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_desc = (FairyGUI.GImage)this.GetChildAt(0);
            // m_title must be a GTextInput. A plain text field at this index would make the cast
            // throw.
            this.m_title = (FairyGUI.GTextInput)this.GetChildAt(1);
        }
    }
}
