/*
 * Wraps the InGame ModTag button: ConstructFromXML keeps two controllers and four children, read
 * by position after the base build.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModTag : GButton
	{
		public Controller m_c1;
		public Controller m_button;
		public GImage m_n22;
		public GImage m_n20;
		public GTextField m_title;
		public GImage m_n21;
		public const string URL = "ui://0xrxw6g7fnugmt";
		
		public UI_ModTag()
		{
			
		}
		
		public static UI_ModTag CreateInstance()
		{
			return (UI_ModTag)UIPackage.CreateObject("InGame", "ModTag");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_c1 = GetControllerAt(0);
			// Controllers are not cast, so if the package swapped these two controllers, m_c1 and
			// m_button would silently swap roles without any error.
			m_button = GetControllerAt(1);
			m_n22 = (GImage)GetChildAt(0);
			m_n20 = (GImage)GetChildAt(1);
			m_title = (GTextField)GetChildAt(2);
			m_n21 = (GImage)GetChildAt(3);
		}
	}
}
