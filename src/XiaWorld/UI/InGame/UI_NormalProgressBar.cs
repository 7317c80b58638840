/*
 * Wraps the InGame NormalProgressBar, which UI_NpcHealthPanel holds as m_n122. ConstructFromXML
 * stores one controller, two images and a title text field by child index.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NormalProgressBar : GProgressBar
	{
		public Controller m_Mode;
		public GImage m_n1;
		public GImage m_bar;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g78lul20";
		
		public UI_NormalProgressBar()
		{
			
		}
		
		public static UI_NormalProgressBar CreateInstance()
		{
			return (UI_NormalProgressBar)UIPackage.CreateObject("InGame", "NormalProgressBar");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_Mode = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GImage)GetChildAt(1);
			m_title = (GTextField)GetChildAt(2);
		}
	}
}
