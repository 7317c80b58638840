/*
 * Binds a vertical scroll bar from the InGame package, which CreateInstance builds through
 * UIPackage; ConstructFromXML maps its five children onto fields by index after the GScrollBar
 * base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_ScrollBarV : GScrollBar
    {
        public GImage m_n1;
        public GGraph m_bar;
        public UI_ScrollBar_arrow m_arrow1;
        public UI_ScrollBar_arrow m_arrow2;
        public UI_ScrollBar_grip m_grip;
        public const string URL = "ui://0xrxw6g7hdhl1n";

        public static UI_ScrollBarV CreateInstance()
        {
            return (UI_ScrollBarV)UIPackage.CreateObject("InGame", "ScrollBarV");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The child order is the same as in the horizontal bar: an image, the bar graph, two
            // arrows, and then the grip at index 4.
            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GGraph)GetChildAt(1);
            m_arrow1 = (UI_ScrollBar_arrow)GetChildAt(2);
            m_arrow2 = (UI_ScrollBar_arrow)GetChildAt(3);
            m_grip = (UI_ScrollBar_grip)GetChildAt(4);
        }
    }
}
