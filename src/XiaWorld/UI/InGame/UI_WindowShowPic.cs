using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WindowShowPic, a full-screen picture that closes on a click.
	/// </summary>
	public class UI_WindowShowPic : GComponent
	{
		public const string URL = "ui://0xrxw6g7rxjda0";

		public static UI_WindowShowPic CreateInstance()
		{
			return (UI_WindowShowPic)UIPackage.CreateObject("InGame", "WindowShowPic");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
		}
	}
}
