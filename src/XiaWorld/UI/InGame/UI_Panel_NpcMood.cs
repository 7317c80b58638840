/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// A typed view of the Panel_NpcMood component: a UI_FavourSlider, a list, an image and a text
	/// field, bound to children 0 to 3.
	/// </summary>
	public class UI_Panel_NpcMood : GComponent
	{
		public UI_FavourSlider m_n76;
		public GList m_n77;
		public GImage m_n81;
		public GTextField m_n82;

		public const string URL = "ui://0xrxw6g7do0z3f";

		public static UI_Panel_NpcMood CreateInstance()
		{
			return (UI_Panel_NpcMood)UIPackage.CreateObject("InGame","Panel_NpcMood");
		}

		/// <summary>
		/// The base call must come first, since it creates the children read below.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n76 = (UI_FavourSlider)GetChildAt(0);
			m_n77 = (GList)GetChildAt(1);
			m_n81 = (GImage)GetChildAt(2);
			m_n82 = (GTextField)GetChildAt(3);
		}
	}
}
