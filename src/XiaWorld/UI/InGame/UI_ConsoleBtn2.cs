/*
 * Wraps the InGame ConsoleBtn2 button, which UI_ConsoleWindow holds as m_DO. It binds one
 * controller, three images, an icon loader and the title after the base has built them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ConsoleBtn2 : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GImage m_n5;
        public FairyGUI.GImage m_n3;
        public FairyGUI.GLoader m_icon;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7zc5cno";

        public UI_ConsoleBtn2()
        {
        }

        public static UI_ConsoleBtn2 CreateInstance()
        {
            return (UI_ConsoleBtn2)FairyGUI.UIPackage.CreateObject("InGame", "ConsoleBtn2");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_n5 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_n3 = (FairyGUI.GImage)this.GetChildAt(2);
            // The icon loader sits between the images and the title, at index 3. Reordering
            // children in the layout shifts these indexes.
            this.m_icon = (FairyGUI.GLoader)this.GetChildAt(3);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(4);
        }
    }
}
