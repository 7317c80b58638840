/*
 * Wraps the InGame CSaveListItem component, pairing a UI_CSave button at child 0 with a
 * UI_CCheckbox at child 1. Both are bound after base construction.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CSaveListItem : FairyGUI.GComponent
    {
        public UI_CSave m_n0;
        public UI_CCheckbox m_n1;
        public const string URL = "ui://0xrxw6g7ke7pnx";

        public UI_CSaveListItem()
        {
        }

        public static UI_CSaveListItem CreateInstance()
        {
            return (UI_CSaveListItem)FairyGUI.UIPackage.CreateObject("InGame", "CSaveListItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Both casts need these children to have been created as these wrapper types.
            this.m_n0 = (UI_CSave)this.GetChildAt(0);
            this.m_n1 = (UI_CCheckbox)this.GetChildAt(1);
        }
    }
}
