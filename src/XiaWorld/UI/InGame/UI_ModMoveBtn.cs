/*
 * Wraps the InGame ModMoveBtn button: ConstructFromXML runs the base build and then keeps its
 * single controller and single image child in fields for other code to use.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModMoveBtn : GButton
	{
		public Controller m_button;
		public GImage m_n0;
		public const string URL = "ui://0xrxw6g7a1h9mn";
		
		public UI_ModMoveBtn()
		{
			
		}
		
		public static UI_ModMoveBtn CreateInstance()
		{
			return (UI_ModMoveBtn)UIPackage.CreateObject("InGame", "ModMoveBtn");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			m_n0 = (GImage)GetChildAt(0);
		}
	}
}
