/*
 * Wraps a tooltip label: after the base label builds from XML, it binds an image and a rich-text
 * title by child index.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_Tip : GLabel
	{
		public GImage m_n0;
		public GRichTextField m_title;

		public const string URL = "ui://0xrxw6g7hdhl1t";

		public static UI_Tip CreateInstance()
		{
			return (UI_Tip)UIPackage.CreateObject("InGame", "Tip");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n0 = (GImage)GetChildAt(0);
			m_title = (GRichTextField)GetChildAt(1);
		}
	}
}
