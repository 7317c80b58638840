/*
 * Binds the two children of an input label by index after the base label parses its XML; if those
 * children were reordered, the casts would break.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_StoryInput : GLabel
	{
		public GImage m_desc;
		public GTextInput m_title;

		public const string URL = "ui://0xrxw6g79g33nh";

		public static UI_StoryInput CreateInstance()
		{
			return (UI_StoryInput)UIPackage.CreateObject("InGame", "StoryInput");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_desc = (GImage)GetChildAt(0);
			m_title = (GTextInput)GetChildAt(1);
		}
	}
}
