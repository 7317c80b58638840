/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds the small header message label. Its two children are bound by index.
	/// </summary>
	public class UI_Panel_HeadMsg : GLabel
	{
		public GImage m_n35;
		public GRichTextField m_title;

		public const string URL = "ui://0xrxw6g7qffm4v";

		public static UI_Panel_HeadMsg CreateInstance()
		{
			return (UI_Panel_HeadMsg)UIPackage.CreateObject("InGame","Panel_HeadMsg");
		}

		public override void ConstructFromXML(XML xml)
		{
			// The base call fills the children that GetChildAt reads next.
			base.ConstructFromXML(xml);

			m_n35 = (GImage)GetChildAt(0);
			m_title = (GRichTextField)GetChildAt(1);
		}
	}
}
