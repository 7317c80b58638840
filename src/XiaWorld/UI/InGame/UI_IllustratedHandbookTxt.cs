/*
 * Binds the IllustratedHandbookTxt label, whose one bound child, index 0, is a rich text field
 * kept as m_title. UI_IllustratedHandbookContext holds an instance of it as m_content.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_IllustratedHandbookTxt : FairyGUI.GLabel
    {
        public FairyGUI.GRichTextField m_title;
        public const string URL = "ui://0xrxw6g7ea74vn5";

        public UI_IllustratedHandbookTxt()
        {
        }

        public static UI_IllustratedHandbookTxt CreateInstance()
        {
            return (UI_IllustratedHandbookTxt)global::FairyGUI.UIPackage.CreateObject("InGame", "IllustratedHandbookTxt");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_title = (FairyGUI.GRichTextField)GetChildAt(0);
        }
    }
}
