/*
 * Wraps the InGame CItem button and binds its controller, image and title text by index after the
 * base builds them, giving callers typed access.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CItem : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.GImage m_n19;
        public FairyGUI.GTextField m_title;
        public const string URL = "ui://0xrxw6g7rm3rovoh";

        public UI_CItem()
        {
        }

        public static UI_CItem CreateInstance()
        {
            // A null result from CreateObject casts to null. An object of any other type throws
            // InvalidCastException.
            return (UI_CItem)FairyGUI.UIPackage.CreateObject("InGame", "CItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_n19 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_title = (FairyGUI.GTextField)this.GetChildAt(1);
        }
    }
}
