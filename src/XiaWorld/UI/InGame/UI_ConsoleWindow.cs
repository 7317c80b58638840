/*
 * Wraps the InGame ConsoleWindow label and binds twelve children by index after base construction.
 * Several are other wrapper types: the frame, the close button, the rich-text context, the input
 * box and four console buttons. Each nested child is built as part of the base call, so its own
 * fields are already bound by the time this method casts it.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ConsoleWindow : FairyGUI.GLabel
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GImage m_n127;
        public FairyGUI.GGraph m_contentArea;
        public UI_WindowCloseButton m_closeButton;
        public FairyGUI.GList m_function;
        public FairyGUI.GImage m_n126;
        public UI_ConsoleContext m_context;
        public UI_consoleinput m_n119;
        public UI_ConsoleBtn2 m_DO;
        public UI_ConsoleBtn3 m_Clear;
        public UI_ConsoleBtn4 m_Collapse;
        public UI_ConsoleBtn3 m_copy;
        public const string URL = "ui://0xrxw6g7zc5cnt";

        public UI_ConsoleWindow()
        {
        }

        public static UI_ConsoleWindow CreateInstance()
        {
            return (UI_ConsoleWindow)FairyGUI.UIPackage.CreateObject("InGame", "ConsoleWindow");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_frame = (UI_WindowFrame)this.GetChildAt(0);
            this.m_n127 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_contentArea = (FairyGUI.GGraph)this.GetChildAt(2);
            this.m_closeButton = (UI_WindowCloseButton)this.GetChildAt(3);
            this.m_function = (FairyGUI.GList)this.GetChildAt(4);
            this.m_n126 = (FairyGUI.GImage)this.GetChildAt(5);
            this.m_context = (UI_ConsoleContext)this.GetChildAt(6);
            // The input box is the UI_consoleinput child, and its editable text is reached through
            // m_n119.m_title.
            this.m_n119 = (UI_consoleinput)this.GetChildAt(7);
            this.m_DO = (UI_ConsoleBtn2)this.GetChildAt(8);
            // m_Clear and m_copy share the type UI_ConsoleBtn3 but are separate children, at
            // indexes 9 and 11.
            this.m_Clear = (UI_ConsoleBtn3)this.GetChildAt(9);
            this.m_Collapse = (UI_ConsoleBtn4)this.GetChildAt(10);
            this.m_copy = (UI_ConsoleBtn3)this.GetChildAt(11);
        }
    }
}
