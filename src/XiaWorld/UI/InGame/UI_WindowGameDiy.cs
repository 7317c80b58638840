/*
 * Binds the InGame WindowGameDiy component to typed fields for the code that drives it.
 * CreateInstance builds it from the package, and ConstructFromXML reads one controller and
 * thirty-nine children by position after the base pass. The layout repeats one pattern three
 * times, for m_nandu, m_jiezou and m_pinlv: an image, a GList, a UI_GongNameLableBak, a
 * UI_NormalProgressBar_Diy, another image and a GGroup. It also holds a second UI_WindowFrame
 * besides m_frame.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowGameDiy : GComponent
	{
		public static UI_WindowGameDiy CreateInstance()
		{
			return (UI_WindowGameDiy)UIPackage.CreateObject("InGame", "WindowGameDiy");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			this.m_More = base.GetControllerAt(0);
			// Child 0 is a GGraph, so the frame comes second at index 1, unlike the other windows
			// here that keep their frame at index 0; this offset must stay in step with the
			// package.
			this.m_n185 = (GGraph)base.GetChildAt(0);
			this.m_frame = (UI_WindowFrame)base.GetChildAt(1);
			this.m_n119 = (GImage)base.GetChildAt(2);
			// Each of the three repeated blocks spans six indexes (2 to 7, 8 to 13 and 14 to 19),
			// so inserting an element inside one shifts every later field.
			this.m_nandu = (GList)base.GetChildAt(3);
			this.m_n127 = (UI_GongNameLableBak)base.GetChildAt(4);
			this.m_n131 = (UI_NormalProgressBar_Diy)base.GetChildAt(5);
			this.m_n149 = (GImage)base.GetChildAt(6);
			this.m_n134 = (GGroup)base.GetChildAt(7);
			this.m_n150 = (GImage)base.GetChildAt(8);
			this.m_jiezou = (GList)base.GetChildAt(9);
			this.m_n152 = (UI_GongNameLableBak)base.GetChildAt(10);
			this.m_n153 = (UI_NormalProgressBar_Diy)base.GetChildAt(11);
			this.m_n156 = (GImage)base.GetChildAt(12);
			this.m_n157 = (GGroup)base.GetChildAt(13);
			this.m_n158 = (GImage)base.GetChildAt(14);
			this.m_pinlv = (GList)base.GetChildAt(15);
			this.m_n160 = (UI_GongNameLableBak)base.GetChildAt(16);
			this.m_n161 = (UI_NormalProgressBar_Diy)base.GetChildAt(17);
			this.m_n164 = (GImage)base.GetChildAt(18);
			this.m_n165 = (GGroup)base.GetChildAt(19);
			this.m_n173 = (GImage)base.GetChildAt(20);
			this.m_n169 = (UI_Diy_item)base.GetChildAt(21);
			this.m_n171 = (UI_GongNameLableBak)base.GetChildAt(22);
			this.m_n172 = (UI_GongNameLableBak)base.GetChildAt(23);
			this.m_n35 = (UI_Checkbox)base.GetChildAt(24);
			this.m_n190 = (UI_BangInfoLable)base.GetChildAt(25);
			this.m_n188 = (UI_Button_iconOnly)base.GetChildAt(26);
			this.m_n174 = (GGroup)base.GetChildAt(27);
			this.m_n175 = (UI_Button)base.GetChildAt(28);
			this.m_n176 = (UI_Button)base.GetChildAt(29);
			// A second UI_WindowFrame sits at index 30, followed by a GList at 31 and a GGroup at
			// 32; m_n178 and m_frame are different objects.
			this.m_n178 = (UI_WindowFrame)base.GetChildAt(30);
			this.m_n182 = (GList)base.GetChildAt(31);
			this.m_n181 = (GGroup)base.GetChildAt(32);
			this.m_n183 = (UI_Button_iconOnly)base.GetChildAt(33);
			this.m_n186 = (UI_WndBnt)base.GetChildAt(34);
			this.m_n187 = (UI_WndBnt)base.GetChildAt(35);
			this.m_n191 = (GGroup)base.GetChildAt(36);
			// The tip at index 37 and the text field at 38 are the last children read; if the
			// package has fewer than 39 children, these lookups fail.
			this.m_tip = (UI_Tip)base.GetChildAt(37);
			this.m_n193 = (GTextField)base.GetChildAt(38);
		}

		public const string URL = "ui://0xrxw6g7fak9vnk";

		public Controller m_More;

		public GGraph m_n185;

		public UI_WindowFrame m_frame;

		public GImage m_n119;

		public GList m_nandu;

		public UI_GongNameLableBak m_n127;

		public UI_NormalProgressBar_Diy m_n131;

		public GImage m_n149;

		public GGroup m_n134;

		public GImage m_n150;

		public GList m_jiezou;

		public UI_GongNameLableBak m_n152;

		public UI_NormalProgressBar_Diy m_n153;

		public GImage m_n156;

		public GGroup m_n157;

		public GImage m_n158;

		public GList m_pinlv;

		public UI_GongNameLableBak m_n160;

		public UI_NormalProgressBar_Diy m_n161;

		public GImage m_n164;

		public GGroup m_n165;

		public GImage m_n173;

		public UI_Diy_item m_n169;

		public UI_GongNameLableBak m_n171;

		public UI_GongNameLableBak m_n172;

		public UI_Checkbox m_n35;

		public UI_BangInfoLable m_n190;

		public UI_Button_iconOnly m_n188;

		public GGroup m_n174;

		public UI_Button m_n175;

		public UI_Button m_n176;

		public UI_WindowFrame m_n178;

		public GList m_n182;

		public GGroup m_n181;

		public UI_Button_iconOnly m_n183;

		public UI_WndBnt m_n186;

		public UI_WndBnt m_n187;

		public GGroup m_n191;

		public UI_Tip m_tip;

		public GTextField m_n193;
	}
}
