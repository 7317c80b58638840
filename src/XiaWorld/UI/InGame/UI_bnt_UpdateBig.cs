/*
 * Wraps the bnt_UpdateBig button. It binds one controller and four children by index, with the
 * loader at child 0 and the title text at child 2.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_bnt_UpdateBig : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7rseblf";

		public static UI_bnt_UpdateBig CreateInstance()
		{
			return (UI_bnt_UpdateBig)FairyGUI.UIPackage.CreateObject("InGame","bnt_UpdateBig");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GImage m_n114;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GGroup m_n116;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_icon = (FairyGUI.GLoader)GetChildAt(0);
			m_n114 = (FairyGUI.GImage)GetChildAt(1);
			m_title = (FairyGUI.GTextField)GetChildAt(2);
			m_n116 = (FairyGUI.GGroup)GetChildAt(3);
		}
	}
}
