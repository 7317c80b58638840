/*
 * Binding for a button from the InGame package: CreateInstance builds it through UIPackage, and
 * ConstructFromXML, after the GButton base setup, stores its first controller, an image at child 0
 * and a text field at child 1.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_StoriesPersonTxt : GButton
    {
        public Controller m_button;
        public GImage m_n22;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7ke7pnv";

        public static UI_StoriesPersonTxt CreateInstance()
        {
            return (UI_StoriesPersonTxt)UIPackage.CreateObject("InGame", "StoriesPersonTxt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n22 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
