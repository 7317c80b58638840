/*
 * Binds a component from the InGame package that holds two UI_SliderH children, at indices 2 and
 * 3, above two images: CreateInstance builds it through UIPackage, and ConstructFromXML assigns
 * the fields by index.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SliderHRange : GComponent
    {
        public GImage m_n1;
        public GImage m_bar;
        public UI_SliderH m_left;
        public UI_SliderH m_right;
        public const string URL = "ui://0xrxw6g7l0f4hy";

        public static UI_SliderHRange CreateInstance()
        {
            return (UI_SliderHRange)UIPackage.CreateObject("InGame", "SliderHRange");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n1 = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_left = (UI_SliderH)GetChildAt(2);
            m_right = (UI_SliderH)GetChildAt(3);
        }
    }
}
