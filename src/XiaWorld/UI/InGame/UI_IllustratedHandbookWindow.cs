/*
 * Binds the IllustratedHandbookWindow component. CreateInstance builds it from the InGame package
 * by name, and ConstructFromXML stores a window frame, an image, two lists and a close button at
 * child indices 0 to 4 after the base class has created them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_IllustratedHandbookWindow : FairyGUI.GComponent
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GImage m_n108;
        public FairyGUI.GList m_iconlist;
        public FairyGUI.GList m_contextlist;
        public UI_WindowCloseButton m_CloseButton;
        public const string URL = "ui://0xrxw6g7ea74vmz";

        public UI_IllustratedHandbookWindow()
        {
        }

        public static UI_IllustratedHandbookWindow CreateInstance()
        {
            return (UI_IllustratedHandbookWindow)global::FairyGUI.UIPackage.CreateObject("InGame", "IllustratedHandbookWindow");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n108 = (FairyGUI.GImage)GetChildAt(1);
            // Both lists are GList, so swapping indices 2 and 3 in the layout would make no cast
            // fail, only bind each field to the other list.
            m_iconlist = (FairyGUI.GList)GetChildAt(2);
            m_contextlist = (FairyGUI.GList)GetChildAt(3);
            m_CloseButton = (UI_WindowCloseButton)GetChildAt(4);
        }
    }
}
