/*
 * Wraps the BangInfoLable label, binding an image at child 0 and a text field at child 1 once the
 * base class has built them.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_BangInfoLable : FairyGUI.GLabel
	{
		public const string URL = "ui://0xrxw6g7kufsk0";

		public static UI_BangInfoLable CreateInstance()
		{
			return (UI_BangInfoLable)FairyGUI.UIPackage.CreateObject("InGame","BangInfoLable");
		}

		public FairyGUI.GImage m_n82;
		public FairyGUI.GTextField m_title;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n82 = (FairyGUI.GImage)GetChildAt(0);
			m_title = (FairyGUI.GTextField)GetChildAt(1);
		}
	}
}
