/*
 * Wraps the Bnt_Stuff button. After the base build it binds two controllers and seven children by
 * index.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_Stuff : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7qah594";

		public static UI_Bnt_Stuff CreateInstance()
		{
			return (UI_Bnt_Stuff)FairyGUI.UIPackage.CreateObject("InGame","Bnt_Stuff");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_Mode;
		public FairyGUI.GImage m_n28;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GTextField m_count;
		public UI_FiveForceFlag m_Fouls;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GImage m_n33;
		public FairyGUI.GList m_n16;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_Mode = GetControllerAt(1);
			m_n28 = (FairyGUI.GImage)GetChildAt(0);
			m_icon = (FairyGUI.GLoader)GetChildAt(1);
			m_count = (FairyGUI.GTextField)GetChildAt(2);
			// Child 3 must be created as UI_FiveForceFlag for this cast to succeed. Both m_count
			// and m_title are text fields, told apart only by index 2 versus 4.
			m_Fouls = (UI_FiveForceFlag)GetChildAt(3);
			m_title = (FairyGUI.GTextField)GetChildAt(4);
			m_n33 = (FairyGUI.GImage)GetChildAt(5);
			m_n16 = (FairyGUI.GList)GetChildAt(6);
		}
	}
}
