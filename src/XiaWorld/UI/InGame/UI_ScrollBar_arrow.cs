/*
 * Typed binding for a scroll-bar arrow button: CreateInstance builds it from the InGame package,
 * and ConstructFromXML, after the GButton base setup, stores its first controller and its loader
 * at child 0.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_ScrollBar_arrow : GButton
    {
        public Controller m_button;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7hdhl3";

        public static UI_ScrollBar_arrow CreateInstance()
        {
            return (UI_ScrollBar_arrow)UIPackage.CreateObject("InGame", "ScrollBar_arrow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
        }
    }
}
