/*
 * Wraps the InGame CusTagslist label with a UI_WindowFrame, a GList, a UI_WindowCloseButton and
 * two text fields, bound by index after the base has built the children.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CusTagslist : FairyGUI.GLabel
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GList m_list;
        public UI_WindowCloseButton m_close;
        public FairyGUI.GTextField m_n111;
        public FairyGUI.GTextField m_num;
        public const string URL = "ui://0xrxw6g7pm3novof";

        public UI_CusTagslist()
        {
        }

        public static UI_CusTagslist CreateInstance()
        {
            return (UI_CusTagslist)FairyGUI.UIPackage.CreateObject("InGame", "CusTagslist");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_frame = (UI_WindowFrame)this.GetChildAt(0);
            this.m_list = (FairyGUI.GList)this.GetChildAt(1);
            this.m_close = (UI_WindowCloseButton)this.GetChildAt(2);
            // m_n111 and m_num are both text fields, so swapping them in the layout would pass
            // both casts unnoticed.
            this.m_n111 = (FairyGUI.GTextField)this.GetChildAt(3);
            this.m_num = (FairyGUI.GTextField)this.GetChildAt(4);
        }
    }
}
