/*
 * Wraps the InGame MsgIcon component: ConstructFromXML stores one controller and two image
 * children by position, so both casts depend on the child order in the package.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_MsgIcon : GComponent
	{
		public Controller m_Kind;
		public GImage m_icon;
		public GImage m_icon2;
		public const string URL = "ui://0xrxw6g7g6n17v";
		
		public UI_MsgIcon()
		{
			
		}
		
		public static UI_MsgIcon CreateInstance()
		{
			return (UI_MsgIcon)UIPackage.CreateObject("InGame", "MsgIcon");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_Kind = GetControllerAt(0);
			m_icon = (GImage)GetChildAt(0);
			m_icon2 = (GImage)GetChildAt(1);
		}
	}
}
