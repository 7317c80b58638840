/*
 * Exposes a button from the InGame UI package with one controller, one image and a title text
 * field, each bound by index after the base class builds it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MainMenuBnt : GButton
    {
        public Controller m_button;
        public GImage m_n179;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7yfwmbt";

        public UI_MainMenuBnt()
        {
        }

        public static UI_MainMenuBnt CreateInstance()
        {
            // Each call asks the package for a new object and casts it to this class.
            return (UI_MainMenuBnt)UIPackage.CreateObject("InGame", "MainMenuBnt");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n179 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
