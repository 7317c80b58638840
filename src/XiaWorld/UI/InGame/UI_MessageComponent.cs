/*
 * Exposes a component from the InGame UI package that holds a generic child component, one message
 * item and a list, each bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MessageComponent : GComponent
    {
        public GComponent m_n2;
        public UI_MessageItem m_n1;
        public GList m_n3;
        public const string URL = "ui://0xrxw6g7qp12lz";

        public UI_MessageComponent()
        {
        }

        public static UI_MessageComponent CreateInstance()
        {
            return (UI_MessageComponent)UIPackage.CreateObject("InGame", "MessageComponent");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_n2 = (GComponent)GetChildAt(0);
            // Field names do not follow child order: m_n1 is child 1 but m_n2 is child 0.
            m_n1 = (UI_MessageItem)GetChildAt(1);
            m_n3 = (GList)GetChildAt(2);
        }
    }
}
