/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds the resource panel, which wraps a single list.
	/// </summary>
	public class UI_panel_Res : GComponent
	{
		public GList m_n76;

		public const string URL = "ui://0xrxw6g7j9ml97";

		public static UI_panel_Res CreateInstance()
		{
			return (UI_panel_Res)UIPackage.CreateObject("InGame","panel_Res");
		}

		public override void ConstructFromXML(XML xml)
		{
			// The base call must run before the list can be fetched at index 0.
			base.ConstructFromXML(xml);

			m_n76 = (GList)GetChildAt(0);
		}
	}
}
