/*
 * Wraps the InGame WindowEmpty label; after the base build it keeps the frame at child 0 and a
 * GRichTextField at child 1.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowEmpty : GLabel
	{
		public static UI_WindowEmpty CreateInstance()
		{
			return (UI_WindowEmpty)UIPackage.CreateObject("InGame", "WindowEmpty");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Both lookups need the base call above to have filled the child list first.
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_html = (GRichTextField)base.GetChildAt(1);
		}

		public const string URL = "ui://0xrxw6g7doa6ki";

		public UI_WindowFrame m_frame;

		public GRichTextField m_html;
	}
}
