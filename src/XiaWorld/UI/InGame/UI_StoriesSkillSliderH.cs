/*
 * Slider version of the same binding: ConstructFromXML takes one controller and three children by
 * position once the base slider has built them from XML.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_StoriesSkillSliderH : GSlider
	{
		public Controller m_Mode;
		public GImage m_n1;
		public GImage m_bar;
		public UI_Button_iconOnly m_grip;

		public const string URL = "ui://0xrxw6g7xi71nm";

		public static UI_StoriesSkillSliderH CreateInstance()
		{
			return (UI_StoriesSkillSliderH)UIPackage.CreateObject("InGame", "StoriesSkillSliderH");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GImage)GetChildAt(1);
			// This cast throws if the child at index 2 is not a UI_Button_iconOnly.
			m_grip = (UI_Button_iconOnly)GetChildAt(2);
		}
	}
}
