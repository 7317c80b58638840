/*
 * Wraps the Bnt_SelectNpcItem button, with three controllers and eleven children bound by index.
 * Its child order differs from the other head buttons, so each class must keep its own indices.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_SelectNpcItem : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7fevgbf";

		public static UI_Bnt_SelectNpcItem CreateInstance()
		{
			return (UI_Bnt_SelectNpcItem)FairyGUI.UIPackage.CreateObject("InGame","Bnt_SelectNpcItem");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_Nei;
		public FairyGUI.Controller m_Sex;
		public FairyGUI.GImage m_n19;
		public FairyGUI.GImage m_n34;
		public FairyGUI.GImage m_n37;
		public UI_HeadProgressBar m_n38;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GImage m_n40;
		public FairyGUI.GImage m_n41;
		public FairyGUI.GImage m_sexicon;
		public FairyGUI.GImage m_sexicon2;
		public FairyGUI.GImage m_n44;
		public FairyGUI.GGraph m_n45;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Controllers 0 to 2 come from the controller list. Their order here differs from
			// UI_Bnt_NpcHead, where m_Nei is index 2 and m_Sex is index 5.
			m_button = GetControllerAt(0);
			m_Nei = GetControllerAt(1);
			m_Sex = GetControllerAt(2);
			m_n19 = (FairyGUI.GImage)GetChildAt(0);
			m_n34 = (FairyGUI.GImage)GetChildAt(1);
			m_n37 = (FairyGUI.GImage)GetChildAt(2);
			// Child 3 must be created as UI_HeadProgressBar, or this cast throws.
			m_n38 = (UI_HeadProgressBar)GetChildAt(3);
			m_title = (FairyGUI.GTextField)GetChildAt(4);
			m_n40 = (FairyGUI.GImage)GetChildAt(5);
			m_n41 = (FairyGUI.GImage)GetChildAt(6);
			// m_sexicon and m_sexicon2 are both images, distinguished only by index 7 versus 8.
			m_sexicon = (FairyGUI.GImage)GetChildAt(7);
			m_sexicon2 = (FairyGUI.GImage)GetChildAt(8);
			m_n44 = (FairyGUI.GImage)GetChildAt(9);
			m_n45 = (FairyGUI.GGraph)GetChildAt(10);
		}
	}
}
