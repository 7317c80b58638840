/*
 * Wraps the InGame Button_GamePlay button. After the base constructs them from the package XML, it
 * caches the controller, one image and an icon loader.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_GamePlay : GButton
    {
        public Controller m_button;
        public GImage m_n7;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7fqbc3z";

        public static UI_Button_GamePlay CreateInstance()
        {
            return (UI_Button_GamePlay)UIPackage.CreateObject("InGame", "Button_GamePlay");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n7 = (GImage)GetChildAt(0);
            // The icon loader must be child 1, or this cast throws.
            m_icon = (GLoader)GetChildAt(1);
        }
    }
}
