/*
 * Wraps the bnt_UpdateMenu button, binding its first controller and two children, an image and a
 * text field, after the base build.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_bnt_UpdateMenu : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7rseblg";

		public static UI_bnt_UpdateMenu CreateInstance()
		{
			return (UI_bnt_UpdateMenu)FairyGUI.UIPackage.CreateObject("InGame","bnt_UpdateMenu");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n163;
		public FairyGUI.GTextField m_title;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n163 = (FairyGUI.GImage)GetChildAt(0);
			m_title = (FairyGUI.GTextField)GetChildAt(1);
		}
	}
}
