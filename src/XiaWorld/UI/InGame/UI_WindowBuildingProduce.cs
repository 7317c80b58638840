/*
 * Wraps the InGame WindowBuildingProduce component, a GLabel subclass. After the base build it
 * stores the frame, two images and two GList children in fields by position.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowBuildingProduce : GLabel
	{
		public static UI_WindowBuildingProduce CreateInstance()
		{
			return (UI_WindowBuildingProduce)UIPackage.CreateObject("InGame", "WindowBuildingProduce");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Index 0 holds the frame, and the two lists sit at indexes 2 and 4 between the
			// images, so any reordering in the package shifts them.
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_n17 = (GImage)base.GetChildAt(1);
			this.m_SelectList = (GList)base.GetChildAt(2);
			this.m_n19 = (GImage)base.GetChildAt(3);
			this.m_Plist = (GList)base.GetChildAt(4);
		}

		public const string URL = "ui://0xrxw6g7hdhl1o";

		public UI_WindowFrame m_frame;

		public GImage m_n17;

		public GList m_SelectList;

		public GImage m_n19;

		public GList m_Plist;
	}
}
