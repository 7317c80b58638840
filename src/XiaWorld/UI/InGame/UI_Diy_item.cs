/*
 * Exposes a row that holds a UI_DiySliderH, a text field, a UI_FightInfoLable and an image, along
 * with two controllers. All of them are bound by index after the base component is built.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_Diy_item : GComponent
    {
        public Controller m_HideName;
        public Controller m_Hide;
        public UI_DiySliderH m_n113;
        public GTextField m_n121;
        public UI_FightInfoLable m_n122;
        public GImage m_n123;
        public const string URL = "ui://0xrxw6g7fak9vnp";

        public static UI_Diy_item CreateInstance()
        {
            return (UI_Diy_item)UIPackage.CreateObject("InGame","Diy_item");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_HideName = GetControllerAt(0);
            // Controllers and children are indexed separately, so GetControllerAt(1) and
            // GetChildAt(1) refer to different objects.
            m_Hide = GetControllerAt(1);
            m_n113 = (UI_DiySliderH)GetChildAt(0);
            m_n121 = (GTextField)GetChildAt(1);
            m_n122 = (UI_FightInfoLable)GetChildAt(2);
            m_n123 = (GImage)GetChildAt(3);
        }
    }
}
