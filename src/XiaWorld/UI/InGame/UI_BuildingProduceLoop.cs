/*
 * Wraps the InGame BuildingProduceLoop button, which repeats the BuildingProduceBnt layout and
 * adds a count text field. These are cached after the base builds the tree.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BuildingProduceLoop : GButton
    {
        public Controller m_button;
        public GImage m_n9;
        public GLoader m_icon;
        public GTextField m_counttxt;
        public const string URL = "ui://0xrxw6g77xkaav";

        public static UI_BuildingProduceLoop CreateInstance()
        {
            return (UI_BuildingProduceLoop)UIPackage.CreateObject("InGame", "BuildingProduceLoop");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n9 = (GImage)GetChildAt(0);
            m_icon = (GLoader)GetChildAt(1);
            // The count text is the last bound child, at index 2.
            m_counttxt = (GTextField)GetChildAt(2);
        }
    }
}
