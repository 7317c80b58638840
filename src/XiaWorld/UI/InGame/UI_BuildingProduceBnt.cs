/*
 * Wraps the InGame BuildingProduceBnt button. Once the base builds them, it caches the controller,
 * an image and an icon loader.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BuildingProduceBnt : GButton
    {
        public Controller m_button;
        public GImage m_n9;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7kj44ha";

        public static UI_BuildingProduceBnt CreateInstance()
        {
            return (UI_BuildingProduceBnt)UIPackage.CreateObject("InGame", "BuildingProduceBnt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n9 = (GImage)GetChildAt(0);
            // The icon loader is child 1, after the image, so this cast fails if the order
            // changes.
            m_icon = (GLoader)GetChildAt(1);
        }
    }
}
