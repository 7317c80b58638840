/*
 * Binds the ItemMiji button, which, unlike ItemFu, binds no controller. After the base button
 * builds its parts, ConstructFromXML maps child 0 to the m_icon loader, child 1 to an image and
 * child 2 to the m_title text field.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ItemMiji : FairyGUI.GButton
    {
        public FairyGUI.GLoader m_icon;
        public FairyGUI.GImage m_n195;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7tvk1ap";

        public UI_ItemMiji()
        {
        }

        public static UI_ItemMiji CreateInstance()
        {
            return (UI_ItemMiji)global::FairyGUI.UIPackage.CreateObject("InGame", "ItemMiji");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_icon = (FairyGUI.GLoader)GetChildAt(0);
            m_n195 = (FairyGUI.GImage)GetChildAt(1);
            m_title = (FairyGUI.GTextField)GetChildAt(2);
        }
    }
}
