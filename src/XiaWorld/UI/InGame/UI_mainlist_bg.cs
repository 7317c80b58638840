/*
 * Exposes a component from the InGame UI package whose only bound child is one image at index 0,
 * set after the base class has built it from XML.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_mainlist_bg : GComponent
    {
        public GImage m_n7;
        public const string URL = "ui://0xrxw6g7qah595";

        public UI_mainlist_bg()
        {
        }

        public static UI_mainlist_bg CreateInstance()
        {
            return (UI_mainlist_bg)UIPackage.CreateObject("InGame", "mainlist_bg");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // This call must come first, because child 0 does not exist before it.
            base.ConstructFromXML(xml);
            
            m_n7 = (GImage)GetChildAt(0);
        }
    }
}
