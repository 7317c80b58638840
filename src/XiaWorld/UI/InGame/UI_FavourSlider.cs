/*
 * Wraps a FairyGUI slider with two controllers and eleven children: seven images, two groups, a
 * value text and a nested UI_FavourSlider2. CreateInstance creates it from the InGame package.
 * ConstructFromXML binds the controllers and then the children at positions 0 to 10, after the
 * base slider setup has run.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FavourSlider : GSlider
    {
        public Controller m_Small;
        public Controller m_Dir;
        public GImage m_n1;
        public GImage m_bar;
        public GImage m_grip;
        public GImage m_n10;
        public UI_FavourSlider2 m_Flag;
        public GImage m_n16;
        public GGroup m_n18;
        public GImage m_n24;
        public GGroup m_n25;
        public GTextField m_value;
        public GImage m_n27;
        public const string URL = "ui://0xrxw6g7jq2v2e";

        public static UI_FavourSlider CreateInstance()
        {
            return (UI_FavourSlider)UIPackage.CreateObject("InGame","FavourSlider");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Small = GetControllerAt(0);
            m_Dir = GetControllerAt(1);
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            // The grip here is a plain GImage, and GSlider uses the child named grip as the drag
            // handle.
            m_grip = (GImage)GetChildAt(2);
            m_n10 = (GImage)GetChildAt(3);
            m_Flag = (UI_FavourSlider2)GetChildAt(4);
            m_n16 = (GImage)GetChildAt(5);
            m_n18 = (GGroup)GetChildAt(6);
            m_n24 = (GImage)GetChildAt(7);
            m_n25 = (GGroup)GetChildAt(8);
            m_value = (GTextField)GetChildAt(9);
            m_n27 = (GImage)GetChildAt(10);
        }
    }
}
