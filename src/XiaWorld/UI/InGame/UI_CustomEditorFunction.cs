/*
 * Wraps a FairyGUI button from the InGame package as a typed class. CreateInstance builds it by
 * package and item name, and ConstructFromXML stores its two controllers, four images, title text
 * and one transition as fields by position.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_CustomEditorFunction : GButton
    {
        public Controller m_button;
        public Controller m_select;
        public GImage m_n0;
        public GImage m_n1;
        public GImage m_n2;
        public GImage m_n4;
        public GTextField m_title;
        public Transition m_t1;
        public const string URL = "ui://0xrxw6g7q9xpn3";

        public static UI_CustomEditorFunction CreateInstance()
        {
            return (UI_CustomEditorFunction)UIPackage.CreateObject("InGame","CustomEditorFunction");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_select = GetControllerAt(1);
            m_n0 = (GImage)GetChildAt(0);
            m_n1 = (GImage)GetChildAt(1);
            m_n2 = (GImage)GetChildAt(2);
            // Field names do not follow child indices: m_n4 is read from index 3.
            m_n4 = (GImage)GetChildAt(3);
            m_title = (GTextField)GetChildAt(4);
            m_t1 = GetTransitionAt(0);
        }
    }
}
