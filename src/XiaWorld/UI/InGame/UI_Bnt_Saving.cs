/*
 * Wraps Bnt_Saving, a plain component with two images at children 0 and 1 and one transition, all
 * bound after the base build.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_Saving : FairyGUI.GComponent
	{
		public const string URL = "ui://0xrxw6g7xip1lh";

		public static UI_Bnt_Saving CreateInstance()
		{
			return (UI_Bnt_Saving)FairyGUI.UIPackage.CreateObject("InGame","Bnt_Saving");
		}

		public FairyGUI.GImage m_n109;
		public FairyGUI.GImage m_n108;
		public FairyGUI.Transition m_t0;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n109 = (FairyGUI.GImage)GetChildAt(0);
			m_n108 = (FairyGUI.GImage)GetChildAt(1);
			m_t0 = GetTransitionAt(0);
		}
	}
}
