using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds NpcPropertyPanel, the npc's properties on the new-game page: model, name, five bases, skills, features and the works it can't do.
	/// </summary>
	public class UI_NpcPropertyPanel : GComponent
	{
		public Controller m_Mode;
		public GLoader m_mod;
		public GTextField m_name;
		public GTextField m_desc;
		public UI_Button_iconOnly m_n76;
		public UI_Button_iconOnly m_n78;
		public UI_Button_iconOnly m_n48;
		public UI_FiveBaseShow m_n80;
		public GList m_skills;
		public GList m_features;
		public GList m_cantdo;
		public Transition m_door;
		public const string URL = "ui://0xrxw6g7b6995f";

		public static UI_NpcPropertyPanel CreateInstance()
		{
			return (UI_NpcPropertyPanel)UIPackage.CreateObject("InGame", "NpcPropertyPanel");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_mod = (GLoader)GetChildAt(0);
			m_name = (GTextField)GetChildAt(1);
			m_desc = (GTextField)GetChildAt(2);
			m_n76 = (UI_Button_iconOnly)GetChildAt(3);
			m_n78 = (UI_Button_iconOnly)GetChildAt(4);
			m_n48 = (UI_Button_iconOnly)GetChildAt(5);
			m_n80 = (UI_FiveBaseShow)GetChildAt(6);
			m_skills = (GList)GetChildAt(7);
			m_features = (GList)GetChildAt(8);
			m_cantdo = (GList)GetChildAt(9);
			m_door = GetTransitionAt(0);
			// The lists' default items, which the package file would name.
			m_skills.defaultItem = UI_ItemTextOnly.URL;
			m_features.defaultItem = UI_FeatureItem.URL;
			m_cantdo.defaultItem = UI_NpcInfoListItem.URL;
		}
	}
}
