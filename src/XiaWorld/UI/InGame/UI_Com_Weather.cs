/*
 * Wraps the InGame Com_Weather label, binding an image and an icon loader after base construction
 * so that callers can set the icon shown.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_Com_Weather : FairyGUI.GLabel
    {
        public FairyGUI.GImage m_n51;
        public FairyGUI.GLoader m_icon;
        public const string URL = "ui://0xrxw6g7ggkk88";

        public UI_Com_Weather()
        {
        }

        public static UI_Com_Weather CreateInstance()
        {
            return (UI_Com_Weather)FairyGUI.UIPackage.CreateObject("InGame", "Com_Weather");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_n51 = (FairyGUI.GImage)this.GetChildAt(0);
            // m_icon is a GLoader, which loads its content from a URL at run time.
            this.m_icon = (FairyGUI.GLoader)this.GetChildAt(1);
        }
    }
}
