/*
 * Wraps the InGame CSFItem button, which nests two other wrappers: an add button of type
 * UI_CSFItemBtn and a delete button of type UI_WindowCloseButton. ConstructFromXML binds three
 * controllers and four children by index once the base has built them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CSFItem : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.Controller m_state;
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GImage m_n1;
        public UI_CSFItemBtn m_add;
        public UI_WindowCloseButton m_dele;
        public FairyGUI.GGraph m_n7;
        public const string URL = "ui://0xrxw6g7jsx7ne";

        public UI_CSFItem()
        {
        }

        public static UI_CSFItem CreateInstance()
        {
            return (UI_CSFItem)FairyGUI.UIPackage.CreateObject("InGame", "CSFItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_button = this.GetControllerAt(0);
            this.m_state = this.GetControllerAt(1);
            this.m_Mode = this.GetControllerAt(2);
            this.m_n1 = (FairyGUI.GImage)this.GetChildAt(0);
            // These casts succeed only if the nested children were themselves created as these
            // wrapper types.
            this.m_add = (UI_CSFItemBtn)this.GetChildAt(1);
            this.m_dele = (UI_WindowCloseButton)this.GetChildAt(2);
            this.m_n7 = (FairyGUI.GGraph)this.GetChildAt(3);
        }
    }
}
