/*
 * Wraps the bnt_resneed button. Unlike most buttons here it binds no controller, only four
 * children and one transition by index.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_bnt_resneed : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7j9ml99";

		public static UI_bnt_resneed CreateInstance()
		{
			return (UI_bnt_resneed)FairyGUI.UIPackage.CreateObject("InGame","bnt_resneed");
		}

		public FairyGUI.GImage m_n77;
		public FairyGUI.GImage m_n80;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GTextField m_title;
		public FairyGUI.Transition m_t0;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n77 = (FairyGUI.GImage)GetChildAt(0);
			m_n80 = (FairyGUI.GImage)GetChildAt(1);
			// The loader sits at child 2 and the title at child 3. Reordering the package's
			// children makes these casts throw.
			m_icon = (FairyGUI.GLoader)GetChildAt(2);
			m_title = (FairyGUI.GTextField)GetChildAt(3);
			m_t0 = GetTransitionAt(0);
		}
	}
}
