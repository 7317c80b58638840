/*
 * Wraps the InGame ModUpBtn button, which UI_ModMainWindow uses twice, as m_good and m_bad.
 * ConstructFromXML stores two controllers, two images and one transition by index.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_ModUpBtn : GButton
	{
		public Controller m_button;
		public Controller m_Mode;
		public GImage m_n96;
		public GImage m_n97;
		public Transition m_Update;
		public const string URL = "ui://0xrxw6g7n819mp";
		
		public UI_ModUpBtn()
		{
			
		}
		
		public static UI_ModUpBtn CreateInstance()
		{
			return (UI_ModUpBtn)UIPackage.CreateObject("InGame", "ModUpBtn");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_button = GetControllerAt(0);
			m_Mode = GetControllerAt(1);
			m_n96 = (GImage)GetChildAt(0);
			m_n97 = (GImage)GetChildAt(1);
			m_Update = GetTransitionAt(0);
		}
	}
}
