/*
 * Wraps the AtkTarget button. ConstructFromXML binds one controller, three children and one
 * transition by index, after the base class has parsed the XML.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_AtkTarget : FairyGUI.GButton
	{
		public const string URL = "ui://0xrxw6g7f045n5";

		public static UI_AtkTarget CreateInstance()
		{
			return (UI_AtkTarget)FairyGUI.UIPackage.CreateObject("InGame","AtkTarget");
		}

		public FairyGUI.Controller m_State;
		public FairyGUI.GImage m_n3;
		public FairyGUI.GImage m_n7;
		public UI_GongNameLableBak m_title;
		public FairyGUI.Transition m_t0;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_State = GetControllerAt(0);
			m_n3 = (FairyGUI.GImage)GetChildAt(0);
			m_n7 = (FairyGUI.GImage)GetChildAt(1);
			// This cast succeeds only if the package creates child 2 as UI_GongNameLableBak.
			m_title = (UI_GongNameLableBak)GetChildAt(2);
			// Transitions have a list of their own, so this index 0 is unrelated to child 0.
			m_t0 = GetTransitionAt(0);
		}
	}
}
