/*
 * Binds the sesson component from the InGame package: CreateInstance builds it through UIPackage,
 * and ConstructFromXML maps one controller and seven children, at indices 0 to 6, onto fields by
 * position after the base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_sesson : GComponent
    {
        public Controller m_sesson;
        public GImage m_n24;
        public GLoader m_sesson_2;
        public GLoader m_sessonbg;
        public GTextField m_n25;
        public GImage m_n26;
        public GTextField m_n15;
        public GGroup m_n27;
        public const string URL = "ui://0xrxw6g7joca80";

        public static UI_sesson CreateInstance()
        {
            return (UI_sesson)UIPackage.CreateObject("InGame", "sesson");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_sesson = GetControllerAt(0);
            m_n24 = (GImage)GetChildAt(0);
            // Indices 1 and 2 are both loaders, so swapping them in the layout would make no cast
            // fail; instead, each field would be bound to the other child.
            m_sesson_2 = (GLoader)GetChildAt(1);
            m_sessonbg = (GLoader)GetChildAt(2);
            m_n25 = (GTextField)GetChildAt(3);
            m_n26 = (GImage)GetChildAt(4);
            m_n15 = (GTextField)GetChildAt(5);
            m_n27 = (GGroup)GetChildAt(6);
        }
    }
}
