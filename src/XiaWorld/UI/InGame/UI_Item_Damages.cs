/*
 * Binds the Item_Damages button. CreateInstance creates it by name from the InGame package, and
 * ConstructFromXML, once the base button has built its parts, keeps two controllers and five
 * children by index, among them a list and two text fields.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_Item_Damages : FairyGUI.GButton
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n108;
        public FairyGUI.GImage m_n113;
        public FairyGUI.GTextField m_n109;
        public FairyGUI.GList m_n111;
        public FairyGUI.GTextField m_partP;
        public const string URL = "ui://0xrxw6g7pkzn2j";

        public UI_Item_Damages()
        {
        }

        public static UI_Item_Damages CreateInstance()
        {
            return (UI_Item_Damages)global::FairyGUI.UIPackage.CreateObject("InGame", "Item_Damages");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            // Here m_Mode is controller 0 and m_button is controller 1, the reverse of
            // UI_InitKeys, so the indices cannot be copied between these classes.
            m_Mode = GetControllerAt(0);
            m_button = GetControllerAt(1);
            m_n108 = (FairyGUI.GImage)GetChildAt(0);
            m_n113 = (FairyGUI.GImage)GetChildAt(1);
            m_n109 = (FairyGUI.GTextField)GetChildAt(2);
            m_n111 = (FairyGUI.GList)GetChildAt(3);
            m_partP = (FairyGUI.GTextField)GetChildAt(4);
        }
    }
}
