/*
 * Wraps the InGame ChainEventBox label: a framed box with a title, a close button of type
 * UI_WindowCloseButton and a content child of type UI_RichTextChainEnven. Each is bound by index
 * once the base has built the children.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ChainEventBox : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n121;
        public FairyGUI.GImage m_frame;
        public FairyGUI.GTextField m_title;
        public UI_WindowCloseButton m_closeButton;
        public UI_RichTextChainEnven m_context;
        public const string URL = "ui://0xrxw6g7lld3nk";

        public UI_ChainEventBox()
        {
        }

        public static UI_ChainEventBox CreateInstance()
        {
            return (UI_ChainEventBox)FairyGUI.UIPackage.CreateObject("InGame", "ChainEventBox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_n121 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_frame = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(2);
            this.m_closeButton = (UI_WindowCloseButton)this.GetChildAt(3);
            // The content child is cast to UI_RichTextChainEnven, so it must have been created as
            // that type.
            this.m_context = (UI_RichTextChainEnven)this.GetChildAt(4);
        }
    }
}
