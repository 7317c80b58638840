/*
 * Exposes a panel with five UI_FiveForceFlag children, a center GGraph, five UI_ElementProgressBar
 * bars and a text field. CreateInstance creates it from the InGame package. ConstructFromXML runs
 * base setup and then binds the thirteen children by index 0 to 12.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_fengshuiView : GComponent
    {
        public GImage m_n89;
        public UI_FiveForceFlag m_n90;
        public UI_FiveForceFlag m_n91;
        public UI_FiveForceFlag m_n92;
        public UI_FiveForceFlag m_n93;
        public UI_FiveForceFlag m_n94;
        public GGraph m_center;
        public UI_ElementProgressBar m_E2;
        public UI_ElementProgressBar m_E0;
        public UI_ElementProgressBar m_E4;
        public UI_ElementProgressBar m_E3;
        public UI_ElementProgressBar m_E1;
        public GTextField m_n101;
        public const string URL = "ui://0xrxw6g79fbecf";

        public static UI_fengshuiView CreateInstance()
        {
            return (UI_fengshuiView)UIPackage.CreateObject("InGame","fengshuiView");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n89 = (GImage)GetChildAt(0);
            m_n90 = (UI_FiveForceFlag)GetChildAt(1);
            m_n91 = (UI_FiveForceFlag)GetChildAt(2);
            m_n92 = (UI_FiveForceFlag)GetChildAt(3);
            m_n93 = (UI_FiveForceFlag)GetChildAt(4);
            m_n94 = (UI_FiveForceFlag)GetChildAt(5);
            m_center = (GGraph)GetChildAt(6);
            // The bars are not stored in name order. Index 7 holds m_E2, and indices 8 to 11 hold
            // m_E0, m_E4, m_E3 and m_E1, so code that walks the children by index does not meet
            // them as E0 to E4.
            m_E2 = (UI_ElementProgressBar)GetChildAt(7);
            m_E0 = (UI_ElementProgressBar)GetChildAt(8);
            m_E4 = (UI_ElementProgressBar)GetChildAt(9);
            m_E3 = (UI_ElementProgressBar)GetChildAt(10);
            m_E1 = (UI_ElementProgressBar)GetChildAt(11);
            m_n101 = (GTextField)GetChildAt(12);
        }
    }
}
