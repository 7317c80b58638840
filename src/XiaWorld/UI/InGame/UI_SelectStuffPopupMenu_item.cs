/*
 * Binding for a menu-item button from the InGame package: ConstructFromXML runs after the GButton
 * base has built the item and reads two controllers and three children by index.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SelectStuffPopupMenu_item : GButton
    {
        public Controller m_button;
        public Controller m_checked;
        public GImage m_n7;
        public GLoader m_icon;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7q3f722";

        public static UI_SelectStuffPopupMenu_item CreateInstance()
        {
            return (UI_SelectStuffPopupMenu_item)UIPackage.CreateObject("InGame", "SelectStuffPopupMenu_item");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            // Controller index 1 comes after the button controller at index 0, so the two must
            // keep that order in the component.
            m_checked = GetControllerAt(1);
            m_n7 = (GImage)GetChildAt(0);
            m_icon = (GLoader)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
        }
    }
}
