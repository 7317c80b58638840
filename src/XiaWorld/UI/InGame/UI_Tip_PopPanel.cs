/*
 * Wraps a pop-up panel: GComponent builds the tree, then ConstructFromXML binds one controller and
 * fourteen children in index order 0 to 13. Several of these children are custom slider, flag and
 * component types.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_Tip_PopPanel : GComponent
	{
		public Controller m_Type;
		public GImage m_n0;
		public UI_FavourSlider m_Hp;
		public GRichTextField m_ThingInfoTxt;
		public GRichTextField m_Desc;
		public UI_FiveForceFlag m_n8;
		public GTextField m_n10;
		public GTextField m_n11;
		public GTextField m_hptxt;
		public UI_NormalSlider m_Ling;
		public GTextField m_lingtxt;
		public GRichTextField m_n3;
		public GImage m_n26;
		public UI_Com_Fengshui m_fengshui;
		public GGraph m_elementcenter;

		public const string URL = "ui://0xrxw6g7oip24a";

		public static UI_Tip_PopPanel CreateInstance()
		{
			return (UI_Tip_PopPanel)UIPackage.CreateObject("InGame", "Tip_PopPanel");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Type = GetControllerAt(0);
			m_n0 = (GImage)GetChildAt(0);
			m_Hp = (UI_FavourSlider)GetChildAt(1);
			m_ThingInfoTxt = (GRichTextField)GetChildAt(2);
			m_Desc = (GRichTextField)GetChildAt(3);
			m_n8 = (UI_FiveForceFlag)GetChildAt(4);
			m_n10 = (GTextField)GetChildAt(5);
			m_n11 = (GTextField)GetChildAt(6);
			// The text fields at indices 5, 6, 7 and 9 share one type, so moving one of them in
			// the editor would bind the wrong field without any error.
			m_hptxt = (GTextField)GetChildAt(7);
			m_Ling = (UI_NormalSlider)GetChildAt(8);
			m_lingtxt = (GTextField)GetChildAt(9);
			m_n3 = (GRichTextField)GetChildAt(10);
			m_n26 = (GImage)GetChildAt(11);
			// These are the last two children, so adding a child earlier in the list would shift
			// both of their indices.
			m_fengshui = (UI_Com_Fengshui)GetChildAt(12);
			m_elementcenter = (GGraph)GetChildAt(13);
		}
	}
}
