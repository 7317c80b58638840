/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A GLabel subclass that exposes the panel_Gong component's three controllers and 21 children
	/// as typed fields, all filled in by ConstructFromXML.
	/// </summary>
	public class UI_panel_Gong : GLabel
	{
		public Controller m_Mode;
		public Controller m_Select;
		/// <summary>
		/// The controller m_lock and the child m_lock_2 are separate objects. One comes from the
		/// controller list and the other from the child list at index 14.
		/// </summary>
		public Controller m_lock;
		public GImage m_n3;
		public UI_BntGongTitle m_n0;
		public GTextField m_title;
		public UI_FiveForceFlag m_element;
		public GTextField m_n36;
		public UI_FiveBaseShow m_n4;
		public GGraph m_FiveBaseUnder;
		public GGraph m_FiveBaseNpc;
		public GGroup m_n12;
		public GTextField m_desc;
		public GImage m_n16;
		public GList m_stages;
		public GImage m_n38;
		public UI_GongNameLableBak m_n41;
		public UI_GongNameLableBak m_lock_2;
		public UI_GongNameLableBak m_n44;
		public UI_Button m_n39;
		public GImage m_n46;
		public UI_GongNameLableBak m_n40;
		public GTextField m_n47;
		public GGroup m_n48;

		public const string URL = "ui://0xrxw6g77xkaay";

		public static UI_panel_Gong CreateInstance()
		{
			return (UI_panel_Gong)UIPackage.CreateObject("InGame","panel_Gong");
		}

		/// <summary>
		/// Calls the base first, then binds controllers 0 to 2 and children 0 to 20 by position. A
		/// child of the wrong type at any index makes its cast throw.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_Select = GetControllerAt(1);
			m_lock = GetControllerAt(2);
			m_n3 = (GImage)GetChildAt(0);
			m_n0 = (UI_BntGongTitle)GetChildAt(1);
			m_title = (GTextField)GetChildAt(2);
			m_element = (UI_FiveForceFlag)GetChildAt(3);
			m_n36 = (GTextField)GetChildAt(4);
			m_n4 = (UI_FiveBaseShow)GetChildAt(5);
			m_FiveBaseUnder = (GGraph)GetChildAt(6);
			m_FiveBaseNpc = (GGraph)GetChildAt(7);
			m_n12 = (GGroup)GetChildAt(8);
			m_desc = (GTextField)GetChildAt(9);
			m_n16 = (GImage)GetChildAt(10);
			m_stages = (GList)GetChildAt(11);
			m_n38 = (GImage)GetChildAt(12);
			// Four UI_GongNameLableBak children sit at indices 13, 14, 15 and 18. Because they
			// share a type, a reordered child list would bind the wrong one without any cast
			// error.
			m_n41 = (UI_GongNameLableBak)GetChildAt(13);
			m_lock_2 = (UI_GongNameLableBak)GetChildAt(14);
			m_n44 = (UI_GongNameLableBak)GetChildAt(15);
			m_n39 = (UI_Button)GetChildAt(16);
			m_n46 = (GImage)GetChildAt(17);
			m_n40 = (UI_GongNameLableBak)GetChildAt(18);
			m_n47 = (GTextField)GetChildAt(19);
			m_n48 = (GGroup)GetChildAt(20);
		}
	}
}
