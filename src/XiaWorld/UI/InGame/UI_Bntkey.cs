/*
 * Wraps the InGame Bntkey button and binds no controllers. After the base builds it, an image at
 * child 0 and a title field at child 1 are cached.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bntkey : GButton
    {
        public GImage m_n97;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7c0eghq";

        public static UI_Bntkey CreateInstance()
        {
            return (UI_Bntkey)UIPackage.CreateObject("InGame", "Bntkey");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n97 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
