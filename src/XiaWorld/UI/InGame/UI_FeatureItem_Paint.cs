/*
 * Has the same layout as UI_FeatureItem: a label with a mode controller, an image and title text
 * bound by index. It is created from the separate FeatureItem_Paint item.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FeatureItem_Paint : GLabel
    {
        public Controller m_Mode;
        public GImage m_n19;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7rz8yjt";

        public static UI_FeatureItem_Paint CreateInstance()
        {
            return (UI_FeatureItem_Paint)UIPackage.CreateObject("InGame","FeatureItem_Paint");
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
