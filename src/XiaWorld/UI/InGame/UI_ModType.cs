/*
 * Wraps the InGame ModType button: after the base build, ConstructFromXML stores one controller,
 * two images and the title text field, each taken from a fixed child index.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModType : GButton
	{
		public Controller m_button;
		public GImage m_n0;
		public GImage m_n4;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7ikk5vnm";
		
		public UI_ModType()
		{
			
		}
		
		public static UI_ModType CreateInstance()
		{
			return (UI_ModType)UIPackage.CreateObject("InGame", "ModType");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			m_n0 = (GImage)GetChildAt(0);
			m_n4 = (GImage)GetChildAt(1);
			m_title = (GTextField)GetChildAt(2);
		}
	}
}
