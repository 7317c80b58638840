/*
 * Wraps the bnt_building button. It binds two controllers and eight children by position once the
 * base class has built them from XML, and casts child 3 to UI_FiveForceFlag.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_bnt_building : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7qah58y";

		public static UI_bnt_building CreateInstance()
		{
			return (UI_bnt_building)FairyGUI.UIPackage.CreateObject("InGame","bnt_building");
		}

		public FairyGUI.Controller m_button;
		public FairyGUI.Controller m_Need;
		public FairyGUI.GImage m_n86;
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GTextField m_title;
		public UI_FiveForceFlag m_Element;
		public FairyGUI.GImage m_n88;
		public FairyGUI.GTextField m_n89;
		public FairyGUI.GGroup m_n90;
		public FairyGUI.GImage m_wegame;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			// The second controller is read from the controller list, which is indexed separately
			// from the children below.
			m_Need = GetControllerAt(1);
			m_n86 = (FairyGUI.GImage)GetChildAt(0);
			m_icon = (FairyGUI.GLoader)GetChildAt(1);
			m_title = (FairyGUI.GTextField)GetChildAt(2);
			// This cast needs child 3 to be created as UI_FiveForceFlag. A plain component there
			// throws InvalidCastException.
			m_Element = (UI_FiveForceFlag)GetChildAt(3);
			m_n88 = (FairyGUI.GImage)GetChildAt(4);
			m_n89 = (FairyGUI.GTextField)GetChildAt(5);
			m_n90 = (FairyGUI.GGroup)GetChildAt(6);
			// m_wegame is the last child bound. Adding children before it in the package would
			// shift its index.
			m_wegame = (FairyGUI.GImage)GetChildAt(7);
		}
	}
}
