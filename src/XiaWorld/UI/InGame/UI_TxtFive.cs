/*
 * Wraps a button that binds only one part, the text field at child 0, once the base button has
 * parsed its XML.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TxtFive : GButton
	{
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7mgpdhe";

		public static UI_TxtFive CreateInstance()
		{
			return (UI_TxtFive)UIPackage.CreateObject("InGame", "TxtFive");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GTextField)GetChildAt(0);
		}
	}
}
