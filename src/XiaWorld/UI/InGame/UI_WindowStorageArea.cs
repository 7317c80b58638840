using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WindowStorageArea, the kinds of items a storage area takes, one checkbox each.
	/// </summary>
	public class UI_WindowStorageArea : GComponent
	{
		public UI_WindowFrame m_frame;
		public UI_Checkbox m_all;
		public GList m_list;
		public const string URL = "ui://0xrxw6g7wiospq";

		public static UI_WindowStorageArea CreateInstance()
		{
			return (UI_WindowStorageArea)UIPackage.CreateObject("InGame", "WindowStorageArea");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_all = (UI_Checkbox)GetChildAt(1);
			m_list = (GList)GetChildAt(2);
			// The lists' default items, which the package file would name.
			m_list.defaultItem = UI_Item_Storage.URL;
		}
	}
}
