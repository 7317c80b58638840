/*
 * Binds the InputItem component. After the base class builds it from XML, ConstructFromXML stores
 * child 0 as a text field and children 1 and 2 as two UI_SwitchBtn components, so each item
 * exposes one text and two switch buttons.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InputItem : FairyGUI.GComponent
    {
        public FairyGUI.GTextField m_n9;
        public UI_SwitchBtn m_n18;
        public UI_SwitchBtn m_n19;
        public const string URL = "ui://0xrxw6g7k8u8m4";

        public UI_InputItem()
        {
        }

        public static UI_InputItem CreateInstance()
        {
            return (UI_InputItem)global::FairyGUI.UIPackage.CreateObject("InGame", "InputItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n9 = (FairyGUI.GTextField)GetChildAt(0);
            m_n18 = (UI_SwitchBtn)GetChildAt(1);
            m_n19 = (UI_SwitchBtn)GetChildAt(2);
        }
    }
}
