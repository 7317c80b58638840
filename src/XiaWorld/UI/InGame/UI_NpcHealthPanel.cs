/*
 * Wraps the InGame NpcHealthPanel, held by UI_NpcInfo as m_Heath. ConstructFromXML stores seven
 * children by index, among them two lists and a UI_NormalProgressBar.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NpcHealthPanel : GComponent
	{
		public GImage m_n125;
		public GImage m_n124;
		public GList m_n120;
		public GList m_n121;
		public UI_NormalProgressBar m_n122;
		public GTextField m_n126;
		public GTextField m_n127;
		public const string URL = "ui://0xrxw6g7pkzn2i";
		
		public UI_NpcHealthPanel()
		{
			
		}
		
		public static UI_NpcHealthPanel CreateInstance()
		{
			return (UI_NpcHealthPanel)UIPackage.CreateObject("InGame", "NpcHealthPanel");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n125 = (GImage)GetChildAt(0);
			m_n124 = (GImage)GetChildAt(1);
			// The two lists at indices 2 and 3 share a type, so their order in the package decides
			// which field gets which list, and no cast would catch a swap.
			m_n120 = (GList)GetChildAt(2);
			m_n121 = (GList)GetChildAt(3);
			m_n122 = (UI_NormalProgressBar)GetChildAt(4);
			m_n126 = (GTextField)GetChildAt(5);
			m_n127 = (GTextField)GetChildAt(6);
		}
	}
}
