/*
 * Wraps the InGame ModMenuBnt button: after FairyGUI builds it, ConstructFromXML stores its one
 * controller and its two children in typed fields, with each cast tied to the child order in the
 * package.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModMenuBnt : GButton
	{
		public Controller m_button;
		public GImage m_n179;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7a1h9mi";
		
		public UI_ModMenuBnt()
		{
			
		}
		
		public static UI_ModMenuBnt CreateInstance()
		{
			return (UI_ModMenuBnt)UIPackage.CreateObject("InGame", "ModMenuBnt");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			m_n179 = (GImage)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
		}
	}
}
