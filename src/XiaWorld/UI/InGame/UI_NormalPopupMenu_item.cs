namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	/// <summary>
	/// Wraps one InGame NormalPopupMenu_item button: ConstructFromXML stores two controllers, three
	/// images and the title text field, each taken by index after the base build.
	/// </summary>
	public class UI_NormalPopupMenu_item : GButton
	{
		public Controller m_button;
		public Controller m_checked;
		public GImage m_n6;
		public GImage m_n1;
		public GImage m_n5;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g77xkaax";
		
		public UI_NormalPopupMenu_item()
		{
			
		}
		
		public static UI_NormalPopupMenu_item CreateInstance()
		{
			return (UI_NormalPopupMenu_item)UIPackage.CreateObject("InGame", "NormalPopupMenu_item");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			// Second controller, read by its position; because controllers take no cast, a wrong
			// package order here raises no error.
			m_checked = GetControllerAt(1);
			m_n6 = (GImage)GetChildAt(0);
			m_n1 = (GImage)GetChildAt(1);
			m_n5 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
		}
	}
}
