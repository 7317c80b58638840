/*
 * Binds a horizontal scroll bar from the InGame package, which CreateInstance builds through
 * UIPackage; ConstructFromXML maps its five children onto fields by index after the GScrollBar
 * base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_ScrollBarH : GScrollBar
    {
        public GImage m_n1;
        public GGraph m_bar;
        public UI_ScrollBar_arrow m_arrow1;
        public UI_ScrollBar_arrow m_arrow2;
        public UI_ScrollBar_grip m_grip;
        public const string URL = "ui://0xrxw6g7hdhl1m";

        public static UI_ScrollBarH CreateInstance()
        {
            return (UI_ScrollBarH)UIPackage.CreateObject("InGame", "ScrollBarH");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Both arrows have the UI_ScrollBar_arrow type, so only their positions, indices 2 and
            // 3, tell them apart.
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GGraph)GetChildAt(1);
            m_arrow1 = (UI_ScrollBar_arrow)GetChildAt(2);
            m_arrow2 = (UI_ScrollBar_arrow)GetChildAt(3);
            m_grip = (UI_ScrollBar_grip)GetChildAt(4);
        }
    }
}
