/*
 * Wraps the InGame NormalSlider, built on GProgressBar. ConstructFromXML stores two controllers
 * and nine children by index after the base build.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NormalSlider : GProgressBar
	{
		public Controller m_Mode;
		public Controller m_Dir;
		public GImage m_n1;
		public GImage m_bar;
		public GTextField m_value;
		public GImage m_n16;
		public GImage m_n17;
		public GGroup m_n18;
		public GImage m_n24;
		public GImage m_n22;
		public GGroup m_n25;
		public const string URL = "ui://0xrxw6g7xdfl9y";
		
		public UI_NormalSlider()
		{
			
		}
		
		public static UI_NormalSlider CreateInstance()
		{
			return (UI_NormalSlider)UIPackage.CreateObject("InGame", "NormalSlider");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_Mode = GetControllerAt(0);
			m_Dir = GetControllerAt(1);
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GImage)GetChildAt(1);
			m_value = (GTextField)GetChildAt(2);
			m_n16 = (GImage)GetChildAt(3);
			m_n17 = (GImage)GetChildAt(4);
			// Groups take child indices like any other element, so the group m_n18 sits at index 5
			// between images, and adding or removing a group shifts every later index.
			m_n18 = (GGroup)GetChildAt(5);
			m_n24 = (GImage)GetChildAt(6);
			m_n22 = (GImage)GetChildAt(7);
			m_n25 = (GGroup)GetChildAt(8);
		}
	}
}
