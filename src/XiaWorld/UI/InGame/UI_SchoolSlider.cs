/*
 * Gives a FairyGUI slider from the InGame package typed access to its parts: CreateInstance builds
 * it through UIPackage, and ConstructFromXML maps two controllers and fourteen children, at
 * indices 0 to 13, onto fields by position. The slider's value handling itself comes from the
 * GSlider base.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SchoolSlider : GSlider
    {
        public Controller m_Small;
        public Controller m_Dir;
        public GImage m_n1;
        public GImage m_bar;
        public GImage m_grip;
        public GGraph m_n10;
        public GTextField m_value;
        public GImage m_n16;
        public GImage m_n17;
        public GGroup m_n18;
        public GImage m_n24;
        public GImage m_n22;
        public GGroup m_n25;
        public GGroup m_n26;
        public GImage m_n28;
        public GTextField m_schoolname;
        public const string URL = "ui://0xrxw6g7q2bi4q";

        public static UI_SchoolSlider CreateInstance()
        {
            return (UI_SchoolSlider)UIPackage.CreateObject("InGame", "SchoolSlider");
        }

        public override void ConstructFromXML(XML xml)
        {
            // Runs the base slider setup first, so that the children exist before they are looked
            // up by index.
            base.ConstructFromXML(xml);

            m_Small = GetControllerAt(0);
            m_Dir = GetControllerAt(1);
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_grip = (GImage)GetChildAt(2);
            m_n10 = (GGraph)GetChildAt(3);
            // Index 4 must be a text field; reordering any child in the layout breaks these casts.
            m_value = (GTextField)GetChildAt(4);
            m_n16 = (GImage)GetChildAt(5);
            m_n17 = (GImage)GetChildAt(6);
            m_n18 = (GGroup)GetChildAt(7);
            m_n24 = (GImage)GetChildAt(8);
            m_n22 = (GImage)GetChildAt(9);
            m_n25 = (GGroup)GetChildAt(10);
            m_n26 = (GGroup)GetChildAt(11);
            m_n28 = (GImage)GetChildAt(12);
            m_schoolname = (GTextField)GetChildAt(13);
        }
    }
}
