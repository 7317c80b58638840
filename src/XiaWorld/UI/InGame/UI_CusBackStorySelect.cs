/*
 * Wraps the InGame CusBackStorySelect label: a UI_WindowFrame, a GList named m_storylist and a
 * UI_WindowCloseButton, bound by index once the base builds them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CusBackStorySelect : FairyGUI.GLabel
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GList m_storylist;
        public UI_WindowCloseButton m_close;
        public const string URL = "ui://0xrxw6g7u7shovoq";

        public UI_CusBackStorySelect()
        {
        }

        public static UI_CusBackStorySelect CreateInstance()
        {
            return (UI_CusBackStorySelect)FairyGUI.UIPackage.CreateObject("InGame", "CusBackStorySelect");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_frame = (UI_WindowFrame)this.GetChildAt(0);
            // The list sits between the frame and the close button, at index 1.
            this.m_storylist = (FairyGUI.GList)this.GetChildAt(1);
            this.m_close = (UI_WindowCloseButton)this.GetChildAt(2);
        }
    }
}
