/*
 * Exposes a text-only button from the InGame UI package. Its one controller, one image and title
 * text field are bound by index after the base class has built it from XML.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ItemTextOnly : GButton
    {
        public Controller m_button;
        public GImage m_n109;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7gebq2l";

        public UI_ItemTextOnly()
        {
        }

        public static UI_ItemTextOnly CreateInstance()
        {
            // If CreateObject returns null, the cast passes null on instead of throwing.
            return (UI_ItemTextOnly)UIPackage.CreateObject("InGame", "ItemTextOnly");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_button = GetControllerAt(0);
            m_n109 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
