/*
 * Wraps the InGame ModNpcInfo component: after the base build, ConstructFromXML casts child 0 to
 * UI_RichTextChainEnven and child 1 to GGraph, and throws if the package order differs.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModNpcInfo : GComponent
	{
		public UI_RichTextChainEnven m_title;
		public GGraph m_n98;
		public const string URL = "ui://0xrxw6g7q310ovow";
		
		public UI_ModNpcInfo()
		{
			
		}
		
		public static UI_ModNpcInfo CreateInstance()
		{
			return (UI_ModNpcInfo)UIPackage.CreateObject("InGame", "ModNpcInfo");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_title = (UI_RichTextChainEnven)GetChildAt(0);
			m_n98 = (GGraph)GetChildAt(1);
		}
	}
}
