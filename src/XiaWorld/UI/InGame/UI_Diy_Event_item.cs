/*
 * Binds an event row that pairs a UI_DiySliderH with a text field and a UI_NpcInfoLable, plus one
 * controller. The base component builds the children, and ConstructFromXML then reads them by
 * index 0 to 2.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_Diy_Event_item : GComponent
    {
        public Controller m_HideName;
        public UI_DiySliderH m_n113;
        public GTextField m_n121;
        public UI_NpcInfoLable m_n123;
        public const string URL = "ui://0xrxw6g7qx12vns";

        public static UI_Diy_Event_item CreateInstance()
        {
            return (UI_Diy_Event_item)UIPackage.CreateObject("InGame","Diy_Event_item");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_HideName = GetControllerAt(0);
            m_n113 = (UI_DiySliderH)GetChildAt(0);
            m_n121 = (GTextField)GetChildAt(1);
            m_n123 = (UI_NpcInfoLable)GetChildAt(2);
        }
    }
}
