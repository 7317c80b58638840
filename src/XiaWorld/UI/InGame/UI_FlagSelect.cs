/*
 * Wraps a combo box with a state controller, an icon loader and title text. GComboBox setup runs
 * first and finds its own title and icon by item name. The fields are then bound by index.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FlagSelect : GComboBox
    {
        public Controller m_button;
        public GLoader m_icon;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7iqu5ovob";

        public static UI_FlagSelect CreateInstance()
        {
            return (UI_FlagSelect)UIPackage.CreateObject("InGame","FlagSelect");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
