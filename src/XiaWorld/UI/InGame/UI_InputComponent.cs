/*
 * Binds the InputComponent component of the InGame package. CreateInstance builds it by name, and
 * ConstructFromXML stores child 0 as an image, child 1 as a list and child 2 as a text field once
 * the base class has created them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_InputComponent : FairyGUI.GComponent
    {
        public FairyGUI.GImage m_n2;
        public FairyGUI.GList m_n3;
        public FairyGUI.GTextField m_n4;
        public const string URL = "ui://0xrxw6g7k8u8m3";

        public UI_InputComponent()
        {
        }

        public static UI_InputComponent CreateInstance()
        {
            return (UI_InputComponent)global::FairyGUI.UIPackage.CreateObject("InGame", "InputComponent");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n2 = (FairyGUI.GImage)GetChildAt(0);
            m_n3 = (FairyGUI.GList)GetChildAt(1);
            m_n4 = (FairyGUI.GTextField)GetChildAt(2);
        }
    }
}
