/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A GComponent subclass that exposes the 13 children of the Panel_NpcFavour component as typed
	/// fields, bound by position when the component is built.
	/// </summary>
	public class UI_Panel_NpcFavour : GComponent
	{
		public GImage m_n131;
		public UI_FavourSlider m_n93;
		public GImage m_n114;
		public GImage m_n112;
		public GList m_n106;
		public GList m_n108;
		public GList m_n130;
		public GImage m_n128;
		public GTextField m_n129;
		public GGroup m_n132;
		public GImage m_n133;
		public GTextField m_n134;
		public GGroup m_n135;

		public const string URL = "ui://0xrxw6g7do0z3e";

		public static UI_Panel_NpcFavour CreateInstance()
		{
			return (UI_Panel_NpcFavour)UIPackage.CreateObject("InGame","Panel_NpcFavour");
		}

		/// <summary>
		/// Calls the base first so the children exist, then binds indices 0 through 12 in order.
		/// For example, m_n93 at index 1 must be a UI_FavourSlider, or the cast throws.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n131 = (GImage)GetChildAt(0);
			m_n93 = (UI_FavourSlider)GetChildAt(1);
			m_n114 = (GImage)GetChildAt(2);
			m_n112 = (GImage)GetChildAt(3);
			m_n106 = (GList)GetChildAt(4);
			m_n108 = (GList)GetChildAt(5);
			m_n130 = (GList)GetChildAt(6);
			m_n128 = (GImage)GetChildAt(7);
			m_n129 = (GTextField)GetChildAt(8);
			m_n132 = (GGroup)GetChildAt(9);
			m_n133 = (GImage)GetChildAt(10);
			m_n134 = (GTextField)GetChildAt(11);
			m_n135 = (GGroup)GetChildAt(12);
		}
	}
}
