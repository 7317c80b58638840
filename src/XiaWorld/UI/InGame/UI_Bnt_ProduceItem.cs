/*
 * Wraps the Bnt_ProduceItem button, with four controllers and fifteen children bound by position
 * after base.ConstructFromXML. Several children are cast to other component classes in this
 * namespace. Each of those casts holds only while the package creates those slots as those
 * classes, and a reorder in the package breaks every cast after it.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_Bnt_ProduceItem : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7hdhl1q";

		public static UI_Bnt_ProduceItem CreateInstance()
		{
			return (UI_Bnt_ProduceItem)FairyGUI.UIPackage.CreateObject("InGame","Bnt_ProduceItem");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_SelectStuff;
		public FairyGUI.Controller m_Del;
		public FairyGUI.Controller m_Need;
		public FairyGUI.GImage m_n20;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GImage m_loading;
		public FairyGUI.GImage m_n21;
		public FairyGUI.GTextField m_title;
		public FairyGUI.GTextField m_count;
		public UI_Button_iconOnly m_Stuff;
		public FairyGUI.GImage m_n15;
		public FairyGUI.GTextField m_n16;
		public FairyGUI.GGroup m_n17;
		public FairyGUI.GGraph m_n18;
		public UI_FiveForceFlag m_Element;
		public UI_BuildingProduceBnt m_n14;
		public UI_BuildingProduceBnt m_Up;
		public UI_BuildingProduceLoop m_Loop;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// The four controllers are read in XML order, from a list kept apart from the
			// children.
			m_button = GetControllerAt(0);
			m_SelectStuff = GetControllerAt(1);
			m_Del = GetControllerAt(2);
			m_Need = GetControllerAt(3);
			m_n20 = (FairyGUI.GImage)GetChildAt(0);
			m_icon = (FairyGUI.GLoader)GetChildAt(1);
			m_loading = (FairyGUI.GImage)GetChildAt(2);
			m_n21 = (FairyGUI.GImage)GetChildAt(3);
			m_title = (FairyGUI.GTextField)GetChildAt(4);
			m_count = (FairyGUI.GTextField)GetChildAt(5);
			// Child 6 must be created as UI_Button_iconOnly for this cast to pass.
			m_Stuff = (UI_Button_iconOnly)GetChildAt(6);
			m_n15 = (FairyGUI.GImage)GetChildAt(7);
			m_n16 = (FairyGUI.GTextField)GetChildAt(8);
			m_n17 = (FairyGUI.GGroup)GetChildAt(9);
			m_n18 = (FairyGUI.GGraph)GetChildAt(10);
			m_Element = (UI_FiveForceFlag)GetChildAt(11);
			// m_n14 and m_Up are both UI_BuildingProduceBnt, told apart only by index 12 versus
			// 13. Swapping them in the package would not throw; it would silently exchange the two
			// fields.
			m_n14 = (UI_BuildingProduceBnt)GetChildAt(12);
			m_Up = (UI_BuildingProduceBnt)GetChildAt(13);
			m_Loop = (UI_BuildingProduceLoop)GetChildAt(14);
		}
	}
}
