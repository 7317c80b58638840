/*
 * Binds the InGame package's WindowBrokenNeck component to typed fields, so other code can reach
 * its parts without looking them up by name. CreateInstance builds the component from the package,
 * and the FairyGUI construction pass then calls ConstructFromXML, which fills each public field
 * from the built display list. Every field stays null until that pass has run, so callers should
 * read fields only after the instance exists. The class exposes three controllers and thirty-nine
 * children, and each one is picked by its position.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowBrokenNeck : GComponent
	{
		/// <summary>
		/// Asks the package for the component named WindowBrokenNeck and casts the result; the cast
		/// throws InvalidCastException if the package returns an object of another type.
		/// </summary>
		public static UI_WindowBrokenNeck CreateInstance()
		{
			return (UI_WindowBrokenNeck)UIPackage.CreateObject("InGame", "WindowBrokenNeck");
		}

		/// <summary>
		/// Runs the base construction first, because the following lookups read the controllers and
		/// children that the base builds from the XML; the index lookups would fail without it.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Controllers and children are fetched by index, so these numbers must match the
			// component's order in the package. If an element is inserted or moved there, a field
			// gets the wrong object or a cast throws.
			this.m_Mode = base.GetControllerAt(0);
			this.m_Select = base.GetControllerAt(1);
			this.m_A = base.GetControllerAt(2);
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_neckname = (GTextField)base.GetChildAt(1);
			this.m_element = (UI_FiveForceFlag)base.GetChildAt(2);
			this.m_n214 = (GImage)base.GetChildAt(3);
			this.m_n207 = (GImage)base.GetChildAt(4);
			this.m_n153 = (GTextField)base.GetChildAt(5);
			this.m_n189 = (GTextField)base.GetChildAt(6);
			this.m_ps = (GList)base.GetChildAt(7);
			this.m_n159 = (GGroup)base.GetChildAt(8);
			this.m_n211 = (GImage)base.GetChildAt(9);
			this.m_n148 = (GTextField)base.GetChildAt(10);
			this.m_n161 = (GImage)base.GetChildAt(11);
			this.m_itemcost = (GList)base.GetChildAt(12);
			this.m_NeedItem = (GGroup)base.GetChildAt(13);
			this.m_n160 = (GImage)base.GetChildAt(14);
			this.m_n147 = (GTextField)base.GetChildAt(15);
			this.m_n162 = (GImage)base.GetChildAt(16);
			// Several children are custom component classes such as UI_RichText and
			// UI_FiveForceFlag; each cast holds only if the package built that child as that
			// class.
			this.m_rescost = (UI_RichText)base.GetChildAt(17);
			this.m_NeedRes = (GGroup)base.GetChildAt(18);
			this.m_n167 = (GImage)base.GetChildAt(19);
			this.m_n175 = (UI_RichText)base.GetChildAt(20);
			this.m_neckdesc = (GGroup)base.GetChildAt(21);
			this.m_n187 = (UI_RichText)base.GetChildAt(22);
			this.m_descG = (GGroup)base.GetChildAt(23);
			this.m_cancel = (UI_Button)base.GetChildAt(24);
			this.m_n209 = (GImage)base.GetChildAt(25);
			this.m_keyps = (GList)base.GetChildAt(26);
			this.m_n190 = (GTextField)base.GetChildAt(27);
			this.m_select = (GGroup)base.GetChildAt(28);
			this.m_n145 = (UI_Button)base.GetChildAt(29);
			this.m_time = (GTextField)base.GetChildAt(30);
			this.m_n212 = (GGroup)base.GetChildAt(31);
			this.m_n215 = (GImage)base.GetChildAt(32);
			this.m_n216 = (GTextField)base.GetChildAt(33);
			this.m_cloudelement = (UI_FiveForceFlag)base.GetChildAt(34);
			this.m_n217 = (GGroup)base.GetChildAt(35);
			this.m_n222 = (UI_ElementProgressBar)base.GetChildAt(36);
			this.m_n223 = (UI_MainMenuBnt)base.GetChildAt(37);
			this.m_n226 = (UI_GodCount)base.GetChildAt(38);
		}

		public const string URL = "ui://0xrxw6g7jr2h3l";

		public Controller m_Mode;

		public Controller m_Select;

		public Controller m_A;

		public UI_WindowFrame m_frame;

		public GTextField m_neckname;

		public UI_FiveForceFlag m_element;

		public GImage m_n214;

		public GImage m_n207;

		public GTextField m_n153;

		public GTextField m_n189;

		public GList m_ps;

		public GGroup m_n159;

		public GImage m_n211;

		public GTextField m_n148;

		public GImage m_n161;

		public GList m_itemcost;

		public GGroup m_NeedItem;

		public GImage m_n160;

		public GTextField m_n147;

		public GImage m_n162;

		public UI_RichText m_rescost;

		public GGroup m_NeedRes;

		public GImage m_n167;

		public UI_RichText m_n175;

		public GGroup m_neckdesc;

		public UI_RichText m_n187;

		public GGroup m_descG;

		public UI_Button m_cancel;

		public GImage m_n209;

		public GList m_keyps;

		public GTextField m_n190;

		public GGroup m_select;

		public UI_Button m_n145;

		public GTextField m_time;

		public GGroup m_n212;

		public GImage m_n215;

		public GTextField m_n216;

		public UI_FiveForceFlag m_cloudelement;

		public GGroup m_n217;

		public UI_ElementProgressBar m_n222;

		public UI_MainMenuBnt m_n223;

		public UI_GodCount m_n226;
	}
}
