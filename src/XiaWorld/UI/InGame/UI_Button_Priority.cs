/*
 * Wraps the InGame Button_Priority button. After the base builds them, it caches the controller
 * and the single bound child, an icon loader at index 0.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_Priority : GButton
    {
        public Controller m_button;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7b6zr9m";

        public static UI_Button_Priority CreateInstance()
        {
            return (UI_Button_Priority)UIPackage.CreateObject("InGame", "Button_Priority");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
        }
    }
}
