/*
 * Wraps the InGame NormalPopupMenu component: ConstructFromXML stores its one child, a GList at
 * index 0, after the base build.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NormalPopupMenu : GComponent
	{
		public GList m_list;
		public const string URL = "ui://0xrxw6g77xkaaw";
		
		public UI_NormalPopupMenu()
		{
			
		}
		
		public static UI_NormalPopupMenu CreateInstance()
		{
			return (UI_NormalPopupMenu)UIPackage.CreateObject("InGame", "NormalPopupMenu");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_list = (GList)GetChildAt(0);
		}
	}
}
