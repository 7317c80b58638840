/*
 * Binds the InitKeys button, which UI_InputWindow holds as m_InitKeys. After the base button
 * builds its parts, ConstructFromXML takes two controllers, an image, a title text field and one
 * transition, each by its index within its own list.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InitKeys : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GImage m_n88;
        public FairyGUI.GTextField m_title;
        public FairyGUI.Transition m_Update;
        public const string URL = "ui://0xrxw6g7xko6m8";

        public UI_InitKeys()
        {
        }

        public static UI_InitKeys CreateInstance()
        {
            return (UI_InitKeys)global::FairyGUI.UIPackage.CreateObject("InGame", "InitKeys");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_button = GetControllerAt(0);
            m_Mode = GetControllerAt(1);
            m_n88 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
            // Transition index 0 is counted among transitions only, not among children.
            m_Update = GetTransitionAt(0);
        }
    }
}
