/*
 * Exposes a button from the InGame UI package with one controller and two text fields, title and
 * down, each bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_modcreat : GButton
    {
        public Controller m_button;
        public GTextField m_title;
        public GTextField m_down;
        public const string URL = "ui://0xrxw6g7pm3novoc";

        public UI_modcreat()
        {
        }

        public static UI_modcreat CreateInstance()
        {
            return (UI_modcreat)UIPackage.CreateObject("InGame", "modcreat");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_title = (GTextField)GetChildAt(0);
            // Both children are plain text fields, and down is child 1, after the title.
            m_down = (GTextField)GetChildAt(1);
        }
    }
}
