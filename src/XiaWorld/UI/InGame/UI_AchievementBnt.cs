/*
 * Wraps the AchievementBnt button from the InGame package in typed fields. CreateInstance asks the
 * package for that component and casts the result to this class. ConstructFromXML lets the base
 * class build the children from XML, then binds one controller and seven children by position.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_AchievementBnt : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7ipulht";

		public static UI_AchievementBnt CreateInstance()
		{
			return (UI_AchievementBnt)FairyGUI.UIPackage.CreateObject("InGame","AchievementBnt");
		}

		public FairyGUI.Controller m_Mode;
		public FairyGUI.GImage m_n196;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GImage m_n202;
		public FairyGUI.GImage m_jindu;
		public FairyGUI.GGroup m_n203;
		public FairyGUI.GImage m_n200;
		public FairyGUI.GTextField m_title;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Controllers sit in their own list, apart from the children, so controller index 0
			// and child index 0 name different objects.
			m_Mode = GetControllerAt(0);
			m_n196 = (FairyGUI.GImage)GetChildAt(0);
			m_icon = (FairyGUI.GLoader)GetChildAt(1);
			m_n202 = (FairyGUI.GImage)GetChildAt(2);
			m_jindu = (FairyGUI.GImage)GetChildAt(3);
			m_n203 = (FairyGUI.GGroup)GetChildAt(4);
			m_n200 = (FairyGUI.GImage)GetChildAt(5);
			m_title = (FairyGUI.GTextField)GetChildAt(6);
		}
	}
}
