/*
 * Wraps the BntExperience component of the InGame package as a GButton with typed fields.
 * CreateInstance asks UIPackage to build it. ConstructFromXML lets the base build the display
 * tree, then caches three controllers and eight children by index.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntExperience : GButton
    {
        public Controller m_Mode;
        public Controller m_button;
        public Controller m_Light;
        public GImage m_n49;
        public GImage m_n51;
        public GTextField m_title;
        public GImage m_n33;
        public GTextField m_n25;
        public GImage m_n47;
        public GImage m_n45;
        public UI_Button_iconOnly m_n48;
        public const string URL = "ui://0xrxw6g7y9j1i1";

        public static UI_BntExperience CreateInstance()
        {
            return (UI_BntExperience)UIPackage.CreateObject("InGame", "BntExperience");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_button = GetControllerAt(1);
            m_Light = GetControllerAt(2);
            m_n49 = (GImage)GetChildAt(0);
            m_n51 = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
            m_n33 = (GImage)GetChildAt(3);
            m_n25 = (GTextField)GetChildAt(4);
            m_n47 = (GImage)GetChildAt(5);
            m_n45 = (GImage)GetChildAt(6);
            // Child 7 is a nested UI_Button_iconOnly. If the package puts another type at that
            // position, this cast throws InvalidCastException.
            m_n48 = (UI_Button_iconOnly)GetChildAt(7);
        }
    }
}
