/*
 * Same shape as the GongNameLable binding, but for the GongNameLableBak item, which
 * UI_IllustratedHandbookDiagram uses for its m_lock child. ConstructFromXML takes child 0 as an
 * image and child 1 as the title text once the base has built them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GongNameLableBak : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n179;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7gtsug9";

        public UI_GongNameLableBak()
        {
        }

        public static UI_GongNameLableBak CreateInstance()
        {
            return (UI_GongNameLableBak)global::FairyGUI.UIPackage.CreateObject("InGame", "GongNameLableBak");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n179 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
        }
    }
}
