/*
 * Wraps the InGame CreatMod label, pairing a UI_CreatModBtn at child 0 with a UI_ModCreatCheckbox
 * at child 1. Both are bound as their wrapper types after base construction.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CreatMod : FairyGUI.GLabel
    {
        public UI_CreatModBtn m_n101;
        public UI_ModCreatCheckbox m_sub;
        public const string URL = "ui://0xrxw6g7tifuvnp";

        public UI_CreatMod()
        {
        }

        public static UI_CreatMod CreateInstance()
        {
            return (UI_CreatMod)FairyGUI.UIPackage.CreateObject("InGame", "CreatMod");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Either cast throws if the child was not created as that wrapper type.
            this.m_n101 = (UI_CreatModBtn)this.GetChildAt(0);
            this.m_sub = (UI_ModCreatCheckbox)this.GetChildAt(1);
        }
    }
}
