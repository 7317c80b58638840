/*
 * Wraps the InGame NpcGenerateHead component, which UI_NpcGenerate holds as m_n84;
 * ConstructFromXML stores its two image children by index.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NpcGenerateHead : GComponent
	{
		public GImage m_n84;
		public GImage m_n85;
		public const string URL = "ui://0xrxw6g7jnizji";
		
		public UI_NpcGenerateHead()
		{
			
		}
		
		public static UI_NpcGenerateHead CreateInstance()
		{
			return (UI_NpcGenerateHead)UIPackage.CreateObject("InGame", "NpcGenerateHead");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n84 = (GImage)GetChildAt(0);
			m_n85 = (GImage)GetChildAt(1);
		}
	}
}
