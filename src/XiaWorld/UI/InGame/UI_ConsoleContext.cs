/*
 * Wraps the InGame ConsoleContext label, whose only bound child is a rich-text title at index 0.
 * UI_ConsoleWindow holds it as m_context.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_ConsoleContext : FairyGUI.GLabel
    {
        public FairyGUI.GRichTextField m_title;
        public const string URL = "ui://0xrxw6g7zc5cnr";

        public UI_ConsoleContext()
        {
        }

        public static UI_ConsoleContext CreateInstance()
        {
            return (UI_ConsoleContext)FairyGUI.UIPackage.CreateObject("InGame", "ConsoleContext");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // A GRichTextField accepts markup in its text.
            this.m_title = (FairyGUI.GRichTextField)this.GetChildAt(0);
        }
    }
}
