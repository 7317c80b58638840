/*
 * Binds a label's image and title text by index once the base label is built; UI_Diy_item holds
 * this type as one of its children.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FightInfoLable : GLabel
    {
        public GImage m_n82;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7tvk1ar";

        public static UI_FightInfoLable CreateInstance()
        {
            return (UI_FightInfoLable)UIPackage.CreateObject("InGame","FightInfoLable");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n82 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
