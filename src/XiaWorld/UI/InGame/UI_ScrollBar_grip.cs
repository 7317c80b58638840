/*
 * Typed binding for a scroll-bar grip button: CreateInstance builds it from the InGame package,
 * and ConstructFromXML stores its first controller and an image at child 0, whereas the arrow's
 * icon is a loader.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_ScrollBar_grip : GButton
    {
        public Controller m_button;
        public GImage m_icon;
        public const string URL = "ui://0xrxw6g7hdhl6";

        public static UI_ScrollBar_grip CreateInstance()
        {
            return (UI_ScrollBar_grip)UIPackage.CreateObject("InGame", "ScrollBar_grip");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_icon = (GImage)GetChildAt(0);
        }
    }
}
