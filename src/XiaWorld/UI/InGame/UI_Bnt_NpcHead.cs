/*
 * Wraps Bnt_NpcHead, the largest binding in this set, with six controllers, nineteen children and
 * one transition. CreateInstance asks the InGame package for the component by name and casts it to
 * this class. ConstructFromXML first lets the base class build the display list from XML, then
 * reads each field by position. Every field stays null until that base call returns, so no caller
 * may touch them earlier.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_NpcHead : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7ubwd34";

		public static UI_Bnt_NpcHead CreateInstance()
		{
			return (UI_Bnt_NpcHead)FairyGUI.UIPackage.CreateObject("InGame","Bnt_NpcHead");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_Tip;
		public FairyGUI.Controller m_Nei;
		public FairyGUI.Controller m_MsgInfo;
		public FairyGUI.Controller m_Vistor;
		public FairyGUI.Controller m_Sex;
		public FairyGUI.GImage m_Tip_2;
		public FairyGUI.GImage m_TipP;
		public FairyGUI.GTextField m_n11;
		public FairyGUI.GGroup m_n12;
		public FairyGUI.GImage m_n1;
		public UI_HeadProgressBar m_n9;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GImage m_n39;
		public FairyGUI.GImage m_n40;
		public FairyGUI.GImage m_n36;
		public UI_FavourSlider2 m_Mood;
		public FairyGUI.GImage m_sexicon;
		public FairyGUI.GImage m_sexicon2;
		public FairyGUI.GImage m_n45;
		public FairyGUI.GImage m_ling;
		public FairyGUI.GImage m_n30;
		public FairyGUI.GImage m_n29;
		public FairyGUI.GImage m_select;
		public FairyGUI.GImage m_plus;
		public FairyGUI.Transition m_t0;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Controllers 0 to 5 come from a list kept apart from the children, so these indices
			// do not line up with the GetChildAt indices below.
			m_button = GetControllerAt(0);
			m_Tip = GetControllerAt(1);
			m_Nei = GetControllerAt(2);
			m_MsgInfo = GetControllerAt(3);
			m_Vistor = GetControllerAt(4);
			m_Sex = GetControllerAt(5);
			m_Tip_2 = (FairyGUI.GImage)GetChildAt(0);
			m_TipP = (FairyGUI.GImage)GetChildAt(1);
			m_n11 = (FairyGUI.GTextField)GetChildAt(2);
			m_n12 = (FairyGUI.GGroup)GetChildAt(3);
			m_n1 = (FairyGUI.GImage)GetChildAt(4);
			// Two children, m_n9 here and m_Mood at index 10, are cast to other component classes
			// of this namespace. Each cast succeeds only if the package creates that child as that
			// class. A plain component in either slot throws InvalidCastException.
			m_n9 = (UI_HeadProgressBar)GetChildAt(5);
			m_title = (FairyGUI.GTextField)GetChildAt(6);
			m_n39 = (FairyGUI.GImage)GetChildAt(7);
			m_n40 = (FairyGUI.GImage)GetChildAt(8);
			m_n36 = (FairyGUI.GImage)GetChildAt(9);
			m_Mood = (UI_FavourSlider2)GetChildAt(10);
			m_sexicon = (FairyGUI.GImage)GetChildAt(11);
			m_sexicon2 = (FairyGUI.GImage)GetChildAt(12);
			m_n45 = (FairyGUI.GImage)GetChildAt(13);
			m_ling = (FairyGUI.GImage)GetChildAt(14);
			m_n30 = (FairyGUI.GImage)GetChildAt(15);
			m_n29 = (FairyGUI.GImage)GetChildAt(16);
			m_select = (FairyGUI.GImage)GetChildAt(17);
			m_plus = (FairyGUI.GImage)GetChildAt(18);
			// Only the first transition is bound to a field. Any further transitions remain
			// reachable only through GetTransitionAt.
			m_t0 = GetTransitionAt(0);
		}
	}
}
