/*
 * Wraps the Bnt_NpcFavour button. It binds one controller and five children by index, one of them
 * cast to UI_ElementProgressBar.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_NpcFavour : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7jq2v2c";

		public static UI_Bnt_NpcFavour CreateInstance()
		{
			return (UI_Bnt_NpcFavour)FairyGUI.UIPackage.CreateObject("InGame","Bnt_NpcFavour");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n86;
		public FairyGUI.GImage m_n90;
		public FairyGUI.GTextField m_title;
		public UI_ElementProgressBar m_n89;
		public FairyGUI.GGroup m_n88;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n86 = (FairyGUI.GImage)GetChildAt(0);
			m_n90 = (FairyGUI.GImage)GetChildAt(1);
			m_title = (FairyGUI.GTextField)GetChildAt(2);
			// This cast needs child 3 to be created as UI_ElementProgressBar. Any other component
			// type throws InvalidCastException.
			m_n89 = (UI_ElementProgressBar)GetChildAt(3);
			m_n88 = (FairyGUI.GGroup)GetChildAt(4);
		}
	}
}
