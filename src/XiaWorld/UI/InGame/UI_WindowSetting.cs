/*
 * Creates the settings window from the InGame package. ConstructFromXML binds the 27 children in
 * package order to the frame, sliders, combo boxes, checkboxes and buttons; this component binds
 * no controllers. The fields stay null until that call has run.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Binds WindowSetting: the sliders, switches and choices of the settings window.
	/// </summary>
	public class UI_WindowSetting : GComponent
	{
		public UI_WindowFrame m_frame;
		public UI_SliderH m_save;
		public GTextField m_n111;
		public UI_SliderH m_BGM;
		public GTextField m_bgmtimetxt;
		public UI_SliderH m_music;
		public UI_SliderH m_voice;
		public UI_SliderH m_uiscale;
		public GImage m_n106;
		public UI_ComboBox m_n113;
		public UI_ComboBox m_n124;
		public UI_ComboBox m_n137;
		public UI_ComboBox m_n133;
		public UI_ComboBox m_n119;
		public UI_ComboBox m_n135;
		public UI_Checkbox m_n117;
		public UI_Checkbox m_n118;
		public UI_Checkbox m_n121;
		public UI_Checkbox m_n125;
		public UI_Checkbox m_n127;
		public UI_Checkbox m_n129;
		public UI_Checkbox m_n130;
		public UI_Checkbox m_n131;
		public GGroup m_n116;
		public GTextField m_n112;
		public UI_WndBnt m_n123;
		public UI_WndBnt m_n105;
		public const string URL = "ui://0xrxw6g7bstmly";

		public static UI_WindowSetting CreateInstance()
		{
			// The cast succeeds only if this item is registered with FairyGUI as a
			// UI_WindowSetting extension; otherwise it throws.
			return (UI_WindowSetting)UIPackage.CreateObject("InGame", "WindowSetting");
		}

		public override void ConstructFromXML(XML xml)
		{
			// Children exist only after the base call has built them from the XML.
			base.ConstructFromXML(xml);

			// Indices follow the child order in the package; a child moved there shifts every
			// later binding, and a type mismatch makes its cast throw.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_save = (UI_SliderH)GetChildAt(1);
			m_n111 = (GTextField)GetChildAt(2);
			m_BGM = (UI_SliderH)GetChildAt(3);
			m_bgmtimetxt = (GTextField)GetChildAt(4);
			m_music = (UI_SliderH)GetChildAt(5);
			m_voice = (UI_SliderH)GetChildAt(6);
			m_uiscale = (UI_SliderH)GetChildAt(7);
			m_n106 = (GImage)GetChildAt(8);
			m_n113 = (UI_ComboBox)GetChildAt(9);
			m_n124 = (UI_ComboBox)GetChildAt(10);
			m_n137 = (UI_ComboBox)GetChildAt(11);
			m_n133 = (UI_ComboBox)GetChildAt(12);
			m_n119 = (UI_ComboBox)GetChildAt(13);
			m_n135 = (UI_ComboBox)GetChildAt(14);
			m_n117 = (UI_Checkbox)GetChildAt(15);
			m_n118 = (UI_Checkbox)GetChildAt(16);
			m_n121 = (UI_Checkbox)GetChildAt(17);
			m_n125 = (UI_Checkbox)GetChildAt(18);
			m_n127 = (UI_Checkbox)GetChildAt(19);
			m_n129 = (UI_Checkbox)GetChildAt(20);
			m_n130 = (UI_Checkbox)GetChildAt(21);
			m_n131 = (UI_Checkbox)GetChildAt(22);
			m_n116 = (GGroup)GetChildAt(23);
			m_n112 = (GTextField)GetChildAt(24);
			m_n123 = (UI_WndBnt)GetChildAt(25);
			m_n105 = (UI_WndBnt)GetChildAt(26);
		}
	}
}
