/*
 * Binds a FairyGUI component from the InGame package to typed fields: CreateInstance asks
 * UIPackage to build it, and ConstructFromXML, which runs during that build, fills the fields by
 * position. It reads two controllers and twenty children, at indices 0 to 19, so the order of
 * children in the package layout must match these casts.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SchoolJiegouUnit : GComponent
    {
        /// <summary>
        /// Each of these fields stays null until ConstructFromXML assigns it, so on an instance not
        /// built from the package every one of them reads as null.
        /// </summary>
        public Controller m_Mode;
        public Controller m_Active;
        public GImage m_n126;
        public GImage m_n127;
        public GImage m_n128;
        public GImage m_n136;
        public GImage m_n152;
        public UI_SchoolJiagouNpc m_n132;
        public GGraph m_n185;
        public GImage m_n134;
        public GImage m_n169;
        public GImage m_n145;
        public UI_bnt_kicknpc m_n159;
        public GImage m_n165;
        public UI_Button_iconOnly m_n144;
        public UI_ItemTextOnly_help m_n168;
        public UI_ItemTextOnly_help m_n170;
        public UI_GongNameLableBak m_n177;
        public GGroup m_n154;
        public UI_EnterBnt m_n155;
        public UI_Button_iconOnly m_n179;
        public UI_Button_iconOnly m_n180;
        public const string URL = "ui://0xrxw6g7golkke";

        public static UI_SchoolJiegouUnit CreateInstance()
        {
            // The cast assumes the package creates this class for the SchoolJiegouUnit item; if it
            // creates another type, the cast throws InvalidCastException.
            return (UI_SchoolJiegouUnit)UIPackage.CreateObject("InGame", "SchoolJiegouUnit");
        }

        public override void ConstructFromXML(XML xml)
        {
            // The base call first builds the children and controllers from the package data; the
            // index lookups below would fail without it.
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_Active = GetControllerAt(1);
            // Child indices follow display order: for example, index 5 must be a
            // UI_SchoolJiagouNpc, and moving it in the layout makes that cast throw.
            m_n126 = (GImage)GetChildAt(0);
            m_n127 = (GImage)GetChildAt(1);
            m_n128 = (GImage)GetChildAt(2);
            m_n136 = (GImage)GetChildAt(3);
            m_n152 = (GImage)GetChildAt(4);
            m_n132 = (UI_SchoolJiagouNpc)GetChildAt(5);
            m_n185 = (GGraph)GetChildAt(6);
            m_n134 = (GImage)GetChildAt(7);
            m_n169 = (GImage)GetChildAt(8);
            m_n145 = (GImage)GetChildAt(9);
            m_n159 = (UI_bnt_kicknpc)GetChildAt(10);
            m_n165 = (GImage)GetChildAt(11);
            m_n144 = (UI_Button_iconOnly)GetChildAt(12);
            m_n168 = (UI_ItemTextOnly_help)GetChildAt(13);
            m_n170 = (UI_ItemTextOnly_help)GetChildAt(14);
            m_n177 = (UI_GongNameLableBak)GetChildAt(15);
            m_n154 = (GGroup)GetChildAt(16);
            m_n155 = (UI_EnterBnt)GetChildAt(17);
            m_n179 = (UI_Button_iconOnly)GetChildAt(18);
            m_n180 = (UI_Button_iconOnly)GetChildAt(19);
        }
    }
}
