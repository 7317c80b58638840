/*
 * The smallest wrapper in this set: after the base component parses its XML, it binds its one
 * image at child 0, and UI_TimePanel casts one of its own children to this type.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_time_inside : GComponent
	{
		public GImage m_n47;

		public const string URL = "ui://0xrxw6g7vaavfz";

		public static UI_time_inside CreateInstance()
		{
			return (UI_time_inside)UIPackage.CreateObject("InGame", "time_inside");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n47 = (GImage)GetChildAt(0);
		}
	}
}
