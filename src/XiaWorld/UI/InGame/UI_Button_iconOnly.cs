/*
 * Wraps the InGame Button_iconOnly button, the nested type that UI_BntExperience casts its child 7
 * to. It caches a controller and an icon loader.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_iconOnly : GButton
    {
        public Controller m_button;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7q3f724";

        public static UI_Button_iconOnly CreateInstance()
        {
            return (UI_Button_iconOnly)UIPackage.CreateObject("InGame", "Button_iconOnly");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
        }
    }
}
