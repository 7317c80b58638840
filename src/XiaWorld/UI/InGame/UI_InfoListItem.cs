/*
 * Binds the InfoListItem label. CreateInstance creates it by name from the InGame package, and
 * ConstructFromXML stores controller 0 as m_Mode and children 0 and 1 as an image and the m_title
 * text field, reading them after the base class builds them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InfoListItem : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GImage m_n19;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7lfk7ab";

        public UI_InfoListItem()
        {
        }

        public static UI_InfoListItem CreateInstance()
        {
            return (UI_InfoListItem)global::FairyGUI.UIPackage.CreateObject("InGame", "InfoListItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_Mode = GetControllerAt(0);
            m_n19 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
        }
    }
}
