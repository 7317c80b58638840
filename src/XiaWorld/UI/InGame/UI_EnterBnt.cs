/*
 * Gives typed access to a button's state controller, its image and its title text, all bound by
 * index once the base button is built.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_EnterBnt : GButton
    {
        public Controller m_button;
        public GImage m_n1;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7rvujjd";

        public static UI_EnterBnt CreateInstance()
        {
            return (UI_EnterBnt)UIPackage.CreateObject("InGame","EnterBnt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
