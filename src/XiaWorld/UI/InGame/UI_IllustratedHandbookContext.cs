/*
 * Binds the IllustratedHandbookContext label of the InGame package. CreateInstance builds it by
 * name, and ConstructFromXML stores six children by index after the base label has created them.
 * Its content child is itself a UI_IllustratedHandbookTxt, so that text sits one level deeper than
 * m_title.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_IllustratedHandbookContext : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n104;
        public UI_IllustratedHandbookTxt m_content;
        public FairyGUI.GImage m_n111;
        public FairyGUI.GTextField m_title;
        public FairyGUI.GGroup m_n110;
        public FairyGUI.GImage m_n112;
        public const string URL = "ui://0xrxw6g7ea74vn2";

        public UI_IllustratedHandbookContext()
        {
        }

        public static UI_IllustratedHandbookContext CreateInstance()
        {
            return (UI_IllustratedHandbookContext)global::FairyGUI.UIPackage.CreateObject("InGame", "IllustratedHandbookContext");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n104 = (FairyGUI.GImage)GetChildAt(0);
            // A nested component; its rich text field is reached as m_content.m_title.
            m_content = (UI_IllustratedHandbookTxt)GetChildAt(1);
            m_n111 = (FairyGUI.GImage)GetChildAt(2);
            m_title = (FairyGUI.GTextField)GetChildAt(3);
            m_n110 = (FairyGUI.GGroup)GetChildAt(4);
            m_n112 = (FairyGUI.GImage)GetChildAt(5);
        }
    }
}
