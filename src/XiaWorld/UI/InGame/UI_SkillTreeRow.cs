/*
 * Binding for a label from the InGame package: CreateInstance builds it through UIPackage, and
 * ConstructFromXML, after the GLabel base setup, maps one controller and three children (an image,
 * a list and a UI_GongNameLableBak) onto fields by index.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SkillTreeRow : GLabel
    {
        public Controller m_Mode;
        public GImage m_n148;
        public GList m_n144;
        public UI_GongNameLableBak m_title;
        public const string URL = "ui://0xrxw6g7cfyni3";

        public static UI_SkillTreeRow CreateInstance()
        {
            return (UI_SkillTreeRow)UIPackage.CreateObject("InGame", "SkillTreeRow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n148 = (GImage)GetChildAt(0);
            m_n144 = (GList)GetChildAt(1);
            m_title = (UI_GongNameLableBak)GetChildAt(2);
        }
    }
}
