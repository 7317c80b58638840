/*
 * Wraps the InGame BntPlace button. After the base has built the tree, it caches two controllers,
 * an icon loader, a graph and two text fields.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntPlace : GButton
    {
        public Controller m_button;
        public Controller m_PlaceKind;
        public GLoader m_icon;
        public GGraph m_n11;
        public GTextField m_title;
        public GTextField m_school;
        public const string URL = "ui://0xrxw6g7nd594g";

        public static UI_BntPlace CreateInstance()
        {
            return (UI_BntPlace)UIPackage.CreateObject("InGame", "BntPlace");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_PlaceKind = GetControllerAt(1);
            // Here the icon loader is child 0, ahead of the title; the BntPlaceMiWen layout
            // reverses that order.
            m_icon = (GLoader)GetChildAt(0);
            m_n11 = (GGraph)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
            m_school = (GTextField)GetChildAt(3);
        }
    }
}
