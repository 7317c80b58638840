/*
 * Binds the InGame WindowCloseButton, a GButton, and exposes its single controller and its icon
 * loader once the base construction has run.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowCloseButton : GButton
	{
		public static UI_WindowCloseButton CreateInstance()
		{
			return (UI_WindowCloseButton)UIPackage.CreateObject("InGame", "WindowCloseButton");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Only controller 0 and child 0 are read, so the package must define at least one of
			// each.
			this.m_button = base.GetControllerAt(0);
			this.m_icon = (GLoader)base.GetChildAt(0);
		}

		public const string URL = "ui://0xrxw6g7hdhl9";

		public Controller m_button;

		public GLoader m_icon;
	}
}
