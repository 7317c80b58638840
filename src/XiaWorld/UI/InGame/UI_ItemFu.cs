/*
 * Binds the ItemFu button. CreateInstance creates it by name from the InGame package, and
 * ConstructFromXML, after the base button builds its parts, keeps controller 0 as m_button,
 * children 0 and 1 as images and child 2 as the m_title text field.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ItemFu : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n193;
        public FairyGUI.GImage m_n195;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7fevgbb";

        public UI_ItemFu()
        {
        }

        public static UI_ItemFu CreateInstance()
        {
            return (UI_ItemFu)global::FairyGUI.UIPackage.CreateObject("InGame", "ItemFu");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_button = GetControllerAt(0);
            m_n193 = (FairyGUI.GImage)GetChildAt(0);
            m_n195 = (FairyGUI.GImage)GetChildAt(1);
            m_title = (FairyGUI.GTextField)GetChildAt(2);
        }
    }
}
