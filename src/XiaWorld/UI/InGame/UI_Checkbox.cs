/*
 * Wraps the InGame Checkbox button. After one controller, its children match UI_CCheckbox: an
 * image, a loader, another image and the title.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_Checkbox : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n1;
        public FairyGUI.GLoader m_n6;
        public FairyGUI.GImage m_n3;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7hdhl1a";

        /// <summary>
        /// The empty constructor creates no children, so every m_ field stays null until
        /// ConstructFromXML runs.
        /// </summary>
        public UI_Checkbox()
        {
        }

        public static UI_Checkbox CreateInstance()
        {
            return (UI_Checkbox)FairyGUI.UIPackage.CreateObject("InGame", "Checkbox");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(0);
            // Index 1 is a loader, so the cast would throw if that child were an image.
            this.m_n6 = (FairyGUI.GLoader)this.GetChildAt(1);
            this.m_n3 = (FairyGUI.GImage)this.GetChildAt(2);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(3);
        }
    }
}
