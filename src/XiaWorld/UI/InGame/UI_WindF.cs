/*
 * Wraps a component: it binds an image, a loader and a text field at child indices 0 to 2 after
 * the base has built itself from XML.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindF : GComponent
	{
		public GImage m_n39;
		public GLoader m_n43;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7xko6mb";

		public static UI_WindF CreateInstance()
		{
			return (UI_WindF)UIPackage.CreateObject("InGame", "WindF");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n39 = (GImage)GetChildAt(0);
			m_n43 = (GLoader)GetChildAt(1);
			m_title = (GTextField)GetChildAt(2);
		}
	}
}
