/*
 * Wraps the Bnt_EquipItem button, binding one controller and five children by position after the
 * base build.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_EquipItem : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7k0zi4c";

		public static UI_Bnt_EquipItem CreateInstance()
		{
			return (UI_Bnt_EquipItem)FairyGUI.UIPackage.CreateObject("InGame","Bnt_EquipItem");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n1;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GImage m_loading;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GImage m_n21;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n1 = (FairyGUI.GImage)GetChildAt(0);
			m_title = (FairyGUI.GTextField)GetChildAt(1);
			// m_loading is cast as a plain image and m_icon as a loader. Swapping their order in
			// the package makes both casts throw.
			m_loading = (FairyGUI.GImage)GetChildAt(2);
			m_icon = (FairyGUI.GLoader)GetChildAt(3);
			m_n21 = (FairyGUI.GImage)GetChildAt(4);
		}
	}
}
