/*
 * Exposes a button from the InGame UI package as typed fields: one controller and five children,
 * which are bound by position after the base class has built the component from XML.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ItemTextMemery : GButton
    {
        public Controller m_button;
        public GImage m_n113;
        public GImage m_n109;
        public GRichTextField m_title;
        public GTextField m_n110;
        public GImage m_n116;
        public const string URL = "ui://0xrxw6g7ls7pid";

        public UI_ItemTextMemery()
        {
        }

        public static UI_ItemTextMemery CreateInstance()
        {
            return (UI_ItemTextMemery)UIPackage.CreateObject("InGame", "ItemTextMemery");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n113 = (GImage)GetChildAt(0);
            m_n109 = (GImage)GetChildAt(1);
            // The title is cast to a rich text field, unlike the plain text field beside it. If
            // the layout puts another type at this index, the cast throws InvalidCastException.
            m_title = (GRichTextField)GetChildAt(2);
            m_n110 = (GTextField)GetChildAt(3);
            m_n116 = (GImage)GetChildAt(4);
        }
    }
}
