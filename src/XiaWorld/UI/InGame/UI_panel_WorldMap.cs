/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds the world map panel, whose only child is the map component.
	/// </summary>
	public class UI_panel_WorldMap : GComponent
	{
		public UI_map m_n46;

		public const string URL = "ui://0xrxw6g7md4p4e";

		public static UI_panel_WorldMap CreateInstance()
		{
			return (UI_panel_WorldMap)UIPackage.CreateObject("InGame","panel_WorldMap");
		}

		public override void ConstructFromXML(XML xml)
		{
			// The base call must run before the map is fetched at index 0.
			base.ConstructFromXML(xml);

			m_n46 = (UI_map)GetChildAt(0);
		}
	}
}
