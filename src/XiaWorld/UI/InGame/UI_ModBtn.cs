/*
 * Exposes a button from the InGame UI package with controllers named button and select, four
 * images, a title text field and one transition. All are bound by index after the base class
 * builds them.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ModBtn : GButton
    {
        public Controller m_button;
        public Controller m_select;
        public GImage m_n0;
        public GImage m_n1;
        public GImage m_n2;
        public GImage m_n4;
        public GTextField m_title;
        public Transition m_t1;
        public const string URL = "ui://0xrxw6g7a1h9mm";

        public UI_ModBtn()
        {
        }

        public static UI_ModBtn CreateInstance()
        {
            return (UI_ModBtn)UIPackage.CreateObject("InGame", "ModBtn");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_select = GetControllerAt(1);
            m_n0 = (GImage)GetChildAt(0);
            m_n1 = (GImage)GetChildAt(1);
            m_n2 = (GImage)GetChildAt(2);
            // Child index 3 is bound to m_n4. The field numbers do not track child positions, so
            // edit these lines by index, not by name.
            m_n4 = (GImage)GetChildAt(3);
            m_title = (GTextField)GetChildAt(4);
            m_t1 = GetTransitionAt(0);
        }
    }
}
