/*
 * Wraps the InGame NickItem component: ConstructFromXML stores one controller, an image and two
 * UI_BntNickItem children after the base build.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NickItem : GComponent
	{
		public Controller m_Dir;
		public GImage m_n83;
		public UI_BntNickItem m_right;
		public UI_BntNickItem m_left;
		public const string URL = "ui://0xrxw6g77xrwag";
		
		public UI_NickItem()
		{
			
		}
		
		public static UI_NickItem CreateInstance()
		{
			return (UI_NickItem)UIPackage.CreateObject("InGame", "NickItem");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_Dir = GetControllerAt(0);
			m_n83 = (GImage)GetChildAt(0);
			// Children 1 and 2 have the same type, so reordering them in the package would swap
			// m_right and m_left without any cast error.
			m_right = (UI_BntNickItem)GetChildAt(1);
			m_left = (UI_BntNickItem)GetChildAt(2);
		}
	}
}
