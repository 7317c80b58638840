/*
 * Exposes a component from the InGame UI package with an image, two loaders and a graph named
 * camera, each bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_MiniMap : GComponent
    {
        public GImage m_n106;
        public GLoader m_n102;
        public GLoader m_up;
        public GGraph m_camera;
        public const string URL = "ui://0xrxw6g7nyy5k3";

        public UI_MiniMap()
        {
        }

        public static UI_MiniMap CreateInstance()
        {
            return (UI_MiniMap)UIPackage.CreateObject("InGame", "MiniMap");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_n106 = (GImage)GetChildAt(0);
            m_n102 = (GLoader)GetChildAt(1);
            m_up = (GLoader)GetChildAt(2);
            // The camera graph is the last child, index 3, after both loaders.
            m_camera = (GGraph)GetChildAt(3);
        }
    }
}
