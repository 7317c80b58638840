/*
 * Binds the HelpItemBnt button, which UI_HelpMenuItem holds as its m_n19 child. CreateInstance
 * creates it by name, and ConstructFromXML stores controller 0 as m_button, plus an image and a
 * title text field at child indices 0 and 1.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_HelpItemBnt : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n19;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g79fbec9";

        public UI_HelpItemBnt()
        {
        }

        public static UI_HelpItemBnt CreateInstance()
        {
            return (UI_HelpItemBnt)global::FairyGUI.UIPackage.CreateObject("InGame", "HelpItemBnt");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_button = GetControllerAt(0);
            m_n19 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
        }
    }
}
