/*
 * Wraps the InGame BntPlaceMiWen button. Once the base has built them, it caches two controllers,
 * a title field and an icon loader.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntPlaceMiWen : GButton
    {
        public Controller m_button;
        public Controller m_PlaceKind;
        public GTextField m_title;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7x04x4o";

        public static UI_BntPlaceMiWen CreateInstance()
        {
            return (UI_BntPlaceMiWen)UIPackage.CreateObject("InGame", "BntPlaceMiWen");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_PlaceKind = GetControllerAt(1);
            // Title is child 0 and icon is child 1; the casts fail if the package order changes.
            m_title = (GTextField)GetChildAt(0);
            m_icon = (GLoader)GetChildAt(1);
        }
    }
}
