/*
 * Wraps the InGame NpcGenerate component: ConstructFromXML stores ten children and one transition
 * by index, including a UI_NpcPropertyPanel and a UI_NpcGenerateHead, whose own fields fill in
 * when FairyGUI constructs those children.
 */
namespace XiaWorld.UI.InGame
{
	using XiaWorld;
	using FairyGUI;
	using FairyGUI.Utils;
	
	public class UI_NpcGenerate : GComponent
	{
		public GImage m_n83;
		public UI_NpcPropertyPanel m_PropertyPanel;
		public GList m_n67;
		public GImage m_loading;
		public UI_EnterBnt m_entergame;
		public GTextField m_n80;
		public GImage m_n81;
		public GGroup m_NeedEPoint;
		public UI_NpcGenerateHead m_n84;
		public UI_EnterBnt m_back;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7gzi126";
		
		public UI_NpcGenerate()
		{
			
		}
		
		public static UI_NpcGenerate CreateInstance()
		{
			return (UI_NpcGenerate)UIPackage.CreateObject("InGame", "NpcGenerate");
		}
		
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n83 = (GImage)GetChildAt(0);
			m_PropertyPanel = (UI_NpcPropertyPanel)GetChildAt(1);
			m_n67 = (GList)GetChildAt(2);
			m_loading = (GImage)GetChildAt(3);
			// Children 4 and 9 are both UI_EnterBnt, so a swap in the package would swap
			// m_entergame and m_back without any cast error.
			m_entergame = (UI_EnterBnt)GetChildAt(4);
			m_n80 = (GTextField)GetChildAt(5);
			m_n81 = (GImage)GetChildAt(6);
			m_NeedEPoint = (GGroup)GetChildAt(7);
			m_n84 = (UI_NpcGenerateHead)GetChildAt(8);
			m_back = (UI_EnterBnt)GetChildAt(9);
			m_t0 = GetTransitionAt(0);
		}
	}
}
