/*
 * Wraps BackStoriesGenerate, a plain GComponent rather than a button, binding four children by
 * position. Three of them are cast to component classes in this namespace, so the package must
 * create them as those classes or the casts throw.
 */
namespace XiaWorld.UI.InGame
{
	public class UI_BackStoriesGenerate : FairyGUI.GComponent
	{
		public const string URL = "ui://0xrxw6g7tifuvno";

		public static UI_BackStoriesGenerate CreateInstance()
		{
			return (UI_BackStoriesGenerate)FairyGUI.UIPackage.CreateObject("InGame","BackStoriesGenerate");
		}

		public UI_WindowFrame m_n160;
		public UI_CusList m_n159;
		public UI_StoriesPanel m_storiesPanel;
		public FairyGUI.GGroup m_BackStoriesGenerate;
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n160 = (UI_WindowFrame)GetChildAt(0);
			m_n159 = (UI_CusList)GetChildAt(1);
			m_storiesPanel = (UI_StoriesPanel)GetChildAt(2);
			m_BackStoriesGenerate = (FairyGUI.GGroup)GetChildAt(3);
		}
	}
}
