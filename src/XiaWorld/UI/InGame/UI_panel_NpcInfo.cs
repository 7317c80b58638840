/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A GComponent subclass exposing the 24 children of panel_NpcInfo as typed fields, all null
	/// until ConstructFromXML runs.
	/// </summary>
	public class UI_panel_NpcInfo : GComponent
	{
		/// <summary>
		/// Most children come in pairs of a UI_NpcInfoLable followed by a GTextField, at indices
		/// 0-1, 2-3, 4-5 and 10 through 23. Indices 6 to 9 break the pattern with a
		/// UI_FiveBaseShow, two lists and an image.
		/// </summary>
		public UI_NpcInfoLable m_n81;
		public GTextField m_n84;
		public UI_NpcInfoLable m_n85;
		public GTextField m_n86;
		public UI_NpcInfoLable m_n87;
		public GTextField m_n88;
		public UI_FiveBaseShow m_n89;
		public GList m_n98;
		public GList m_n99;
		public GImage m_n100;
		public UI_NpcInfoLable m_n101;
		public GTextField m_n102;
		public UI_NpcInfoLable m_n116;
		public GTextField m_n117;
		public UI_NpcInfoLable m_n119;
		public GTextField m_n120;
		public UI_NpcInfoLable m_n122;
		public GTextField m_n123;
		public UI_NpcInfoLable m_n125;
		public GTextField m_n126;
		public UI_NpcInfoLable m_n128;
		public GTextField m_n129;
		public UI_NpcInfoLable m_n131;
		public GTextField m_n132;

		public const string URL = "ui://0xrxw6g7lfk7a9";

		public static UI_panel_NpcInfo CreateInstance()
		{
			return (UI_panel_NpcInfo)UIPackage.CreateObject("InGame","panel_NpcInfo");
		}

		/// <summary>
		/// After the base call, binds children 0 to 23 in order. A child of another type at any
		/// index makes its cast throw InvalidCastException, but two swapped labels of the same type
		/// would pass unnoticed.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n81 = (UI_NpcInfoLable)GetChildAt(0);
			m_n84 = (GTextField)GetChildAt(1);
			m_n85 = (UI_NpcInfoLable)GetChildAt(2);
			m_n86 = (GTextField)GetChildAt(3);
			m_n87 = (UI_NpcInfoLable)GetChildAt(4);
			m_n88 = (GTextField)GetChildAt(5);
			m_n89 = (UI_FiveBaseShow)GetChildAt(6);
			m_n98 = (GList)GetChildAt(7);
			m_n99 = (GList)GetChildAt(8);
			m_n100 = (GImage)GetChildAt(9);
			m_n101 = (UI_NpcInfoLable)GetChildAt(10);
			m_n102 = (GTextField)GetChildAt(11);
			m_n116 = (UI_NpcInfoLable)GetChildAt(12);
			m_n117 = (GTextField)GetChildAt(13);
			m_n119 = (UI_NpcInfoLable)GetChildAt(14);
			m_n120 = (GTextField)GetChildAt(15);
			m_n122 = (UI_NpcInfoLable)GetChildAt(16);
			m_n123 = (GTextField)GetChildAt(17);
			m_n125 = (UI_NpcInfoLable)GetChildAt(18);
			m_n126 = (GTextField)GetChildAt(19);
			m_n128 = (UI_NpcInfoLable)GetChildAt(20);
			m_n129 = (GTextField)GetChildAt(21);
			m_n131 = (UI_NpcInfoLable)GetChildAt(22);
			m_n132 = (GTextField)GetChildAt(23);
		}
	}
}
