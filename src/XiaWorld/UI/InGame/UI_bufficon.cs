/*
 * Wraps the InGame bufficon component as a GButton and binds no controllers. After the base builds
 * them, it caches two images and two text fields.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bufficon : GButton
    {
        public GImage m_n60;
        public GTextField m_title;
        public GImage m_n59;
        public GTextField m_n62;
        public const string URL = "ui://0xrxw6g7ihfi3r";

        public static UI_bufficon CreateInstance()
        {
            return (UI_bufficon)UIPackage.CreateObject("InGame", "bufficon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n60 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n59 = (GImage)GetChildAt(2);
            // m_n62 is a second text field, at child 3, after the two images.
            m_n62 = (GTextField)GetChildAt(3);
        }
    }
}
