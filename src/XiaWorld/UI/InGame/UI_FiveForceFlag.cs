/*
 * Gives typed access to a flag component's single controller and its one GLoader, which shows
 * whatever icon URL is assigned to it. Both are bound at index 0 after base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_FiveForceFlag : GComponent
    {
        public Controller m_Fouls;
        public GLoader m_n19;
        public const string URL = "ui://0xrxw6g79dyc3i";

        public static UI_FiveForceFlag CreateInstance()
        {
            return (UI_FiveForceFlag)UIPackage.CreateObject("InGame","FiveForceFlag");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Fouls = GetControllerAt(0);
            m_n19 = (GLoader)GetChildAt(0);
        }
    }
}
