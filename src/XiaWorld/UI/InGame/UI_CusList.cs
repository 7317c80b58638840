/*
 * Wraps the InGame CusList label, binding an image, a GList, the title text and three UI_WndBnt
 * buttons named dele, upload and save, all by index after base construction.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CusList : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n93;
        public FairyGUI.GList m_list;
        public FairyGUI.GTextField m_title;
        public UI_WndBnt m_dele;
        public UI_WndBnt m_upload;
        public UI_WndBnt m_save;
        public const string URL = "ui://0xrxw6g7m8j0ovnz";

        public UI_CusList()
        {
        }

        public static UI_CusList CreateInstance()
        {
            return (UI_CusList)FairyGUI.UIPackage.CreateObject("InGame", "CusList");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_n93 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_list = (FairyGUI.GList)this.GetChildAt(1);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(2);
            // The three buttons share a type, so only their indexes 3, 4 and 5 tell them apart. A
            // reorder in the layout would swap their roles without any cast failing.
            this.m_dele = (UI_WndBnt)this.GetChildAt(3);
            this.m_upload = (UI_WndBnt)this.GetChildAt(4);
            this.m_save = (UI_WndBnt)this.GetChildAt(5);
        }
    }
}
