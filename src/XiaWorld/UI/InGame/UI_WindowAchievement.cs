/*
 * Wraps a window label: GLabel builds from XML, then ConstructFromXML binds eighteen children by
 * index 0 to 17. They include a UI_WindowFrame, three lists, three UI_Button parts and a group.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowAchievement : GLabel
	{
		public UI_WindowFrame m_frame;
		public GImage m_n34;
		public GList m_n36;
		public UI_Button m_n37;
		public UI_Button m_n38;
		public GImage m_n35;
		public GList m_n32;
		public GImage m_n44;
		public GImage m_n47;
		public GList m_n48;
		public GImage m_n49;
		public GImage m_n50;
		public GGroup m_n51;
		public GImage m_n45;
		public GImage m_n42;
		public GImage m_n43;
		public GTextField m_n46;
		public UI_Button m_Refresh;

		public const string URL = "ui://0xrxw6g7ipulhr";

		public static UI_WindowAchievement CreateInstance()
		{
			return (UI_WindowAchievement)UIPackage.CreateObject("InGame", "WindowAchievement");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// This component reads no controllers or transitions, so every binding here is a child
			// index.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n34 = (GImage)GetChildAt(1);
			m_n36 = (GList)GetChildAt(2);
			m_n37 = (UI_Button)GetChildAt(3);
			m_n38 = (UI_Button)GetChildAt(4);
			m_n35 = (GImage)GetChildAt(5);
			m_n32 = (GList)GetChildAt(6);
			m_n44 = (GImage)GetChildAt(7);
			m_n47 = (GImage)GetChildAt(8);
			m_n48 = (GList)GetChildAt(9);
			m_n49 = (GImage)GetChildAt(10);
			m_n50 = (GImage)GetChildAt(11);
			// The group is an ordinary entry in the child list and takes index 12 like any other
			// object.
			m_n51 = (GGroup)GetChildAt(12);
			m_n45 = (GImage)GetChildAt(13);
			m_n42 = (GImage)GetChildAt(14);
			m_n43 = (GImage)GetChildAt(15);
			m_n46 = (GTextField)GetChildAt(16);
			// m_Refresh is the last of the three UI_Button children; the other two are at indices
			// 3 and 4.
			m_Refresh = (UI_Button)GetChildAt(17);
		}
	}
}
