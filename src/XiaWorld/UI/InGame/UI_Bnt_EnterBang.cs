/*
 * Wraps the Bnt_EnterBang button. It binds two controllers and three children by index. Any change
 * to the order in the package shifts every later cast.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_EnterBang : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7puw9jx";

		public static UI_Bnt_EnterBang CreateInstance()
		{
			return (UI_Bnt_EnterBang)FairyGUI.UIPackage.CreateObject("InGame","Bnt_EnterBang");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_Mode;
		public FairyGUI.GImage m_n6;
		public FairyGUI.GImage m_n8;
		public FairyGUI.GTextField m_title;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Both controllers are read from the controller list, which is indexed separately from
			// the children bound below.
			m_button = GetControllerAt(0);
			m_Mode = GetControllerAt(1);
			m_n6 = (FairyGUI.GImage)GetChildAt(0);
			m_n8 = (FairyGUI.GImage)GetChildAt(1);
			m_title = (FairyGUI.GTextField)GetChildAt(2);
		}
	}
}
