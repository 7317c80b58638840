/*
 * Wraps a component: once the base has parsed its XML, it binds one controller and two images by
 * their indices.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TreeLine : GComponent
	{
		public Controller m_Arraw;
		public GImage m_n17;
		public GImage m_n24;

		public const string URL = "ui://0xrxw6g7cfyni8";

		public static UI_TreeLine CreateInstance()
		{
			return (UI_TreeLine)UIPackage.CreateObject("InGame", "TreeLine");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Arraw = GetControllerAt(0);
			// Only their indices tell these two images apart.
			m_n17 = (GImage)GetChildAt(0);
			m_n24 = (GImage)GetChildAt(1);
		}
	}
}
