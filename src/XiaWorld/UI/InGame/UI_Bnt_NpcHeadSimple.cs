/*
 * Wraps the Bnt_NpcHeadSimple button. It binds five controllers and eleven children by position
 * after the base build, and casts child 1 to UI_HeadProgressBar.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_NpcHeadSimple : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7kg5fvnv";

		public static UI_Bnt_NpcHeadSimple CreateInstance()
		{
			return (UI_Bnt_NpcHeadSimple)FairyGUI.UIPackage.CreateObject("InGame","Bnt_NpcHeadSimple");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_Vistor;
		public FairyGUI.Controller m_Nei;
		public FairyGUI.Controller m_Tip;
		public FairyGUI.Controller m_MsgInfo;
		public FairyGUI.GImage m_n2;
		public UI_HeadProgressBar m_n9;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GImage m_select;
		public FairyGUI.GImage m_Tip_2;
		public FairyGUI.GImage m_TipP;
		public FairyGUI.GGroup m_n7;
		public FairyGUI.GImage m_ling;
		public FairyGUI.GImage m_n13;
		public FairyGUI.GImage m_n9_2;
		public FairyGUI.GImage m_n10;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// The controller order here differs from UI_Bnt_NpcHead: m_Vistor is index 1 here and
			// 4 there. Binding code written for one class would pick the wrong controllers in the
			// other.
			m_button = GetControllerAt(0);
			m_Vistor = GetControllerAt(1);
			m_Nei = GetControllerAt(2);
			m_Tip = GetControllerAt(3);
			m_MsgInfo = GetControllerAt(4);
			m_n2 = (FairyGUI.GImage)GetChildAt(0);
			m_n9 = (UI_HeadProgressBar)GetChildAt(1);
			m_title = (FairyGUI.GTextField)GetChildAt(2);
			m_select = (FairyGUI.GImage)GetChildAt(3);
			m_Tip_2 = (FairyGUI.GImage)GetChildAt(4);
			m_TipP = (FairyGUI.GImage)GetChildAt(5);
			m_n7 = (FairyGUI.GGroup)GetChildAt(6);
			m_ling = (FairyGUI.GImage)GetChildAt(7);
			m_n13 = (FairyGUI.GImage)GetChildAt(8);
			// m_n9_2 is an image at child index 9. It is distinct from m_n9, the progress bar at
			// index 1.
			m_n9_2 = (FairyGUI.GImage)GetChildAt(9);
			m_n10 = (FairyGUI.GImage)GetChildAt(10);
		}
	}
}
