/*
 * Wraps a label-based window for editing mod information. It contains a frame, a preview loader,
 * six UI_ModInput fields, seven caption texts, two close buttons, two other buttons, two lists and
 * a group. CreateInstance creates it from the InGame package. ConstructFromXML runs the base label
 * setup, then binds one controller and twenty-seven children by position, from index 0 to 26.
 * Every binding depends on position, so inserting or moving a child shifts all later indices and
 * makes the following casts fail.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_EditModInfoWindow : GLabel
    {
        public Controller m_c1;
        public UI_WindowFrame m_frame;
        public GImage m_n146;
        public GGraph m_n168;
        public GLoader m_preview;
        /// <summary>
        /// The six input fields occupy consecutive indices 4 to 9, running from m_title to
        /// m_increasedDesc.
        /// </summary>
        public UI_ModInput m_title;
        public UI_ModInput m_author;
        public UI_ModInput m_version;
        public UI_ModInput m_gameVersion;
        public UI_ModInput m_desc;
        public UI_ModInput m_increasedDesc;
        public GTextField m_n124;
        public GTextField m_n156;
        public GTextField m_n157;
        public GTextField m_n158;
        public GTextField m_n159;
        public GTextField m_n160;
        public UI_WindowCloseButton m_n161;
        public UI_ModBtn m_n136;
        public UI_ModPreviewBtn m_n166;
        public GImage m_n180;
        public GList m_tags;
        public GGraph m_n176;
        public GImage m_n173;
        public GList m_n174;
        public GTextField m_n175;
        public UI_WindowCloseButton m_n179;
        public GGroup m_tagsgrd;
        public const string URL = "ui://0xrxw6g7j4somq";

        public static UI_EditModInfoWindow CreateInstance()
        {
            return (UI_EditModInfoWindow)UIPackage.CreateObject("InGame","EditModInfoWindow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_c1 = GetControllerAt(0);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n146 = (GImage)GetChildAt(1);
            m_n168 = (GGraph)GetChildAt(2);
            // m_preview is a GLoader, which displays whatever content URL is assigned to it.
            m_preview = (GLoader)GetChildAt(3);
            m_title = (UI_ModInput)GetChildAt(4);
            m_author = (UI_ModInput)GetChildAt(5);
            m_version = (UI_ModInput)GetChildAt(6);
            m_gameVersion = (UI_ModInput)GetChildAt(7);
            m_desc = (UI_ModInput)GetChildAt(8);
            m_increasedDesc = (UI_ModInput)GetChildAt(9);
            m_n124 = (GTextField)GetChildAt(10);
            m_n156 = (GTextField)GetChildAt(11);
            m_n157 = (GTextField)GetChildAt(12);
            m_n158 = (GTextField)GetChildAt(13);
            m_n159 = (GTextField)GetChildAt(14);
            m_n160 = (GTextField)GetChildAt(15);
            m_n161 = (UI_WindowCloseButton)GetChildAt(16);
            m_n136 = (UI_ModBtn)GetChildAt(17);
            m_n166 = (UI_ModPreviewBtn)GetChildAt(18);
            m_n180 = (GImage)GetChildAt(19);
            m_tags = (GList)GetChildAt(20);
            m_n176 = (GGraph)GetChildAt(21);
            m_n173 = (GImage)GetChildAt(22);
            m_n174 = (GList)GetChildAt(23);
            m_n175 = (GTextField)GetChildAt(24);
            m_n179 = (UI_WindowCloseButton)GetChildAt(25);
            // The group comes last at index 26, which places it after all of the objects that
            // precede it in the list.
            m_tagsgrd = (GGroup)GetChildAt(26);
        }
    }
}
