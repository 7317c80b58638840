/*
 * Wraps the Bagua button with two controllers, five children and two transitions, all read by
 * index after base.ConstructFromXML has built them. Every field stays null before that call
 * completes.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bagua : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7gtsug4";

		public static UI_Bagua CreateInstance()
		{
			return (UI_Bagua)FairyGUI.UIPackage.CreateObject("InGame","Bagua");
		}

		public FairyGUI.Controller m_Fs;
		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n96;
		public FairyGUI.GTextField m_n97;
		public FairyGUI.GGroup m_n98;
		public FairyGUI.GImage m_n94;
		public FairyGUI.GImage m_n93;
		public FairyGUI.Transition m_t0;
		public FairyGUI.Transition m_t1;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_Fs = GetControllerAt(0);
			// Controller indices follow the order of the controllers in the component's XML. If
			// that order changes, m_Fs and m_button swap targets without any error.
			m_button = GetControllerAt(1);
			m_n96 = (FairyGUI.GImage)GetChildAt(0);
			m_n97 = (FairyGUI.GTextField)GetChildAt(1);
			m_n98 = (FairyGUI.GGroup)GetChildAt(2);
			m_n94 = (FairyGUI.GImage)GetChildAt(3);
			m_n93 = (FairyGUI.GImage)GetChildAt(4);
			// m_t0 and m_t1 are told apart only by position in the transition list.
			m_t0 = GetTransitionAt(0);
			m_t1 = GetTransitionAt(1);
		}
	}
}
