/*
 * Keeps the items an NPC has in each equipment slot and applies or removes their effects on the
 * NPC as items go in and out. Slots are stored by the int value of g_emEquipType, and emptied
 * slots keep their key with a null value. NormalWeapon is the fallback weapon: emptying the Weapon
 * slot puts it back, and GetEquip substitutes tools or it when the slot holds nothing better.
 * Talisman slots between _FuBegin and _FuEnd take effect only while listed in _FuThingActiveList,
 * which ActiveItemThing caps at three. Init must set the owner before equipping, and Step
 * recharges equipped fabao from the owner's ling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;

namespace XiaWorld
{
	public class NpcEquipData
	{
		/// <summary>
		/// What an EquipUpdate event reports as its last argument: 1 when an item is put in a slot
		/// (the number EquipItem passes), the B kinds when its effects start or stop, CloseEquip
		/// when the effects of an unequipped item are gone.
		/// </summary>
		public enum EquipUpdateType
		{
			None = 0,
			Equip = 1,
			AddEquipB = 2,
			CloseEquipB = 3,
			CloseEquip = 4,
		}

		public Npc me;
		/// <summary>
		/// Slot number to item; a null value marks a slot emptied by UnEquipItem.
		/// </summary>
		Dictionary<int, ItemThing> m_mapEquips = new Dictionary<int, ItemThing>();
		/// <summary>
		/// Slot numbers of talisman slots whose effects are applied; CloseItemthing removes effects
		/// only for slots listed here.
		/// </summary>
		List<int> _FuThingActiveList = new List<int>();
		public int AtkFabaoCount { get; private set; }
		public ItemThing NormalWeapon { get; private set; }


		public NpcEquipData()
		{
		}

		public void Init(Npc me)
		{
			this.me = me;
		}

		public bool CheackFuThingActive(int fu)
		{
			return _FuThingActiveList.Contains(fu);
		}

		/// <summary>
		/// Counts attack-fabao slots that hold an item; called after any change to those slots.
		/// </summary>
		void UpdateAtkFabaoCount()
		{
			AtkFabaoCount = 0;
			foreach (var type in GameDefine.AtkFabaoEquipTypes)
			{
				ItemThing item;
				m_mapEquips.TryGetValue((int)type, out item);
				if (item != null)
				{
					AtkFabaoCount++;
				}
			}
		}

		/// <summary>
		/// Picks a random map entry and returns null when it is the NormalWeapon; the value can
		/// also be null for an emptied slot.
		/// </summary>
		public ItemThing GetRandomEqupt()
		{
			var enumerator = m_mapEquips.GetEnumerator();
			var count = World.RandomRange(1, m_mapEquips.Count + 1);
			for (var i = 0; i < count; i++)
			{
				enumerator.MoveNext();
			}
			if (enumerator.Current.Value != NormalWeapon)
			{
				return enumerator.Current.Value;
			}
			return null;
		}

		#region Save & Load
		/// <summary>
		/// Writes item IDs rather than items; null slots are skipped, and Normal is left unset when
		/// there is no fallback weapon.
		/// </summary>
		public void GetSaveData(SaveLoad.SL_Npc data)
		{
			data.Equip = new SaveLoad.SL_NpcEquip();
			if (NormalWeapon != null)
			{
				data.Equip.Normal = NormalWeapon.ID;
			}
			foreach (var a in m_mapEquips)
			{
				if (a.Value != null)
				{
					data.Equip.Equips.Add(a.Key, a.Value.ID);
				}
			}
			foreach (var fu in _FuThingActiveList)
			{
				data.Equip.FuActiveList.Add(fu);
			}
		}

		/// <summary>
		/// Items are looked up by saved ID and rebound to this NPC along with the destroy hook; IDs
		/// that no longer resolve to an ItemThing are skipped.
		/// </summary>
		public void AfterLoad(SaveLoad.SL_Npc data)
		{
			if (data.Equip != null)
			{
				NormalWeapon = ThingMgr.Instance.FindThingByID(data.Equip.Normal) as ItemThing;
			}
			// A save with no Equip data has no slots or talismans to restore.
			if (data.Equip == null)
			{
				UpdateAtkFabaoCount();
				return;
			}
			foreach (var a in data.Equip.Equips)
			{
				var item = ThingMgr.Instance.FindThingByID(a.Value) as ItemThing;
				if (item != null)
				{
					m_mapEquips[a.Key] = item;
					item.EquipByWho = me.ID;
					item.EventOnDestroy += this.OnItemDestroy;
				}
			}
			//兼容旧档,活动的符只会在初始化的时候才会提供
			if (data.Equip.FuActiveList != null)
			{
				foreach (var item in data.Equip.FuActiveList)
				{
					_FuThingActiveList.Add(item);
				}
			}
			else
			{
				// Saves without FuActiveList mark every filled talisman slot active, with no cap
				// of three.
				for (g_emEquipType i = g_emEquipType.Fu1; (int)i < (int)g_emEquipType._FuEnd; i++)
				{
					ItemThing item = null;
					if (m_mapEquips.TryGetValue((int)i, out item))
					{
						if (item != null)
						{
							_FuThingActiveList.Add((int)i);
						}
					}
				}
			}
			UpdateAtkFabaoCount();
		}
		#endregion

		#region 装备
		/// <summary>
		/// Sums stack counts over occupied slots; an empty name or tag matches all, and a tag must
		/// score above zero within tmin..tmax.
		/// </summary>
		public int CheckEquptCount(string name, string tag = null, int tmin = 1, int tmax = 999)
		{
			int cnt = 0;
			if (m_mapEquips == null)
			{ return cnt; }
			foreach (var equp in m_mapEquips)
			{
				if (equp.Value != null)
				{
					if (!String.IsNullOrEmpty(name) && equp.Value.def.Name != name)
					{
						continue;
					}
					if (!String.IsNullOrEmpty(tag) && equp.Value.TagData.CheckTag(tag, tmin, tmax) <= 0)
					{
						continue;
					}
					cnt += equp.Value.Count;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Scans the tool slots through GetEquip and returns the first whose def name matches.
		/// </summary>
		public ItemThing FindTool(string name)
		{
			for (var type = g_emEquipType.Tool1; (int)type < (int)g_emEquipType._ToolEnd; type++)
			{
				var item = GetEquip(type);
				if (item != null && item.def.Name == name)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// When the Weapon slot is empty the fallback goes in through the full equip path, so its
		/// effects are applied and it is hooked for destruction.
		/// </summary>
		public void SetNormalAttackWeapon(ItemThing t)
		{
			NormalWeapon = t;
			if (GetEquipReal(g_emEquipType.Weapon) == null)
			{
				EquipItem(t, g_emEquipType.Weapon);
			}
		}

		/// <summary>
		/// Damage is the fraction p of MaxHp: p 0.1 on MaxHp 200 deals 20. For Weapon, GetEquip may
		/// return an axe or pickaxe, which then takes the damage; the fallback weapon never does.
		/// </summary>
		public void DamageBroken(g_emEquipType type, float p)
		{
			var item = GetEquip(type);
			if (item == null || item == NormalWeapon)
			{
				return;
			}
			item.ReduceDamage(item.MaxHp * p);
		}

		/// <summary>
		/// normal is true on the fallback path from UnEquipItem and skips clearing the slot, the
		/// destroy hook and all stat effects. Otherwise the current occupant is unequipped first
		/// and effects are applied; the item is stored in the slot whether or not ActiveItemThing
		/// accepts it.
		/// </summary>
		public void EquipItem(ItemThing item, g_emEquipType type, bool normal = false)
		{
			if (type == g_emEquipType.None || item == null)
			{
				return;
			}
			if (me == null || !me.IsValid || me.IsDeath || me.PropertyMgr == null)
			{
				return;
			}
			// Captured before any change, so UpdateNpcWeapon fires only if the effective weapon,
			// tools included, differs afterwards.
			var oldWeapon = GetEquip(g_emEquipType.Weapon);
			if (!normal)
			{
				//NewBeeMode
				if (World.Instance.NewBee && me.IsPlayerThing && !me.IsVistor && item.GetName() == TFMgr.Get("轻身符"))
				{
					TeachMgr.Instance.FinishTask((int)g_emActivityState.LightFuOn);
				}
				UnEquipItem(type, true);
				item.EventOnDestroy += this.OnItemDestroy;
			}
			ActiveItemThing(item, type, normal);
			m_mapEquips[(int)type] = item;
			// Element modifiers for attack fabao are set only for Wisdom-race owners.
			if (GameDefine.IsAtkFabaoType(type) &&
				me.Race.RaceType == g_emNpcRaceType.Wisdom)
			{
				AddFabaoModifier(item);
			}
			if (type == g_emEquipType.Weapon && me.FightBody != null)
			{
				me.FightBody.SetNormalAttack(item.def.Item.Equip.AttackSkill);
			}
			if (type == g_emEquipType.Weapon && !item.IsNormalWeapon && !MessageMgr.UseOldMessage)
			{
				MessageMgr.Instance.RemoveMessage((int)g_emMessage.Yining_Grab, new List<Thing> { me });
			}

			switch (item.def.Name)
			{
				case "Item_SysAxe":
				if (!MessageMgr.UseOldMessage)
				{
					MessageMgr.Instance.RemoveMessage((int)g_emMessage.ToolYining_Chop, new List<Thing> { me });
				}

				break;
				case "Item_SysPickaxe":
				if (!MessageMgr.UseOldMessage)
				{
					MessageMgr.Instance.RemoveMessage((int)g_emMessage.ToolYining_Mining, new List<Thing> { me });
				}

				break;
				case "Item_SysSickle":
				if (!MessageMgr.UseOldMessage)
				{
					MessageMgr.Instance.RemoveMessage((int)g_emMessage.ToolYining_receive, new List<Thing> { me });
				}

				break;
			}
			if (GameDefine.IsAtkFabaoType(type))
			{
				UpdateAtkFabaoCount();
			}
			item.EquipByWho = me.ID;
			EventMgr.Instance.EventTrigger(g_emEvent.EquipUpdate, me, item, 1);//装备物品类型	
			if (type == g_emEquipType.Clothes || type == g_emEquipType.Hat ||
				 type == g_emEquipType.Trousers)
			{
				EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcView, me);
			}
			if (oldWeapon != GetEquip(g_emEquipType.Weapon))
			{
				EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcWeapon, me);
			}
		}

		/// <summary>
		/// Applies the item's effects scaled by its quality value: def modifiers, tool modifier,
		/// def and item property data, temperature limits and shield conversion. Example: addv 10
		/// at quality 1.5 adds 15. The tool modifier rate is the quality unless the stuff has
		/// BeMaterial data, whose coefficient replaces it. Returns false, changing nothing, when
		/// three talisman slots are already active.
		/// </summary>
		public bool ActiveItemThing(ItemThing item, g_emEquipType type, bool normal = false)
		{
			if ((int)type > (int)g_emEquipType._FuBegin &&
				 (int)type < (int)g_emEquipType._FuEnd)
			{
				if (_FuThingActiveList.Count >= 3)
				{
					return false;
				}
				_FuThingActiveList.Add((int)type);
			}
			// Fallback weapons add no effects, only the talisman entry and the event.
			if (!normal)
			{
				var quality = item.GetQualityEquipValue();
				if (item.def.Item.Equip != null)
				{
					if (!String.IsNullOrEmpty(item.def.Item.Equip.ToolModifier))
					{
						var rate = 1.0F * quality;
						if (item.StuffDef != null && item.StuffDef.Item.BeMaterial != null)
						{
							rate = item.StuffDef.Item.BeMaterial.WorkSpeedCoefficientWhenBeMain;
						}
						me.AddModifier(item.def.Item.Equip.ToolModifier, rate);
					}
					if (!String.IsNullOrEmpty(item.def.Item.Equip.Modifier))
					{
						me.AddModifier(item.def.Item.Equip.Modifier, quality);
					}
					if (item.def.Item.Equip.EquptData != null)
					{
						foreach (var data in item.def.Item.Equip.EquptData)
						{
							me.PropertyMgr.ModifierProperty(data.name, data.addv * quality, data.addp * quality);
						}
					}
					if (!String.IsNullOrEmpty(item.def.Item.Equip.NpcMod))
					{
						me.AddNpcModPath(item.def.Item.Equip.NpcMod);
						if (me.view != null)
						{
							me.view.needUpdateMod = true;
						}
					}
				}
				if (item.TempMaxAdd != 0)
				{
					me.PropertyMgr.ModifierProperty("ComfyTMax", item.TempMaxAdd * quality, 0);
					me.PropertyMgr.ModifierProperty("ToleranceTMax", item.TempMaxAdd * quality, 0);
				}
				if (item.TempMinAdd != 0)
				{
					me.PropertyMgr.ModifierProperty("ComfyTMin", item.TempMinAdd * quality, 0);
					me.PropertyMgr.ModifierProperty("ToleranceTMin", item.TempMinAdd * quality, 0);
				}
				if (item.LingShield != 0)
				{
					me.PropertyMgr.ModifierProperty("NpcFight_ShieldConversionEquipAdd", item.LingShield * quality, 0);
				}
				if (item.EquptData != null)
				{
					foreach (var data in item.EquptData)
					{
						me.PropertyMgr.ModifierProperty(data.name, data.addv * quality, data.addp * quality);
					}
				}
			}
			EventMgr.Instance.EventTrigger(g_emEvent.EquipUpdate, me, item, (int)EquipUpdateType.AddEquipB);//装备物品开始效果

			return true;
		}

		/// <summary>
		/// When no slot holds the destroyed thing, type stays None and UnEquipItem does nothing.
		/// </summary>
		void OnItemDestroy(Thing t)
		{
			g_emEquipType type = g_emEquipType.None;
			foreach (var a in m_mapEquips)
			{
				if (a.Value == t)
				{
					type = (g_emEquipType)a.Key;
					break;
				}
			}
			UnEquipItem(type);
		}

		/// <summary>
		/// Raw slot content, with no fallback substitution.
		/// </summary>
		public ItemThing GetEquipReal(g_emEquipType type)
		{

			if (type == g_emEquipType.None)
			{ return null; }
			ItemThing item = null;
			m_mapEquips.TryGetValue((int)type, out item);
			return item;
		}

		public ItemThing GetEquip(g_emEquipType type)
		{
			if (type == g_emEquipType.None)
			{ return null; }
			ItemThing item = null;
			m_mapEquips.TryGetValue((int)type, out item);

			//如果是装备类型是武器，且没有装备
			if (type == g_emEquipType.Weapon)
			{
				// An empty slot, or one holding the fallback weapon, yields an equipped axe, else
				// a pickaxe, else NormalWeapon.
				if ((item == null) || (item == NormalWeapon))
				{
					item = FindTool("Item_SysAxe");
					if (item == null)
					{
						item = FindTool("Item_SysPickaxe");
					}

					if (item == null)
					{
						item = NormalWeapon;
					}
				}

			}
			return item;
		}

		public ItemThing GetWeapon()
		{
			// At LostHand level 2 or more only the fallback weapon is used.
			if (me.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
			{
				return NormalWeapon;
			}
			return GetEquip(g_emEquipType.Weapon);
		}

		public void UnEquipAll(bool drop = true)
		{
			// Starts at None, which UnEquipItem ignores, and runs up to Cnt exclusive.
			for (g_emEquipType type = g_emEquipType.None; (int)type < (int)g_emEquipType.Cnt; type++)
			{
				UnEquipItem(type, drop);
			}
		}
		#endregion

		/// <summary>
		/// Collects equipped attack fabao in AtkFabaoEquipTypes order, optionally filtered;
		/// FindFabaoLua does the same with a Lua predicate.
		/// </summary>
		public List<ItemThing> FindFabao(Func<Thing, Boolean> func = null)
		{
			List<ItemThing> array = new List<ItemThing>();
			foreach (var type in GameDefine.AtkFabaoEquipTypes)
			{
				var thing = this.GetEquip(type);
				if (me != null && thing != null &&
					thing.Fabao != null &&
					(func == null || func(thing)))

				{
					array.Add(thing);
				}
			}
			return array;
		}
		public List<ItemThing> FindFabaoLua(LuaFunction func = null)
		{
			List<ItemThing> array = new List<ItemThing>();
			foreach (var type in GameDefine.AtkFabaoEquipTypes)
			{
				var thing = this.GetEquip(type);
				if (me != null && thing != null &&
					thing.Fabao != null &&
					(func == null || func.Func<ItemThing, bool>(thing)))

				{
					array.Add(thing);
				}
			}
			return array;
		}

		/// <summary>
		/// Each idle attack fabao below max ling gains v = LingRecover × (1 + AddP) × dt, capped at
		/// the missing amount, and the NPC pays v / K. Example: recover 10, AddP 0.5 and dt 0.2
		/// give 3; with K 2 the NPC pays 1.5, and only if its ling exceeds that.
		/// </summary>
		public void Step(float dt)
		{
			foreach (var type in GameDefine.AtkFabaoEquipTypes)
			{
				var fabao = this.GetEquip(type);
				if (me != null && fabao != null && fabao.Fabao != null &&
					fabao.Fabao.IsFighting != true && fabao.LingV < fabao.MaxLing)
				{

					float v = fabao.Fabao.GetProperty(Fight.g_emFaBaoP.LingRecover) * (1 + fabao.Fabao.GetNpcPropertyFinalValue(me, "NpcFight_FabaoLingRecoverAddP")) * dt;
					float r = 1.0f / fabao.Fabao.GetNpcPropertyFinalValue(me, "NpcFight_FabaoLingRecoverK");
					v = Mathf.Max(0, Mathf.Min(v, fabao.MaxLing - fabao.LingV));
					if (me.LingV > v * r)
					{
						fabao.AddLing(v);
						me.AddLing(-v * r);
					}
				}
			}
			// Elite enemies also recharge every fabao in their bag, with no fighting check.
			if (me != null && me.IsEliteEnemy)
			{
				foreach (var item in me.Bag.m_lisItems)
				{
					if (item.Fabao == null)
					{
						continue;
					}
					if (item.LingV >= item.MaxLing)
					{
						continue;
					}
					float v = item.Fabao.GetProperty(Fight.g_emFaBaoP.LingRecover) * (1 + item.Fabao.GetNpcPropertyFinalValue(me, "NpcFight_FabaoLingRecoverAddP")) * dt;
					float r = 1.0f / item.Fabao.GetNpcPropertyFinalValue(me, "NpcFight_FabaoLingRecoverK");
					v = Mathf.Max(0, Mathf.Min(v, item.MaxLing - item.LingV));
					if (me.LingV > v * r)
					{
						item.AddLing(v);
						me.AddLing(-v * r);
					}

				}
			}
		}

		/// <summary>
		/// Unequips from the first slot, counting from Weapon upward, whose raw content is this
		/// item; nothing happens if no slot holds it.
		/// </summary>
		public void UnEquipItem(ItemThing item, bool drop = true, int key = 0)
		{
			for (var type = g_emEquipType.Weapon; (int)type < (int)g_emEquipType.Cnt; type++)
			{
				if (GetEquipReal(type) == item)
				{
					UnEquipItem(type, drop, key);
					return;
				}
			}
		}

		public void OnPropertyModify(string name)
		{
			OnPropertyModify(name.GetHashCode());
		}

		static int nf_hashCode = 0;
		/// <summary>
		/// Reacts only to NpcFight_FabaoNum, whose hash is cached on the first call with 0 meaning
		/// unset. Slots past the allowed count, in AtkFabaoEquipTypes order, are unequipped: a
		/// value of 2 clears the third slot onward.
		/// </summary>
		public void OnPropertyModify(int name)
		{
			if (nf_hashCode == 0)
			{
				nf_hashCode = "NpcFight_FabaoNum".GetHashCode();
			}
			if (name != nf_hashCode)
			{
				return;
			}
			float v = me.GetProperty(name);
			int cnt = 0;
			foreach (var type in GameDefine.AtkFabaoEquipTypes)
			{
				cnt++;
				if (cnt <= v)
				{
					continue;
				}
				UnEquipItem(type);
			}

		}

		void AddFabaoModifier(ItemThing item)
		{
			// Sets the fabao's passive modifier from how its element relates to the owner's Gong
			// element; any other relation clears it.
			var rtye = GameDefine.CheckElementRelation(item.ElementKind, me.PropertyMgr.Practice.Gong.ElementKind);
			switch (rtye)
			{
				case g_emElementRelation.Contrary:
				item.Fabao.PSModifierDef = ModifierMgr.Instance.GetDef("SysFabao_Negative");
				break;
				case g_emElementRelation.Same:
				item.Fabao.PSModifierDef = ModifierMgr.Instance.GetDef("SysFabao_Same");
				break;
				case g_emElementRelation.Born:
				item.Fabao.PSModifierDef = ModifierMgr.Instance.GetDef("SysFabao_Positive");
				break;
				default:
				item.Fabao.PSModifierDef = null;
				break;
			}
		}

		/// <summary>
		/// Returns null without change for None, an empty slot or the fallback weapon. Effects are
		/// closed before the slot is nulled, and the item is dropped from the bag only when drop is
		/// set and the bag holds it.
		/// </summary>
		public ItemThing UnEquipItem(g_emEquipType type, bool drop = true, int key = 0)
		{
			if (type == g_emEquipType.None)
			{ return null; }
			//默认武器，本身是空的
			ItemThing item = GetEquipReal(type);
			if (item == null || item == NormalWeapon)
			{
				return null;
			}
			var oldItem = GetEquipReal(type);
			{
				CloseItemthing(item, type);
				item.EventOnDestroy -= this.OnItemDestroy;
				m_mapEquips[(int)type] = null;
				if (item != NormalWeapon && drop && me.Bag.ItemInBag(item))
				{
					me.Bag.DropItem(item, key);
				}
			}
			// Emptying Weapon re-equips the fallback through the normal path; if NormalWeapon is
			// null, EquipItem returns early and the slot stays null.
			if (type == g_emEquipType.Weapon)
			{
				//卸载武器
				EquipItem(NormalWeapon, g_emEquipType.Weapon, true);
			}
			if (GameDefine.IsAtkFabaoType(type))
			{
				item.Fabao.PSModifierDef = null;
			}
			if (GameDefine.IsAtkFabaoType(type))
			{
				UpdateAtkFabaoCount();
			}
			item.EquipByWho = 0;
			EventMgr.Instance.EventTrigger(g_emEvent.EquipUpdate, me, item, (int)EquipUpdateType.CloseEquipB);

			if (type == g_emEquipType.Clothes || type == g_emEquipType.Hat ||
				 type == g_emEquipType.Trousers)
			{
				EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcView, me);
			}
			if (oldItem != GetEquipReal(g_emEquipType.Weapon))
			{
				EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcWeapon, me);
			}
			return item;
		}

		/// <summary>
		/// Undoes ActiveItemThing with negated amounts computed from the current quality value. A
		/// talisman slot not listed as active returns at once, since its effects were never added.
		/// </summary>
		public void CloseItemthing(ItemThing item, g_emEquipType type)
		{
			if ((int)type > (int)g_emEquipType._FuBegin &&
				(int)type < (int)g_emEquipType._FuEnd)
			{
				if (!CheackFuThingActive((int)type))
				{
					return;
				}
				_FuThingActiveList.Remove((int)type);
			}
			var quality = item.GetQualityEquipValue();
			if (item.def.Item.Equip != null)
			{
				if (!String.IsNullOrEmpty(item.def.Item.Equip.ToolModifier))
				{
					me.RemoveModifier(item.def.Item.Equip.ToolModifier);
				}

				if (!String.IsNullOrEmpty(item.def.Item.Equip.Modifier))
				{
					me.RemoveModifier(item.def.Item.Equip.Modifier);
				}
				if (item.def.Item.Equip.EquptData != null)
				{
					foreach (var data in item.def.Item.Equip.EquptData)
					{
						me.PropertyMgr.ModifierProperty(data.name, -data.addv * quality, -data.addp * quality);
					}
				}
				if (!String.IsNullOrEmpty(item.def.Item.Equip.NpcMod))
				{
					me.RemoveNpcModPath(item.def.Item.Equip.NpcMod);
					if (me.view != null)
					{
						me.view.needUpdateMod = true;
					}
				}
			}
			if (item.TempMaxAdd != 0)
			{
				me.PropertyMgr.ModifierProperty("ComfyTMax", -item.TempMaxAdd * quality, 0);
				me.PropertyMgr.ModifierProperty("ToleranceTMax", -item.TempMaxAdd * quality, 0);
			}
			if (item.TempMinAdd != 0)
			{
				me.PropertyMgr.ModifierProperty("ComfyTMin", -item.TempMinAdd * quality, 0);
				me.PropertyMgr.ModifierProperty("ToleranceTMin", -item.TempMinAdd * quality, 0);
			}
			if (item.LingShield != 0)
			{
				me.PropertyMgr.ModifierProperty("NpcFight_ShieldConversionEquipAdd", -item.LingShield * quality, 0);
			}
			if (item.EquptData != null)
			{
				foreach (var data in item.EquptData)
				{
					me.PropertyMgr.ModifierProperty(data.name, -data.addv * quality, -data.addp * quality);
				}
			}
			EventMgr.Instance.EventTrigger(g_emEvent.EquipUpdate, me, item, (int)EquipUpdateType.CloseEquip);
		}

		/// <summary>
		/// Checks the raw slot only, so an equipped tool does not count as a weapon here.
		/// </summary>
		public bool NoWeapon()
		{
			var weapon = GetEquipReal(g_emEquipType.Weapon);
			return weapon == null || weapon == NormalWeapon;
		}

		public bool IsNormalWeapon(ItemThing item)
		{
			return item == NormalWeapon;
		}
	}

}
