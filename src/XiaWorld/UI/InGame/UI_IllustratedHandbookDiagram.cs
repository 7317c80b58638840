/*
 * Binds the IllustratedHandbookDiagram button. CreateInstance creates it by name, and
 * ConstructFromXML, once the base button has built its parts, keeps controller 0 as m_button and
 * seven children by index, among them an icon loader, a title text field and a group.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_IllustratedHandbookDiagram : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n102;
        public FairyGUI.GImage m_n103;
        public FairyGUI.GLoader m_icon;
        public FairyGUI.GImage m_n115;
        public FairyGUI.GTextField m_title;
        public FairyGUI.GGroup m_n120;
        public UI_GongNameLableBak m_lock;
        public const string URL = "ui://0xrxw6g7ea74vn0";

        public UI_IllustratedHandbookDiagram()
        {
        }

        public static UI_IllustratedHandbookDiagram CreateInstance()
        {
            return (UI_IllustratedHandbookDiagram)global::FairyGUI.UIPackage.CreateObject("InGame", "IllustratedHandbookDiagram");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_button = GetControllerAt(0);
            m_n102 = (FairyGUI.GImage)GetChildAt(0);
            m_n103 = (FairyGUI.GImage)GetChildAt(1);
            m_icon = (FairyGUI.GLoader)GetChildAt(2);
            m_n115 = (FairyGUI.GImage)GetChildAt(3);
            m_title = (FairyGUI.GTextField)GetChildAt(4);
            m_n120 = (FairyGUI.GGroup)GetChildAt(5);
            // The lock child is a UI_GongNameLableBak, so its own image and title are reached
            // through m_lock's fields.
            m_lock = (UI_GongNameLableBak)GetChildAt(6);
        }
    }
}
