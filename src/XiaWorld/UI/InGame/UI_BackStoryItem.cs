/*
 * Wraps the BackStoryItem label. After the base build it binds one controller and two children by
 * index, so these fields stay null until ConstructFromXML runs.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_BackStoryItem : FairyGUI.GLabel
	{
		public const string URL = "ui://0xrxw6g7lfk7a6";

		public static UI_BackStoryItem CreateInstance()
		{
			return (UI_BackStoryItem)FairyGUI.UIPackage.CreateObject("InGame","BackStoryItem");
		}

		public FairyGUI.Controller m_Mode;
		public FairyGUI.GImage m_n19;
		public FairyGUI.GTextField m_title;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_n19 = (FairyGUI.GImage)GetChildAt(0);
			m_title = (FairyGUI.GTextField)GetChildAt(1);
		}
	}
}
