/*
 * Wraps the InGame BntGongTitle button. Once the base class has built them from XML, it caches the
 * single controller and the only bound child, a GGraph.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntGongTitle : GButton
    {
        public Controller m_button;
        public GGraph m_n0;
        public const string URL = "ui://0xrxw6g7fevgb6";

        public static UI_BntGongTitle CreateInstance()
        {
            return (UI_BntGongTitle)UIPackage.CreateObject("InGame", "BntGongTitle");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n0 = (GGraph)GetChildAt(0);
        }
    }
}
