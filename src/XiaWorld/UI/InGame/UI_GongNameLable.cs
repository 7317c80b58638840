/*
 * Typed wrapper for the GongNameLable label. CreateInstance builds it from the InGame package by
 * name, and ConstructFromXML maps child 0 to an image field and child 1 to m_title once the base
 * class has created them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GongNameLable : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n179;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g77xrwal";

        public UI_GongNameLable()
        {
        }

        public static UI_GongNameLable CreateInstance()
        {
            return (UI_GongNameLable)global::FairyGUI.UIPackage.CreateObject("InGame", "GongNameLable");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n179 = (FairyGUI.GImage)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
        }
    }
}
