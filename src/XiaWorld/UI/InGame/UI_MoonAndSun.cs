/*
 * Wraps the InGame MoonAndSun component: ConstructFromXML keeps its one controller and its single
 * loader child, which sits at child index 0.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_MoonAndSun : GComponent
	{
		public Controller m_Mode;
		public GLoader m_n50;
		public const string URL = "ui://0xrxw6g7vaavg0";
		
		public UI_MoonAndSun()
		{
			
		}
		
		public static UI_MoonAndSun CreateInstance()
		{
			return (UI_MoonAndSun)UIPackage.CreateObject("InGame", "MoonAndSun");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_Mode = GetControllerAt(0);
			m_n50 = (GLoader)GetChildAt(0);
		}
	}
}
