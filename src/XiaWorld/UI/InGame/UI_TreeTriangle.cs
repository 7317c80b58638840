/*
 * Wraps a small button: after GButton builds from XML, it binds its one controller and its single
 * child, a loader, by index.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TreeTriangle : GButton
	{
		public Controller m_button;
		public GLoader m_icon;

		public const string URL = "ui://0xrxw6g7j9ml9f";

		public static UI_TreeTriangle CreateInstance()
		{
			return (UI_TreeTriangle)UIPackage.CreateObject("InGame", "TreeTriangle");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_icon = (GLoader)GetChildAt(0);
		}
	}
}
