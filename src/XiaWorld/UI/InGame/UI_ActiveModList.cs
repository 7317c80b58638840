/*
 * Wraps the ActiveModList label. After the base build, the first three children are bound by
 * position as a frame component, an image and a list. Reordering them in the package makes these
 * casts throw InvalidCastException.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_ActiveModList : FairyGUI.GLabel
	{
		public const string URL = "ui://0xrxw6g7azeuovox";

		public static UI_ActiveModList CreateInstance()
		{
			return (UI_ActiveModList)FairyGUI.UIPackage.CreateObject("InGame","ActiveModList");
		}

		public UI_WindowFrame m_frame;
		public FairyGUI.GImage m_n5;
		public FairyGUI.GList m_modlist;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n5 = (FairyGUI.GImage)GetChildAt(1);
			m_modlist = (FairyGUI.GList)GetChildAt(2);
		}
	}
}
