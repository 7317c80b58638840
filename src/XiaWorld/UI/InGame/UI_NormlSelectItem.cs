/*
 * Wraps the InGame NormlSelectItem button: ConstructFromXML stores one controller and six
 * children, among them an icon loader and a UI_FiveForceFlag. Its first five children match
 * UI_NormlSelectItemNoBG index by index.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NormlSelectItem : GButton
	{
		public Controller m_button;
		public GImage m_n196;
		public GLoader m_icon;
		public GImage m_n195;
		public GTextField m_title;
		public UI_FiveForceFlag m_element;
		public GImage m_n198;
		public const string URL = "ui://0xrxw6g7fevgbd";
		
		public UI_NormlSelectItem()
		{
			
		}
		
		public static UI_NormlSelectItem CreateInstance()
		{
			return (UI_NormlSelectItem)UIPackage.CreateObject("InGame", "NormlSelectItem");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			m_n196 = (GImage)GetChildAt(0);
			m_icon = (GLoader)GetChildAt(1);
			m_n195 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
			m_element = (UI_FiveForceFlag)GetChildAt(4);
			// Child 5 is the one element missing from UI_NormlSelectItemNoBG.
			m_n198 = (GImage)GetChildAt(5);
		}
	}
}
