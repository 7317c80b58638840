/*
 * Binds the parts of a component that has no controllers: ConstructFromXML takes five children by
 * index and casts two of them to the custom types UI_time_inside and UI_MoonAndSun.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_TimePanel : GComponent
	{
		public GImage m_n40;
		public UI_time_inside m_n47;
		public GImage m_n49;
		public GImage m_n43;
		public UI_MoonAndSun m_ms;

		public const string URL = "ui://0xrxw6g7joca7x";

		public static UI_TimePanel CreateInstance()
		{
			return (UI_TimePanel)UIPackage.CreateObject("InGame", "TimePanel");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_n40 = (GImage)GetChildAt(0);
			// This cast succeeds only if the child at index 1 was created as a UI_time_inside
			// object.
			m_n47 = (UI_time_inside)GetChildAt(1);
			m_n49 = (GImage)GetChildAt(2);
			m_n43 = (GImage)GetChildAt(3);
			m_ms = (UI_MoonAndSun)GetChildAt(4);
		}
	}
}
