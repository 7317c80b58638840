/*
 * Binds the GongStateUnit1 label. CreateInstance creates it by name from the InGame package, and
 * ConstructFromXML stores child 1 as an image and child 0 as m_title; that child is itself a
 * UI_ItemTextOnly component rather than a plain text field.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GongStateUnit1 : FairyGUI.GLabel
    {
        public UI_ItemTextOnly m_title;
        public FairyGUI.GImage m_n29;
        public const string URL = "ui://0xrxw6g77xkab1";

        public UI_GongStateUnit1()
        {
        }

        public static UI_GongStateUnit1 CreateInstance()
        {
            return (UI_GongStateUnit1)global::FairyGUI.UIPackage.CreateObject("InGame", "GongStateUnit1");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_title = (UI_ItemTextOnly)GetChildAt(0);
            m_n29 = (FairyGUI.GImage)GetChildAt(1);
        }
    }
}
