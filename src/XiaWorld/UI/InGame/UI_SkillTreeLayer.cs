/*
 * Binding for a button from the InGame package with a single controller and a single image child:
 * CreateInstance builds it through UIPackage, and ConstructFromXML stores both after the GButton
 * base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SkillTreeLayer : GButton
    {
        public Controller m_button;
        public GImage m_n5;
        public const string URL = "ui://0xrxw6g7q2scvnt";

        public static UI_SkillTreeLayer CreateInstance()
        {
            return (UI_SkillTreeLayer)UIPackage.CreateObject("InGame", "SkillTreeLayer");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n5 = (GImage)GetChildAt(0);
        }
    }
}
