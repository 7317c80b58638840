/*
 * Only one part of this component is bound, the rich-text field at child 0, and it is set after
 * the base has built the component from XML.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_Tip_Mouse : GComponent
	{
		public GRichTextField m_title;

		public const string URL = "ui://0xrxw6g7rvsk4r";

		public static UI_Tip_Mouse CreateInstance()
		{
			return (UI_Tip_Mouse)UIPackage.CreateObject("InGame", "Tip_Mouse");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (GRichTextField)GetChildAt(0);
		}
	}
}
