/*
 * Binds the HelpMenuItem component. After the base class builds it from XML, ConstructFromXML
 * keeps child 0 as an image, child 1 as the m_childitem list and child 2 as a UI_HelpItemBnt, so
 * one component carries both a button and a list.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_HelpMenuItem : FairyGUI.GComponent
    {
        public FairyGUI.GImage m_n21;
        public FairyGUI.GList m_childitem;
        public UI_HelpItemBnt m_n19;
        public const string URL = "ui://0xrxw6g79fbec5";

        public UI_HelpMenuItem()
        {
        }

        public static UI_HelpMenuItem CreateInstance()
        {
            return (UI_HelpMenuItem)global::FairyGUI.UIPackage.CreateObject("InGame", "HelpMenuItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n21 = (FairyGUI.GImage)GetChildAt(0);
            m_childitem = (FairyGUI.GList)GetChildAt(1);
            m_n19 = (UI_HelpItemBnt)GetChildAt(2);
        }
    }
}
