/*
 * Binding for a component from the InGame package with one controller and two images:
 * CreateInstance builds it through UIPackage, and ConstructFromXML assigns the fields by index
 * once the base has built the children.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SkillGroupPic : GComponent
    {
        public Controller m_Level;
        public GImage m_n123;
        public GImage m_n122;
        public const string URL = "ui://0xrxw6g7rvujjg";

        public static UI_SkillGroupPic CreateInstance()
        {
            return (UI_SkillGroupPic)UIPackage.CreateObject("InGame", "SkillGroupPic");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Level = GetControllerAt(0);
            m_n123 = (GImage)GetChildAt(0);
            m_n122 = (GImage)GetChildAt(1);
        }
    }
}
