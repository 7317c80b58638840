/*
 * Wraps a progress-bar component from the InGame package with typed handles to its parts.
 * CreateInstance builds it by package and resource name, and ConstructFromXML reads its
 * controllers and children by position.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_StoriesSkillProgressBarDouble : GProgressBar
	{
		public Controller m_Ban;
		public Controller m_G;
		public Controller m_Color;
		public GLoader m_icon;
		public GImage m_n33;
		public GTextField m_text;
		public UI_ElementProgressBar m_globle;
		public UI_StoriesSkillSliderH m_level;
		public GRichTextField m_levelb;
		public UI_lovebtn m_love;
		public GImage m_n32;

		public const string URL = "ui://0xrxw6g7ibrenl";

		public static UI_StoriesSkillProgressBarDouble CreateInstance()
		{
			return (UI_StoriesSkillProgressBarDouble)UIPackage.CreateObject("InGame", "StoriesSkillProgressBarDouble");
		}

		public override void ConstructFromXML(XML xml)
		{
			// This call must come first, because the controllers and children read below exist
			// only after the base class has parsed the XML.
			base.ConstructFromXML(xml);

			m_Ban = GetControllerAt(0);
			m_G = GetControllerAt(1);
			m_Color = GetControllerAt(2);
			m_icon = (GLoader)GetChildAt(0);
			m_n33 = (GImage)GetChildAt(1);
			m_text = (GTextField)GetChildAt(2);
			m_globle = (UI_ElementProgressBar)GetChildAt(3);
			m_level = (UI_StoriesSkillSliderH)GetChildAt(4);
			m_levelb = (GRichTextField)GetChildAt(5);
			m_love = (UI_lovebtn)GetChildAt(6);
			m_n32 = (GImage)GetChildAt(7);
		}
	}
}
