/*
 * Wraps the bnt_kicknpc button, binding one controller and a single image at child 0 after the
 * base build.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_bnt_kicknpc : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7q2bi4p";

		public static UI_bnt_kicknpc CreateInstance()
		{
			return (UI_bnt_kicknpc)FairyGUI.UIPackage.CreateObject("InGame","bnt_kicknpc");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n11;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n11 = (FairyGUI.GImage)GetChildAt(0);
		}
	}
}
