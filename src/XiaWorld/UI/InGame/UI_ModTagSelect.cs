/*
 * Wraps the InGame ModTagSelect label: ConstructFromXML stores its UI_ModCreatCheckbox child at
 * index 0 and its text field at index 1, and the casts throw if the package order changes.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModTagSelect : GLabel
	{
		public UI_ModCreatCheckbox m_n180;
		public GTextField m_title;
		public const string URL = "ui://0xrxw6g7eqkqn0";
		
		public UI_ModTagSelect()
		{
			
		}
		
		public static UI_ModTagSelect CreateInstance()
		{
			return (UI_ModTagSelect)UIPackage.CreateObject("InGame", "ModTagSelect");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n180 = (UI_ModCreatCheckbox)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
		}
	}
}
