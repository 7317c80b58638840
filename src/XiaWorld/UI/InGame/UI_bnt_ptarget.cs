/*
 * Wraps the bnt_ptarget button. It binds one controller, an image at child 0 and a title text
 * field at child 1 once base.ConstructFromXML has run.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_bnt_ptarget : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7gtsug6";

		public static UI_bnt_ptarget CreateInstance()
		{
			return (UI_bnt_ptarget)FairyGUI.UIPackage.CreateObject("InGame","bnt_ptarget");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n73;
		public FairyGUI.GTextField m_title;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n73 = (FairyGUI.GImage)GetChildAt(0);
			m_title = (FairyGUI.GTextField)GetChildAt(1);
		}
	}
}
