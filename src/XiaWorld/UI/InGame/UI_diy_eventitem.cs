/*
 * Groups three UI_Diy_Event_item rows under a UI_GongNameLableBak title, with a hide controller
 * and two images. CreateInstance creates it from the InGame package. ConstructFromXML binds the
 * controller and the six children by index after base setup.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_diy_eventitem : GComponent
    {
        public Controller m_Hide;
        public GImage m_n186;
        public UI_Diy_Event_item m_n182;
        public UI_Diy_Event_item m_n183;
        public UI_Diy_Event_item m_n184;
        public UI_GongNameLableBak m_title;
        public GImage m_n187;
        public const string URL = "ui://0xrxw6g7qx12vnr";

        public static UI_diy_eventitem CreateInstance()
        {
            return (UI_diy_eventitem)UIPackage.CreateObject("InGame","diy_eventitem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Hide = GetControllerAt(0);
            m_n186 = (GImage)GetChildAt(0);
            m_n182 = (UI_Diy_Event_item)GetChildAt(1);
            m_n183 = (UI_Diy_Event_item)GetChildAt(2);
            m_n184 = (UI_Diy_Event_item)GetChildAt(3);
            // m_title is a custom component rather than a text field.
            m_title = (UI_GongNameLableBak)GetChildAt(4);
            m_n187 = (GImage)GetChildAt(5);
        }
    }
}
