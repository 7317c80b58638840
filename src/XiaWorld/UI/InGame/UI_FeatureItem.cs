/*
 * Exposes a label item with a mode controller, an image and title text, all bound by index once
 * the base label is built.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FeatureItem : GLabel
    {
        public Controller m_Mode;
        public GImage m_n19;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7lfk7a7";

        public static UI_FeatureItem CreateInstance()
        {
            return (UI_FeatureItem)UIPackage.CreateObject("InGame","FeatureItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n19 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
