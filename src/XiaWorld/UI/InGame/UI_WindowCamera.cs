/*
 * Wraps the InGame WindowCamera component. Once the base pass has built it, the class stores its
 * frame, one checkbox, two buttons and two combo boxes in fields by child index.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowCamera : GComponent
	{
		public static UI_WindowCamera CreateInstance()
		{
			return (UI_WindowCamera)UIPackage.CreateObject("InGame", "WindowCamera");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_n126 = (UI_Checkbox)base.GetChildAt(1);
			this.m_n130 = (UI_Button)base.GetChildAt(2);
			this.m_n131 = (UI_Button)base.GetChildAt(3);
			// The combo box fields are filled out of numeric order, m_n133 from index 4 and m_n132
			// from index 5, because the index follows display order and not the number in the
			// field's name.
			this.m_n133 = (UI_ComboBox)base.GetChildAt(4);
			this.m_n132 = (UI_ComboBox)base.GetChildAt(5);
		}

		public const string URL = "ui://0xrxw6g77kkhkj";

		public UI_WindowFrame m_frame;

		public UI_Checkbox m_n126;

		public UI_Button m_n130;

		public UI_Button m_n131;

		public UI_ComboBox m_n133;

		public UI_ComboBox m_n132;
	}
}
