/*
 * Binds a panel from the InGame package that holds three UI_ComboBox children, text inputs,
 * several lists and three UI_SkillGroupPic children. CreateInstance builds it through UIPackage,
 * and ConstructFromXML, after the base setup, reads twenty-four children, at indices 0 to 23, into
 * fields by position. The panel reads no controllers.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_StoriesPanel : GComponent
    {
        /// <summary>
        /// The fields are declared in child order, and each stays null until ConstructFromXML runs.
        /// </summary>
        public UI_ComboBox m_Grades;
        public UI_ComboBox m_Sex;
        public UI_ComboBox m_Race;
        public UI_CNameInput m_n117;
        public GTextField m_n118;
        public UI_StoryInput m_n121;
        public GTextField m_n122;
        public GImage m_n141;
        public GImage m_n145;
        public GList m_tags;
        public GImage m_n143;
        public GList m_BasePropertyList;
        public GList m_n140;
        public GTextField m_n146;
        public GImage m_n155;
        public UI_SkillGroupPic m_Gl2;
        public GImage m_n157;
        public GImage m_n151;
        public UI_SkillGroupPic m_Gl1;
        public GImage m_n153;
        public GImage m_n147;
        public UI_SkillGroupPic m_Gl0;
        public GImage m_n149;
        public GList m_skillList;
        public const string URL = "ui://0xrxw6g79g33ni";

        public static UI_StoriesPanel CreateInstance()
        {
            return (UI_StoriesPanel)UIPackage.CreateObject("InGame", "StoriesPanel");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Grades = (UI_ComboBox)GetChildAt(0);
            m_Sex = (UI_ComboBox)GetChildAt(1);
            m_Race = (UI_ComboBox)GetChildAt(2);
            m_n117 = (UI_CNameInput)GetChildAt(3);
            m_n118 = (GTextField)GetChildAt(4);
            m_n121 = (UI_StoryInput)GetChildAt(5);
            m_n122 = (GTextField)GetChildAt(6);
            m_n141 = (GImage)GetChildAt(7);
            m_n145 = (GImage)GetChildAt(8);
            m_tags = (GList)GetChildAt(9);
            m_n143 = (GImage)GetChildAt(10);
            m_BasePropertyList = (GList)GetChildAt(11);
            m_n140 = (GList)GetChildAt(12);
            m_n146 = (GTextField)GetChildAt(13);
            m_n155 = (GImage)GetChildAt(14);
            // The three UI_SkillGroupPic children run in reverse of their name numbers, with
            // images between them: m_Gl2 is at index 15, m_Gl1 at 18 and m_Gl0 at 21, so their
            // positions cannot be worked out from the numbers in their names.
            m_Gl2 = (UI_SkillGroupPic)GetChildAt(15);
            m_n157 = (GImage)GetChildAt(16);
            m_n151 = (GImage)GetChildAt(17);
            m_Gl1 = (UI_SkillGroupPic)GetChildAt(18);
            m_n153 = (GImage)GetChildAt(19);
            m_n147 = (GImage)GetChildAt(20);
            m_Gl0 = (UI_SkillGroupPic)GetChildAt(21);
            m_n149 = (GImage)GetChildAt(22);
            // Index 23 is the last child read; a layout with fewer than twenty-four children makes
            // GetChildAt fail here or earlier.
            m_skillList = (GList)GetChildAt(23);
        }
    }
}
