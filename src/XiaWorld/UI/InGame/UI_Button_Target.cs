/*
 * Wraps the InGame package's Button_Target button. CreateInstance builds it from the package, and
 * ConstructFromXML then binds two controllers and four children to typed fields by index, so
 * callers can drive the button's states and set its icon loader.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_Button_Target : FairyGUI.GButton
    {
        public FairyGUI.Controller m_button;
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GImage m_n7;
        public FairyGUI.GImage m_n8;
        public FairyGUI.GLoader m_icon;
        public FairyGUI.GGraph m_n9;
        public const string URL = "ui://0xrxw6g7bu23kc";

        public UI_Button_Target()
        {
        }

        public static UI_Button_Target CreateInstance()
        {
            return (UI_Button_Target)FairyGUI.UIPackage.CreateObject("InGame", "Button_Target");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Indexes follow the order in the component's layout. base.ConstructFromXML must run
            // first, or there is nothing to fetch.
            this.m_button = this.GetControllerAt(0);
            this.m_Mode = this.GetControllerAt(1);
            this.m_n7 = (FairyGUI.GImage)this.GetChildAt(0);
            this.m_n8 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_icon = (FairyGUI.GLoader)this.GetChildAt(2);
            this.m_n9 = (FairyGUI.GGraph)this.GetChildAt(3);
        }
    }
}
