/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A typed view of the Panel_TimePlan component: a text field, a list and two UI_FavourSlider2
	/// children, at indices 0 to 3.
	/// </summary>
	public class UI_Panel_TimePlan : GComponent
	{
		public GTextField m_n28;
		public GList m_n25;
		public UI_FavourSlider2 m_n26;
		public UI_FavourSlider2 m_n27;

		public const string URL = "ui://0xrxw6g7hc2547";

		public static UI_Panel_TimePlan CreateInstance()
		{
			return (UI_Panel_TimePlan)UIPackage.CreateObject("InGame","Panel_TimePlan");
		}

		/// <summary>
		/// The base call must run first. m_n26 and m_n27 share a type, so only their positions 2
		/// and 3 tell them apart.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n28 = (GTextField)GetChildAt(0);
			m_n25 = (GList)GetChildAt(1);
			m_n26 = (UI_FavourSlider2)GetChildAt(2);
			m_n27 = (UI_FavourSlider2)GetChildAt(3);
		}
	}
}
