/*
 * Exposes a component from the InGame UI package with a controller named Mode and one graph child,
 * both bound by index after the base class builds it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_mini_npc : GComponent
    {
        public Controller m_Mode;
        public GGraph m_n111;
        public const string URL = "ui://0xrxw6g7nyy5k4";

        public UI_mini_npc()
        {
        }

        public static UI_mini_npc CreateInstance()
        {
            return (UI_mini_npc)UIPackage.CreateObject("InGame", "mini_npc");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_Mode = GetControllerAt(0);
            // The graph is the only bound child.
            m_n111 = (GGraph)GetChildAt(0);
        }
    }
}
