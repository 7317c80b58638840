/*
 * Binds the Item_Storage label. After the base label builds it from XML, ConstructFromXML stores
 * two images, a list and, at child 3, a UI_Checkbox as m_title, so this label's title is a
 * checkbox component rather than a text field.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_Item_Storage : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n25;
        public FairyGUI.GImage m_n24;
        public FairyGUI.GList m_n17;
        public UI_Checkbox m_title;
        public const string URL = "ui://0xrxw6g7s29t2y";

        public UI_Item_Storage()
        {
        }

        public static UI_Item_Storage CreateInstance()
        {
            return (UI_Item_Storage)global::FairyGUI.UIPackage.CreateObject("InGame", "Item_Storage");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n25 = (FairyGUI.GImage)GetChildAt(0);
            m_n24 = (FairyGUI.GImage)GetChildAt(1);
            m_n17 = (FairyGUI.GList)GetChildAt(2);
            m_title = (UI_Checkbox)GetChildAt(3);
        }
    }
}
