/*
 * Exposes a component from the InGame UI package with a single image child, bound at index 0 once
 * the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_map : GComponent
    {
        public GImage m_n46;
        public const string URL = "ui://0xrxw6g7nd594j";

        public UI_map()
        {
        }

        public static UI_map CreateInstance()
        {
            return (UI_map)UIPackage.CreateObject("InGame", "map");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            // This line fails if the built component has no child or if its first child is not an
            // image.
            m_n46 = (GImage)GetChildAt(0);
        }
    }
}
