/*
 * Exposes a button from the InGame UI package. Its single controller, two images and one group are
 * bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_JiagouNpc_Layer : GButton
    {
        public Controller m_button;
        public GImage m_n134;
        public GImage m_n133;
        public GGroup m_n135;
        public const string URL = "ui://0xrxw6g7tx2bkh";

        public UI_JiagouNpc_Layer()
        {
        }

        public static UI_JiagouNpc_Layer CreateInstance()
        {
            return (UI_JiagouNpc_Layer)UIPackage.CreateObject("InGame", "JiagouNpc_Layer");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n134 = (GImage)GetChildAt(0);
            m_n133 = (GImage)GetChildAt(1);
            // A group counts as a child in this index order, so it takes position 2 after the two
            // images.
            m_n135 = (GGroup)GetChildAt(2);
        }
    }
}
