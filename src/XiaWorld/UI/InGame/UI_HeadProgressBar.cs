/*
 * Binds the HeadProgressBar progress bar from the InGame package. ConstructFromXML lets the
 * GProgressBar base build its parts, then keeps child 0, the only child it binds, as the m_bar
 * image.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_HeadProgressBar : FairyGUI.GProgressBar
    {
        public FairyGUI.GImage m_bar;
        public const string URL = "ui://0xrxw6g7m4p47r";

        public UI_HeadProgressBar()
        {
        }

        public static UI_HeadProgressBar CreateInstance()
        {
            return (UI_HeadProgressBar)global::FairyGUI.UIPackage.CreateObject("InGame", "HeadProgressBar");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_bar = (FairyGUI.GImage)GetChildAt(0);
        }
    }
}
