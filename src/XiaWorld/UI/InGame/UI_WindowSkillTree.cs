using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WindowSkillTree: the tree rows, the work skills and the equipped skills.
	/// </summary>
	public class UI_WindowSkillTree : GComponent
	{
		public UI_WindowFrame m_frame;
		public GList m_tree;
		public GList m_workskill;
		public GList m_equptskill;
		public GTextField m_n155;
		public const string URL = "ui://0xrxw6g72mbm2w";

		public static UI_WindowSkillTree CreateInstance()
		{
			return (UI_WindowSkillTree)UIPackage.CreateObject("InGame", "WindowSkillTree");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_tree = (GList)GetChildAt(1);
			m_workskill = (GList)GetChildAt(2);
			m_equptskill = (GList)GetChildAt(3);
			m_n155 = (GTextField)GetChildAt(4);
			// The lists' default items, which the package file would name.
			m_tree.defaultItem = UI_SkillTreeRow.URL;
			m_workskill.defaultItem = UI_BntSkillTree.URL;
			m_equptskill.defaultItem = UI_BntSkillTree.URL;
		}
	}
}
