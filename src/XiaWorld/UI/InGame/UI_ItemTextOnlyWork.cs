/*
 * Exposes a label, not a button, from the InGame UI package. It binds a controller named HighLight
 * plus a graph, a title and an image, each by index, once the base class has parsed the XML.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ItemTextOnlyWork : GLabel
    {
        public Controller m_HighLight;
        public GGraph m_n108;
        public GTextField m_title;
        public GImage m_n109;
        public const string URL = "ui://0xrxw6g7u2183u";

        public UI_ItemTextOnlyWork()
        {
        }

        public static UI_ItemTextOnlyWork CreateInstance()
        {
            return (UI_ItemTextOnlyWork)UIPackage.CreateObject("InGame", "ItemTextOnlyWork");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            // Controllers and children are numbered separately, so controller 0 and child 0 are
            // unrelated objects.
            m_HighLight = GetControllerAt(0);
            m_n108 = (GGraph)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n109 = (GImage)GetChildAt(2);
        }
    }
}
