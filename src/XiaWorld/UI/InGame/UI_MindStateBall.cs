/*
 * Exposes a progress bar from the InGame UI package with a background image, a bar image named
 * bar_v, a title text field and one transition, each bound by index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MindStateBall : GProgressBar
    {
        public GImage m_n99;
        public GImage m_bar_v;
        public GTextField m_title;
        public Transition m_t0;
        public const string URL = "ui://0xrxw6g7tvk1an";

        public UI_MindStateBall()
        {
        }

        public static UI_MindStateBall CreateInstance()
        {
            return (UI_MindStateBall)UIPackage.CreateObject("InGame", "MindStateBall");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_n99 = (GImage)GetChildAt(0);
            m_bar_v = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
            // Transitions have their own index sequence, so this is the first transition, not a
            // fourth child.
            m_t0 = GetTransitionAt(0);
        }
    }
}
