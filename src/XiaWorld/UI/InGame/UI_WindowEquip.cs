/*
 * Binds the InGame WindowEquip label, whose children are mostly UI_Bnt_EquipItem slots, to typed
 * fields. CreateInstance builds it from the package, and ConstructFromXML reads one controller and
 * thirty-one children by position after the base pass. Six of the slots, m_fu1 to m_fu6, are each
 * paired with a checkbox at the next child index. Code that uses the slots must wait until
 * construction has finished, since every field starts out null.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowEquip : GLabel
	{
		public static UI_WindowEquip CreateInstance()
		{
			return (UI_WindowEquip)UIPackage.CreateObject("InGame", "WindowEquip");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			this.m_Mode = base.GetControllerAt(0);
			this.m_frame = (UI_WindowFrame)base.GetChildAt(0);
			this.m_n128 = (GImage)base.GetChildAt(1);
			// Child 2 is a GLoader and not an equip slot; it sits between the background image and
			// the first slots.
			this.m_mod = (GLoader)base.GetChildAt(2);
			this.m_hat = (UI_Bnt_EquipItem)base.GetChildAt(3);
			this.m_FlyFabao = (UI_Bnt_EquipItem)base.GetChildAt(4);
			this.m_treasure1 = (UI_Bnt_EquipItem)base.GetChildAt(5);
			this.m_treasure2 = (UI_Bnt_EquipItem)base.GetChildAt(6);
			this.m_n87 = (GList)base.GetChildAt(7);
			this.m_n97 = (UI_Checkbox)base.GetChildAt(8);
			this.m_clothes = (UI_Bnt_EquipItem)base.GetChildAt(9);
			this.m_trousers = (UI_Bnt_EquipItem)base.GetChildAt(10);
			this.m_Weapon = (UI_Bnt_EquipItem)base.GetChildAt(11);
			this.m_AtkFabao = (UI_Bnt_EquipItem)base.GetChildAt(12);
			this.m_miji = (UI_Bnt_EquipItem)base.GetChildAt(13);
			// The numbered fields are not read in numeric order. The sequence runs 1, 4, 2, 5, 3,
			// 6, following display order, and each item is followed by its checkbox: fu1 at 14 and
			// fu1_a at 15, fu4 at 16 and fu4_a at 17, and so on.
			this.m_fu1 = (UI_Bnt_EquipItem)base.GetChildAt(14);
			this.m_fu1_a = (UI_Checkbox)base.GetChildAt(15);
			this.m_fu4 = (UI_Bnt_EquipItem)base.GetChildAt(16);
			this.m_fu4_a = (UI_Checkbox)base.GetChildAt(17);
			this.m_fu2 = (UI_Bnt_EquipItem)base.GetChildAt(18);
			this.m_fu2_a = (UI_Checkbox)base.GetChildAt(19);
			this.m_fu5 = (UI_Bnt_EquipItem)base.GetChildAt(20);
			this.m_fu5_a = (UI_Checkbox)base.GetChildAt(21);
			this.m_fu3 = (UI_Bnt_EquipItem)base.GetChildAt(22);
			this.m_fu3_a = (UI_Checkbox)base.GetChildAt(23);
			this.m_fu6 = (UI_Bnt_EquipItem)base.GetChildAt(24);
			this.m_fu6_a = (UI_Checkbox)base.GetChildAt(25);
			// The extra m_AtkFabao slots 2 to 6 take the last five indexes, 26 to 30, and are
			// separate from m_AtkFabao at index 12.
			this.m_AtkFabao2 = (UI_Bnt_EquipItem)base.GetChildAt(26);
			this.m_AtkFabao3 = (UI_Bnt_EquipItem)base.GetChildAt(27);
			this.m_AtkFabao4 = (UI_Bnt_EquipItem)base.GetChildAt(28);
			this.m_AtkFabao5 = (UI_Bnt_EquipItem)base.GetChildAt(29);
			this.m_AtkFabao6 = (UI_Bnt_EquipItem)base.GetChildAt(30);
		}

		public const string URL = "ui://0xrxw6g7k0zi4b";

		public Controller m_Mode;

		public UI_WindowFrame m_frame;

		public GImage m_n128;

		public GLoader m_mod;

		public UI_Bnt_EquipItem m_hat;

		public UI_Bnt_EquipItem m_FlyFabao;

		public UI_Bnt_EquipItem m_treasure1;

		public UI_Bnt_EquipItem m_treasure2;

		public GList m_n87;

		public UI_Checkbox m_n97;

		public UI_Bnt_EquipItem m_clothes;

		public UI_Bnt_EquipItem m_trousers;

		public UI_Bnt_EquipItem m_Weapon;

		public UI_Bnt_EquipItem m_AtkFabao;

		public UI_Bnt_EquipItem m_miji;

		public UI_Bnt_EquipItem m_fu1;

		public UI_Checkbox m_fu1_a;

		public UI_Bnt_EquipItem m_fu4;

		public UI_Checkbox m_fu4_a;

		public UI_Bnt_EquipItem m_fu2;

		public UI_Checkbox m_fu2_a;

		public UI_Bnt_EquipItem m_fu5;

		public UI_Checkbox m_fu5_a;

		public UI_Bnt_EquipItem m_fu3;

		public UI_Checkbox m_fu3_a;

		public UI_Bnt_EquipItem m_fu6;

		public UI_Checkbox m_fu6_a;

		public UI_Bnt_EquipItem m_AtkFabao2;

		public UI_Bnt_EquipItem m_AtkFabao3;

		public UI_Bnt_EquipItem m_AtkFabao4;

		public UI_Bnt_EquipItem m_AtkFabao5;

		public UI_Bnt_EquipItem m_AtkFabao6;
	}
}
