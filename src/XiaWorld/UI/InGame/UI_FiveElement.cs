/*
 * Binds a panel made of one image at index 0 followed by five UI_FiveForceFlag children at indices
 * 1 to 5, all read by position once the base component is built.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FiveElement : GComponent
    {
        public GImage m_n62;
        public UI_FiveForceFlag m_n64;
        public UI_FiveForceFlag m_n65;
        public UI_FiveForceFlag m_n66;
        public UI_FiveForceFlag m_n67;
        public UI_FiveForceFlag m_n68;
        public const string URL = "ui://0xrxw6g7fevgb8";

        public static UI_FiveElement CreateInstance()
        {
            return (UI_FiveElement)UIPackage.CreateObject("InGame","FiveElement");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n62 = (GImage)GetChildAt(0);
            m_n64 = (UI_FiveForceFlag)GetChildAt(1);
            m_n65 = (UI_FiveForceFlag)GetChildAt(2);
            m_n66 = (UI_FiveForceFlag)GetChildAt(3);
            m_n67 = (UI_FiveForceFlag)GetChildAt(4);
            m_n68 = (UI_FiveForceFlag)GetChildAt(5);
        }
    }
}
