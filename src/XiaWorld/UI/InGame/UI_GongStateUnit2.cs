/*
 * Binds the GongStateUnit2 label. Like GongStateUnit1, it maps child 0 to a UI_ItemTextOnly title
 * and child 1 to an image, and it also keeps controller 0 as m_NoLine, all read after the base
 * class builds them from XML.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GongStateUnit2 : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_NoLine;
        public UI_ItemTextOnly m_title;
        public FairyGUI.GImage m_n22;
        public const string URL = "ui://0xrxw6g77xkab2";

        public UI_GongStateUnit2()
        {
        }

        public static UI_GongStateUnit2 CreateInstance()
        {
            return (UI_GongStateUnit2)global::FairyGUI.UIPackage.CreateObject("InGame", "GongStateUnit2");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_NoLine = GetControllerAt(0);
            m_title = (UI_ItemTextOnly)GetChildAt(0);
            m_n22 = (FairyGUI.GImage)GetChildAt(1);
        }
    }
}
