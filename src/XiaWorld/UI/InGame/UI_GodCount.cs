/*
 * Binds the GodCount label of the InGame package. CreateInstance creates it by name, and
 * ConstructFromXML stores child 0 as an image and child 1 as the m_title text field after the base
 * label builds them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GodCount : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n226;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7v12hi0";

        public UI_GodCount()
        {
        }

        public static UI_GodCount CreateInstance()
        {
            return (UI_GodCount)global::FairyGUI.UIPackage.CreateObject("InGame", "GodCount");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n226 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
        }
    }
}
