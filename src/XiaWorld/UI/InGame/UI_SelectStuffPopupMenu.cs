/*
 * Typed binding for a popup menu from the InGame package: CreateInstance builds it through
 * UIPackage, and ConstructFromXML maps a window frame, an image and a list, children 0 to 2, onto
 * fields after the base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_SelectStuffPopupMenu : GComponent
    {
        public UI_WindowFrame m_frame;
        public GImage m_n4;
        public GList m_list;
        public const string URL = "ui://0xrxw6g7q3f723";

        public static UI_SelectStuffPopupMenu CreateInstance()
        {
            return (UI_SelectStuffPopupMenu)UIPackage.CreateObject("InGame", "SelectStuffPopupMenu");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n4 = (GImage)GetChildAt(1);
            m_list = (GList)GetChildAt(2);
        }
    }
}
