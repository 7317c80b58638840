/*
 * Exposes a panel with an image, a GGraph and six UI_TxtFive items. CreateInstance creates it from
 * the InGame package. ConstructFromXML binds the eight children by index 0 to 7 after base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FiveBaseShow : GComponent
    {
        public GImage m_n89;
        public GGraph m_FiveBase;
        public UI_TxtFive m_n91;
        public UI_TxtFive m_n92;
        public UI_TxtFive m_n93;
        public UI_TxtFive m_n94;
        public UI_TxtFive m_n95;
        public UI_TxtFive m_n96;
        public const string URL = "ui://0xrxw6g7qfkrgb";

        public static UI_FiveBaseShow CreateInstance()
        {
            return (UI_FiveBaseShow)UIPackage.CreateObject("InGame","FiveBaseShow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n89 = (GImage)GetChildAt(0);
            // m_FiveBase is a GGraph, a shape object that can also host other display content at
            // runtime.
            m_FiveBase = (GGraph)GetChildAt(1);
            m_n91 = (UI_TxtFive)GetChildAt(2);
            m_n92 = (UI_TxtFive)GetChildAt(3);
            m_n93 = (UI_TxtFive)GetChildAt(4);
            m_n94 = (UI_TxtFive)GetChildAt(5);
            m_n95 = (UI_TxtFive)GetChildAt(6);
            m_n96 = (UI_TxtFive)GetChildAt(7);
        }
    }
}
