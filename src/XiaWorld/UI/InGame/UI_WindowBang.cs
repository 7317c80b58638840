/*
 * Wraps a window label: once GLabel has parsed its XML, it binds the m_Page controller and eleven
 * children by index. Among the children are a UI_WindowFrame, three lists and two
 * UI_FeatureItem_Paint parts.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowBang : GLabel
	{
		public Controller m_Page;
		public UI_WindowFrame m_frame;
		public GImage m_n34;
		public GList m_n53;
		public GImage m_n65;
		public GImage m_n42;
		public GImage m_n43;
		public GList m_n57;
		public GImage m_n63;
		public UI_FeatureItem_Paint m_n58;
		public UI_FeatureItem_Paint m_n59;
		public GList m_n60;

		public const string URL = "ui://0xrxw6g7puw9jv";

		public static UI_WindowBang CreateInstance()
		{
			return (UI_WindowBang)UIPackage.CreateObject("InGame", "WindowBang");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Page = GetControllerAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n34 = (GImage)GetChildAt(1);
			m_n53 = (GList)GetChildAt(2);
			m_n65 = (GImage)GetChildAt(3);
			m_n42 = (GImage)GetChildAt(4);
			m_n43 = (GImage)GetChildAt(5);
			m_n57 = (GList)GetChildAt(6);
			m_n63 = (GImage)GetChildAt(7);
			// The two UI_FeatureItem_Paint children are bound at indices 8 and 9, so swapping them
			// in the editor would swap these fields without an error.
			m_n58 = (UI_FeatureItem_Paint)GetChildAt(8);
			m_n59 = (UI_FeatureItem_Paint)GetChildAt(9);
			m_n60 = (GList)GetChildAt(10);
		}
	}
}
