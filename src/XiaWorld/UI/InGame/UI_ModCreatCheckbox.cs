/*
 * Exposes a button from the InGame UI package with controllers named button and Loading, three
 * images including one named load, and one transition. Each is bound by index once the base class
 * has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ModCreatCheckbox : GButton
    {
        public Controller m_button;
        public Controller m_Loading;
        public GImage m_n1;
        public GImage m_n3;
        public GImage m_load;
        public Transition m_t0;
        public const string URL = "ui://0xrxw6g7vsypmy";

        public UI_ModCreatCheckbox()
        {
        }

        public static UI_ModCreatCheckbox CreateInstance()
        {
            return (UI_ModCreatCheckbox)UIPackage.CreateObject("InGame", "ModCreatCheckbox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_Loading = GetControllerAt(1);
            m_n1 = (GImage)GetChildAt(0);
            m_n3 = (GImage)GetChildAt(1);
            m_load = (GImage)GetChildAt(2);
            // Fetching the transition does not play it; nothing in this class starts it.
            m_t0 = GetTransitionAt(0);
        }
    }
}
