/*
 * Wraps the InGame NormalProgressBar_Diy progress bar: it has no controller, so ConstructFromXML
 * reads only children 0 to 2, namely two images and a text field.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NormalProgressBar_Diy : GProgressBar
	{
		public GImage m_n1;
		public GImage m_bar;
		public GTextField m_txt;
		public const string URL = "ui://0xrxw6g7qx12vnq";
		
		public UI_NormalProgressBar_Diy()
		{
			
		}
		
		public static UI_NormalProgressBar_Diy CreateInstance()
		{
			return (UI_NormalProgressBar_Diy)UIPackage.CreateObject("InGame", "NormalProgressBar_Diy");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GImage)GetChildAt(1);
			m_txt = (GTextField)GetChildAt(2);
		}
	}
}
