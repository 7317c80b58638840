/*
 * Wraps the InGame BntNickItem button. After the base builds it from XML, it caches one
 * controller, four children and one transition for callers to use.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntNickItem : GButton
    {
        public Controller m_button;
        public GGraph m_n88;
        public GImage m_n84;
        public GTextField m_title;
        public GTextField m_ColdDown;
        public Transition m_Move;
        public const string URL = "ui://0xrxw6g77xrwah";

        public static UI_BntNickItem CreateInstance()
        {
            return (UI_BntNickItem)UIPackage.CreateObject("InGame", "BntNickItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n88 = (GGraph)GetChildAt(0);
            m_n84 = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
            m_ColdDown = (GTextField)GetChildAt(3);
            // Transitions have their own index list, so index 0 here is unrelated to child 0.
            m_Move = GetTransitionAt(0);
        }
    }
}
