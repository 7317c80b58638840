/*
 * Binds a list-item button's three controllers, background image, title text and UI_FiveForceFlag
 * child by index, after the base button has finished its own setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_DamageInfoListItem : GButton
    {
        public Controller m_Mode;
        public Controller m_Five;
        public Controller m_button;
        public GImage m_n20;
        public GTextField m_title;
        public UI_FiveForceFlag m_n19;
        public const string URL = "ui://0xrxw6g7lfk7ad";

        public static UI_DamageInfoListItem CreateInstance()
        {
            return (UI_DamageInfoListItem)UIPackage.CreateObject("InGame","DamageInfoListItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            // Base construction must run first because it creates the children and controllers
            // that the index lookups below read.
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_Five = GetControllerAt(1);
            m_button = GetControllerAt(2);
            m_n20 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n19 = (UI_FiveForceFlag)GetChildAt(2);
        }
    }
}
