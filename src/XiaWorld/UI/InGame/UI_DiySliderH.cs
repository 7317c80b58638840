/*
 * Wraps a horizontal FairyGUI slider that has one controller and twenty children: fifteen images,
 * four groups and a UI_Button_iconOnly grip. CreateInstance creates it from the InGame package.
 * ConstructFromXML runs the base slider setup, then stores each child by its index from 0 through
 * 19. Moving any child earlier in the list shifts every later index and breaks the casts that
 * follow it.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_DiySliderH : GSlider
    {
        public Controller m_Mode;
        public GImage m_n1;
        public GImage m_bar;
        public GImage m_bar_lock;
        public GImage m_n13;
        public GImage m_n9;
        public GImage m_n16;
        public GImage m_n17;
        public GGroup m_n19;
        public GImage m_n20;
        public GImage m_n21;
        public GImage m_n22;
        public GImage m_n24;
        public GGroup m_n23;
        public GImage m_n10;
        public GImage m_n14;
        public GImage m_n12;
        public GGroup m_n15;
        public GImage m_n27;
        public GGroup m_n28;
        public UI_Button_iconOnly m_grip;
        public const string URL = "ui://0xrxw6g7fak9vnl";

        public static UI_DiySliderH CreateInstance()
        {
            return (UI_DiySliderH)UIPackage.CreateObject("InGame","DiySliderH");
        }

        public override void ConstructFromXML(XML xml)
        {
            // GSlider's own setup finds its parts by item name, such as bar and grip, so m_bar and
            // m_grip are additional typed handles to those same objects.
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_bar_lock = (GImage)GetChildAt(2);
            m_n13 = (GImage)GetChildAt(3);
            m_n9 = (GImage)GetChildAt(4);
            m_n16 = (GImage)GetChildAt(5);
            m_n17 = (GImage)GetChildAt(6);
            m_n19 = (GGroup)GetChildAt(7);
            m_n20 = (GImage)GetChildAt(8);
            m_n21 = (GImage)GetChildAt(9);
            m_n22 = (GImage)GetChildAt(10);
            m_n24 = (GImage)GetChildAt(11);
            m_n23 = (GGroup)GetChildAt(12);
            m_n10 = (GImage)GetChildAt(13);
            m_n14 = (GImage)GetChildAt(14);
            m_n12 = (GImage)GetChildAt(15);
            m_n15 = (GGroup)GetChildAt(16);
            m_n27 = (GImage)GetChildAt(17);
            m_n28 = (GGroup)GetChildAt(18);
            m_grip = (UI_Button_iconOnly)GetChildAt(19);
        }
    }
}
