using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WindowStorySelect, a story: its text and the choices under it.
	/// </summary>
	public class UI_WindowStorySelect : GComponent
	{
		public UI_WindowFrame m_frame;
		public GRichTextField m_desc;
		public GList m_list;
		public const string URL = "ui://0xrxw6g7nh2itc";

		public static UI_WindowStorySelect CreateInstance()
		{
			return (UI_WindowStorySelect)UIPackage.CreateObject("InGame", "WindowStorySelect");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_desc = (GRichTextField)GetChildAt(1);
			m_list = (GList)GetChildAt(2);
			// The lists' default items, which the package file would name.
			m_list.defaultItem = UI_NormlSelectItem.URL;
		}
	}
}
