/*
 * Exposes a button with the same three parts as UI_FlagSelect: a controller, an icon loader and
 * title text. It is built from a separate package item and bound by index after base button setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FlagSelect_item : GButton
    {
        public Controller m_button;
        public GLoader m_icon;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7iqu5ovo9";

        public static UI_FlagSelect_item CreateInstance()
        {
            return (UI_FlagSelect_item)UIPackage.CreateObject("InGame","FlagSelect_item");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
