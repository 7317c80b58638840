/*
 * Wraps the InGame NormlSelectItemNoBG button. ConstructFromXML casts the same five children, at
 * the same indices, as UI_NormlSelectItem, but leaves out that class's sixth image.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NormlSelectItemNoBG : GButton
	{
		public Controller m_button;
		public GImage m_n196;
		public GLoader m_icon;
		public GImage m_n195;
		public GTextField m_title;
		public UI_FiveForceFlag m_element;
		public const string URL = "ui://0xrxw6g7yfwmbo";
		
		public UI_NormlSelectItemNoBG()
		{
			
		}
		
		public static UI_NormlSelectItemNoBG CreateInstance()
		{
			return (UI_NormlSelectItemNoBG)UIPackage.CreateObject("InGame", "NormlSelectItemNoBG");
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
		}
	}
}
