/*
 * Exposes a dialog box component: an image, a rich text field, a group and one transition, all
 * bound by position once the base component is built.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_DialogboxWindow : GComponent
    {
        public GImage m_n2;
        public GRichTextField m_n1;
        public GGroup m_n3;
        public Transition m_Show;
        public const string URL = "ui://0xrxw6g7vbb9me";

        public static UI_DialogboxWindow CreateInstance()
        {
            return (UI_DialogboxWindow)UIPackage.CreateObject("InGame","DialogboxWindow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n2 = (GImage)GetChildAt(0);
            // This is a GRichTextField rather than a GTextField, so its text can carry markup.
            m_n1 = (GRichTextField)GetChildAt(1);
            m_n3 = (GGroup)GetChildAt(2);
            m_Show = GetTransitionAt(0);
        }
    }
}
