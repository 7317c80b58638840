/*
 * Base class for world objects: it holds identity, count, grid key, hit points, ling and material
 * values drawn from a ThingDef, and subclasses extend it through the many empty virtual On* hooks.
 * Setup runs through Init or ChangeDef, which build tag and collider data from the def. Placement
 * goes through SetPostion and the private SetKey, which add the thing to the map and start its
 * working effects; PickUp undoes both. Obstacles, shadows and element, fertility, heat, light and
 * ling sources are kept in fields, so each remove call can undo what its set call added. Step
 * drives fire, ling-rate averaging, attached steps and the Lua class, and saving writes a fixed
 * value sequence that LoadSaveData must read back in the same order.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using FoW;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;
using XiaWorld.ThingStep;
using XLua;

namespace XiaWorld
{
	[LuaCallCSharp(GenFlag.No)]
	[JsonObject(MemberSerialization.OptIn)]
	public class Thing : SLClassDataAddion<SL_Thing>, IRenderAble, ILockUnit
	{
		/// <summary>
		/// Caches World.Instance.map on first read; later reads return that cached reference
		/// without looking at World.Instance again.
		/// </summary>
		public Map map
		{
			get
			{
				if (this._map == null)
				{
					this._map = World.Instance.map;
				}
				return this._map;
			}
		}

		/// <summary>
		/// Same lazy cache as map: World.Instance is read once and reused.
		/// </summary>
		public World world
		{
			get
			{
				if (this._world == null)
				{
					this._world = World.Instance;
				}
				return this._world;
			}
		}

		public TagData TagData { get; private set; }

		public CollierData ColliderData { get; private set; }

		/// <summary>
		/// A thing counts as dead as soon as Hp is zero or below; subclasses may override this
		/// test.
		/// </summary>
		public virtual bool IsDeath
		{
			get
			{
				return this.Hp <= 0f;
			}
		}

		public Thing()
		{
			
		}
		
		/// <summary>
		/// Starts with a count of 1, and each of its two LockTool instances is sized for 1. Init
		/// later copies ID into the locks' OwenerID, so ID has to be assigned before Init for the
		/// locks to carry the right owner.
		/// </summary>
		public Thing(g_emThingType type, Map _map, g_emThingDir _dir = g_emThingDir.Down)
		{
			this.Dir = _dir;
			this.IsValid = true;
			this.ThingType = type;
			this.AtG = false;
			this.Count = 1;
			this.Lock = new LockTool(1, this);
			this.CMDLock = new LockTool(1, this);
			this.Priority = 1;
		}

		public int ID { get; set; }

		public int Count { get; protected set; }

		public Vector3 Pos { get; protected set; }

		/// <summary>
		/// Grid key of the occupied cell. PickUp resets it to 0, and SetKey treats a thing that is
		/// not on the ground as being at -1, so its first placement is never skipped as a no-op.
		/// </summary>
		public int Key { get; protected set; }

		public g_emThingType ThingType { get; protected set; }

		[JsonProperty]
		public ThingDef def { get; private set; }

		public bool IsValid { get; private set; }

		/// <summary>
		/// True while the thing is placed on the map; SetKey sets it after the put-down work, and
		/// PickUp clears it.
		/// </summary>
		public bool AtG { get; protected set; }

		public g_emThingDir Dir { get; private set; }

		public float Hp { get; protected set; }

		public string RoofDef { get; set; }

		/// <summary>
		/// ID of the containing SpaceThing, resolved through ThingMgr on every read of the
		/// SpaceThing property; 0 means none.
		/// </summary>
		public int m_SpaceID { get; private set; }

		/// <summary>
		/// Last grid key the map reported as walkable while this thing stood on it; SetKey updates
		/// it, and key 0 is never recorded.
		/// </summary>
		public int LastWalkable { get; protected set; }

		[JsonProperty]
		public string RoofStuff { get; set; }

        /// <summary>
        /// Init copies def.FromMod here, except when loading a save that already holds a non-null
        /// value.
        /// </summary>
        [JsonProperty]
		public string FromMod;

		/// <summary>
		/// Temperature that Step compares against before it may ignite the cell; a value of 0
		/// disables that check.
		/// </summary>
		[JsonProperty]
		public float BurningPoint { get; private set; }

		[JsonProperty]
		public ThingsBag Bag { get; protected set; }

		[JsonProperty]
		public string Author { get; set; }

		[JsonProperty]
		public LockTool Lock { get; protected set; }

		[JsonProperty]
		public LockTool CMDLock { get; protected set; }

		public bool IsSelected { get; protected set; }

		/// <summary>
		/// Set, not added to, by DynamicAddLing; GetAddLingSpeed adds it to the measured rate while
		/// it is nonzero.
		/// </summary>
		[JsonProperty]
		public float DynamicLing { get; protected set; }

		[JsonProperty]
		public g_emFightCamp Camp { get; protected set; }

		[JsonProperty]
		public FightBody FightBody { get; protected set; }

		[JsonProperty]
		public bool ActDisable { get; protected set; }

		[JsonProperty]
		public int Priority { get; set; }

		[JsonProperty]
		public float AccommodateAddv { get; set; }

		/// <summary>
		/// Stackable only while no bit of NoStackFlag is set; see SetNoStackFlag.
		/// </summary>
		[JsonIgnore]
		public virtual bool CanStack
		{
			get
			{
				return this.NoStackFlag == 0;
			}
		}

		public virtual bool Actable
		{
			get
			{
				return !this.ActDisable;
			}
		}

		public AreaRoom AtRoom { get; private set; }

		public virtual Vector3 ViewPos
		{
			get
			{
				return this.Pos;
			}
		}

		public virtual Vector3 ViewHitPos
		{
			get
			{
				return this.Pos;
			}
		}

		/// <summary>
		/// GetQuality returns -1 for non-items and for labels without quality, so only items with a
		/// quality of 0.9 or higher count.
		/// </summary>
		public bool IsArt
		{
			get
			{
				return this.GetQuality() >= 0.9f;
			}
		}

		public virtual bool IsSelectAble
		{
			get
			{
				return this.def.SelectAble > 0;
			}
		}

		/// <summary>
		/// Ling data of the material (StuffDef) takes precedence over the def's own; with neither
		/// present the result is 0.
		/// </summary>
		public float Attenuation
		{
			get
			{
				if (this.StuffDef != null && this.StuffDef.Ling != null)
				{
					return this.StuffDef.Ling.Attenuation;
				}
				return (this.def != null && this.def.Ling != null) ? this.def.Ling.Attenuation : 0f;
			}
		}

		/// <summary>
		/// Same precedence as Attenuation: material ling data first, then the def's.
		/// </summary>
		public float Absorption
		{
			get
			{
				if (this.StuffDef != null && this.StuffDef.Ling != null)
				{
					return this.StuffDef.Ling.Absorption;
				}
				return (this.def.Ling != null) ? this.def.Ling.Absorption : 0f;
			}
		}

		/// <summary>
		/// Capacity is scaled by the absolute quality, then the flat bonus is added. Example:
		/// material Accommodate 10, quality 0.5, AccommodateAddv 2 gives 10*0.5+2 = 7. For a thing
		/// without quality, GetQuality returns -1, so the factor becomes 1.
		/// </summary>
		public float Accommodate
		{
			get
			{
				if (this.StuffDef != null && this.StuffDef.Ling != null)
				{
					return this.StuffDef.Ling.Accommodate * Mathf.Abs(this.GetQuality()) + this.AccommodateAddv;
				}
				return ((this.def.Ling != null) ? (this.def.Ling.Accommodate * Mathf.Abs(this.GetQuality())) : 0f) + this.AccommodateAddv;
			}
		}

		public void SetHide(bool b)
		{
			this.Hide = b;
		}

		/// <summary>
		/// Virtual wrapper around the saved Hide field; Step skips fire handling for hidden things.
		/// </summary>
		public virtual bool IsHide
		{
			get
			{
				return this.Hide;
			}
		}

		[JsonProperty]
		public float CreateTime;

		/// <summary>
		/// Each index is one bit of NoStackFlag. Example: SetNoStackFlag(3) sets bit value 8, and
		/// CanStack stays false until ClearNoStackFlag(3) clears it and no other bit is set.
		/// Indices 0 to 31 fit the int.
		/// </summary>
		public void SetNoStackFlag(int idx)
		{
			this.NoStackFlag |= 1 << idx;
		}

		public void ClearNoStackFlag(int idx)
		{
			this.NoStackFlag &= ~(1 << idx);
		}

		public bool CheckNoStackFlag(int idx)
		{
			return (this.NoStackFlag & 1 << idx) != 0;
		}

		/// <summary>
		/// Looked up by ID on each read rather than stored as a reference; a positive ID is cast to
		/// SpaceThing, so it has to name one. Assigning null stores 0.
		/// </summary>
		[JsonIgnore]
		public SpaceThing SpaceThing
		{
			get
			{
				if (this.m_SpaceID <= 0)
				{
					return null;
				}
				return (SpaceThing)ThingMgr.Instance.FindThingByID(this.m_SpaceID);
			}
			set
			{
				if (value == null)
				{
					this.m_SpaceID = 0;
					return;
				}
				this.m_SpaceID = value.ID;
			}
		}

		/// <summary>
		/// Key at the time of the last Draw call.
		/// </summary>
		public int LastRenderKey { get; protected set; }

		public string LightColor { get; private set; }

		/// <summary>
		/// Sum of ling-map additions within the current ling loop; RecordAddLingByLingMap zeroes it
		/// when the loop number changes.
		/// </summary>
		public float RecordLingIncrease { get; private set; }

		public float LingV { get; private set; }

		/// <summary>
		/// Set in the range 0 to 1 by InheritDataFromMade, and exposed only through GetQuality,
		/// which hides it for things that have no quality.
		/// </summary>
		protected float Quality { get; set; }

		/// <summary>
		/// 0 means no override, so Beauty falls back to def.Beauty.
		/// </summary>
		protected int m_nBeauty { get; set; }

		/// <summary>
		/// Material the thing was made from. Ling, element, fertility, heat and light lookups blend
		/// or prefer its values.
		/// </summary>
		[JsonProperty]
		public ThingDef StuffDef { get; protected set; }

		[JsonProperty]
		public int StuffCount { get; protected set; }

		/// <summary>
		/// Returns -1 as a "no quality" marker. Callers multiply by Mathf.Abs of the result, so the
		/// marker acts as a factor of 1.
		/// </summary>
		public float GetQuality()
		{
			if (this.ThingType != g_emThingType.Item)
			{
				return -1f;
			}
			if (!GameDefine.CheckLableHasQuality(this.def.Item.Lable))
			{
				return -1f;
			}
			return this.Quality;
		}

		/// <summary>
		/// Explicit element override; None lets ElementKind fall back to the def or the material.
		/// </summary>
		[JsonProperty]
		public g_emElementKind m_mElementKind { protected get; set; }

		/// <summary>
		/// Acts only on a real change, so OnSetActable runs once per transition.
		/// </summary>
		public void SetActable(bool b)
		{
			if (b == this.Actable)
			{
				return;
			}
			this.ActDisable = !b;
			this.OnSetActable(b);
		}

		/// <summary>
		/// Clamps the level to 0..2 before comparing, so SetPriority(5) stores 2.
		/// </summary>
		public void SetPriority(int level)
		{
			level = Mathf.Clamp(level, 0, 2);
			if (level == this.Priority)
			{
				return;
			}
			this.Priority = level;
		}

		protected virtual void OnSetActable(bool b)
		{
		}

		/// <summary>
		/// Only the name change fires ThingUpdate; the description and model setters below store
		/// silently.
		/// </summary>
		public void SetName(string name)
		{
			this.m_szName = name;
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		public void SetDesc(string desc)
		{
			this.m_sDesc = desc;
		}

		public void SetMod(string desc)
		{
			this.m_sMod = desc;
		}

		public void SetEquptMod(string desc)
		{
			this.m_sEqMod = desc;
		}

		/// <summary>
		/// A nonzero stored value (set from material in InheritDataFromMade) wins. Otherwise the
		/// def's flammability is clamped to 0..1, so a def value of 1.4 reads as 1.
		/// </summary>
		public virtual float Flammability
		{
			get
			{
				if (this.m_fFlammability != 0f)
				{
					return this.m_fFlammability;
				}
				return Mathf.Clamp((this.def.Flammability != null) ? this.def.Flammability.Flammability : 0f, 0f, 1f);
			}
		}

		public float Beauty
		{
			get
			{
				if (this.m_nBeauty != 0)
				{
					return (float)this.m_nBeauty;
				}
				return (float)this.def.Beauty;
			}
		}

		/// <summary>
		/// A nonzero m_nMaxHp (material-derived or loaded) overrides def.MaxHitPoints.
		/// </summary>
		public virtual float MaxHp
		{
			get
			{
				if (this.m_nMaxHp != 0f)
				{
					return this.m_nMaxHp;
				}
				return this.def.MaxHitPoints;
			}
		}

		public bool InLight
		{
			get
			{
				return this.map.IsInLight(this.Key);
			}
		}

		public bool InDark
		{
			get
			{
				return this.map.IsInDark(this.Key, false);
			}
		}

		/// <summary>
		/// A def LingMax of zero or less means no cap, expressed as float.MaxValue.
		/// </summary>
		public virtual float MaxLing
		{
			get
			{
				if (this.def.LingMax > 0f)
				{
					return this.def.LingMax;
				}
				return float.MaxValue;
			}
		}

		/// <summary>
		/// Without def.Element the result is 0, even if the material has an element bonus. Example:
		/// def Element.Value 5 with material ElementPowerWhenBeMain 2 gives 7.
		/// </summary>
		public virtual float ElementPower
		{
			get
			{
				if (this.def.Element != null)
				{
					if (this.StuffDef != null && this.StuffDef.Item.BeMaterial != null)
					{
						return this.def.Element.Value + this.StuffDef.Item.BeMaterial.ElementPowerWhenBeMain;
					}
					return this.def.Element.Value;
				}
				return 0f;
			}
		}

		public bool IsPlayerThing
		{
			get
			{
				return this.Camp == g_emFightCamp.Player;
			}
		}

		public bool IsEnemyThing
		{
			get
			{
				return this.Camp == g_emFightCamp.Enemy;
			}
		}

		public int TempRate { get; private set; }

		/// <summary>
		/// Stored as the "_Rate" tag in TagData; each read also refreshes TempRate, which
		/// GetSaveData writes. The setter clamps to 0..12 (for example, 20 becomes 12) and returns
		/// early when unchanged. It fires ThingUpdate only when EventMgr exists, so it can run
		/// before that manager is up.
		/// </summary>
		public int Rate
		{
			get
			{
				this.TempRate = this.TagData.GetTagLevel("_Rate");
				return this.TempRate;
			}
			set
			{
				value = Mathf.Clamp(value, 0, 12);
				if (value == this.TagData.GetTagLevel("_Rate"))
				{
					return;
				}
				this.TagData.SetTag("_Rate", value);
				this.TempRate = value;
				if (EventMgr.Instance != null)
				{
					EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
				}
			}
		}

		/// <summary>
		/// Damage flows through AddHealth, which clamps Hp and may trigger death; the fight body is
		/// told next. Only player-camp things that are not NPCs and have a known attacker produce
		/// an attack message and WillFightBodyBeHit. The skill overload stops when this returns
		/// false, so overrides can block skill effects by returning false.
		/// </summary>
		public virtual bool ReduceDamage(float v, Npc from = null, g_emElementKind element = g_emElementKind.None, g_emDamageSource source = g_emDamageSource.None, Vector3? hitpos = null)
		{
			this.AddHealth(-v, source);
			if (this.FightBody != null)
			{
				this.FightBody.OnBeReduceDamage(from);
			}
			if (from != null && this.IsPlayerThing && this.ThingType != g_emThingType.Npc)
			{
				// MessageMgr.UseOldMessage picks between the two message systems.
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.AddMsg(MESSAGE.MSG_FIGHTBODY_ATTACKED, null, null, this.Key, true, false);
				}
				else
				{
					MessageMgr.Instance.AddMessage(EMessageType.ThingAttacked, new List<Thing>
					{
						this
					}, null, -1, this.Key, 0);
				}
				EventMgr.Instance.EventTrigger(g_emEvent.WillFightBodyBeHit, this, new object[]
				{
					true,
					Vector2.zero,
					from
				});
			}
			return true;
		}

		/// <summary>
		/// Reuses an existing AutoDestroyStep if one is attached, so repeated calls only reset its
		/// timer T instead of stacking steps.
		/// </summary>
		public void SetAutoDestroy(float t)
		{
			AutoDestroyStep step = this.GetStep<AutoDestroyStep>();
			if (step == null)
			{
				step = (this.AddStep(new AutoDestroyStep(), new object[0]) as AutoDestroyStep);
			}
			step.T = t;
		}

		/// <summary>
		/// God mode absorbs the hit and still reports success; a null attacker returns false before
		/// any damage. An NPC attacker scales the damage by its spell power property. Example:
		/// Value 10, addv 2 and NpcFight_SpellPowerAddP 0.5 give (10+2)*1.5 = 18.
		/// </summary>
		public bool ReduceDamage(FightSkillDef skill, Npc from, float addion = 1f, string fromex = null, float addv = 0f)
		{
			if (this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_GODMODE))
			{
				return true;
			}
			if (from == null)
			{
				return false;
			}
			if (!this.ReduceDamage((skill.Value + addv) * ((from.ThingType == g_emThingType.Npc) ? (1f + from.GetProperty("NpcFight_SpellPowerAddP")) : 1f), from, g_emElementKind.None, g_emDamageSource.None, null))
			{
				return false;
			}
			// Skill effects apply only to NPC targets. The damage source text is the attacker's
			// name, joined to fromex with a connector from TFMgr when fromex is given.
			if (this.ThingType == g_emThingType.Npc && skill.Effect != null)
			{
				if (skill.Effect.AtkDamage != null)
				{
					GameDefine.RandomDamage(this as Npc, skill.Effect.AtkDamage, addion, from.GetName() + (string.IsNullOrEmpty(fromex) ? string.Empty : (TFMgr.Get("的") + fromex)), false, 1f);
				}
				if (!string.IsNullOrEmpty(skill.Effect.Modifier))
				{
					(this as Npc).PropertyMgr.AddModifier(skill.Effect.Modifier, 1f, false, 1);
				}
			}
			return true;
		}

		/// <summary>
		/// The collider grid depends on Dir, so it is rebuilt after a turn. Obstacle cells already
		/// registered on the map are not touched here.
		/// </summary>
		public void Rot(g_emThingDir dir)
		{
			if (dir == this.Dir)
			{
				return;
			}
			this.Dir = dir;
			if (this.def.Collider != null)
			{
				this.InitCollider(this.def.Collider);
			}
			this.OnRot(dir);
		}

		/// <summary>
		/// While on the ground, each covered cell's map beauty shifts by the difference between the
		/// new and the current value before the new value is stored. Example: Beauty 3 changed to 5
		/// adds 2 to every cell. Covered cells come from ColliderData; the thing's own Key is used
		/// if that data is absent or yields no cells.
		/// </summary>
		public void ChangeBeauty(int v)
		{
			if (this.AtG)
			{
				List<int> list = null;
				if (this.ColliderData != null)
				{
					list = this.ColliderData.GetObstacle(this.Key);
				}
				else
				{
					list = new List<int>();
				}
				if (list.Count == 0)
				{
					list.Add(this.Key);
				}
				for (int i = 0; i < list.Count; i++)
				{
					int key = list[i];
					this.map.AddBeauty(key, -this.Beauty + (float)v);
				}
			}
			this.m_nBeauty = v;
		}

		/// <summary>
		/// The fight body switches camp before Camp itself changes, then OnChangeCamp and
		/// ThingUpdate follow.
		/// </summary>
		public void SetCamp(g_emFightCamp value)
		{
			if (value == this.Camp)
			{
				return;
			}
			if (this.FightBody != null)
			{
				this.FightBody.SetCamp(value, false);
			}
			this.Camp = value;
			this.OnChangeCamp();
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		protected virtual void OnChangeCamp()
		{
		}

		public void SetElementKind(g_emElementKind k)
		{
			this.m_mElementKind = k;
		}

		/// <summary>
		/// Precedence: explicit override, then the material's kind, but only when the def has none
		/// and does not forbid one through NoElementKind; otherwise the def's kind.
		/// </summary>
		public virtual g_emElementKind ElementKind
		{
			get
			{
				if (this.m_mElementKind != g_emElementKind.None)
				{
					return this.m_mElementKind;
				}
				if (this.def.ElementKind == g_emElementKind.None && this.def.NoElementKind <= 0 && this.StuffDef != null)
				{
					return this.StuffDef.ElementKind;
				}
				return this.def.ElementKind;
			}
		}

		/// <summary>
		/// Only records the room and calls the hook; room membership itself is managed by the
		/// caller.
		/// </summary>
		public void EnterRoom(AreaRoom room)
		{
			this.AtRoom = room;
			this.OnEnterRoom(room);
		}

		public void LeaveRoom()
		{
			this.AtRoom = null;
			this.OnLeaveRoom();
		}

		/// <summary>
		/// Returns the cached obstacle list. RemoveObstacle nulls it, so callers rely on
		/// GetObstacle having run since the last removal.
		/// </summary>
		public List<int> GetObstacleKeys()
		{
			return this.m_lisObstacles;
		}

		/// <summary>
		/// Goes through ChangeCount, so reaching 0 removes the thing from ThingMgr.
		/// </summary>
		public void SubCount(int sub = 1)
		{
			this.ChangeCount(this.Count - sub, false);
		}

		/// <summary>
		/// Hp is clamped to 0..MaxHp, while OnAddHp receives the requested, unclamped delta.
		/// Whenever the result is exactly 0, damage from Work leaves the thing at 1 Hp instead of
		/// killing it. Any other source calls the Lua Death and then OnDeath.
		/// </summary>
		public void AddHealth(float value, g_emDamageSource source = g_emDamageSource.None)
		{
			this.Hp = Mathf.Clamp(this.Hp + value, 0f, this.MaxHp);
			this.OnAddHp(value);
			if (this.Hp == 0f)
			{
				if (source == g_emDamageSource.Work)
				{
					this.Hp = 1f;
					return;
				}
				if (this.luaclass != null)
				{
					this.luaclass.Death();
				}
				this.OnDeath(source);
			}
		}

		/// <summary>
		/// Only plants other than mines with a positive BlockLight block fog in the base class.
		/// </summary>
		public virtual bool CheckBlockFog()
		{
			return this.def.Type == g_emThingType.Plant && this.def.Plant.Kind != g_emPlantKind.Mine && this.def.BlockLight > 0;
		}

		/// <summary>
		/// Blocks missiles only if the def asks for it and the collider does not let walkers pass.
		/// </summary>
		public virtual bool CheckBlockMissile()
		{
			return this.def.BlockMissile > 0 && this.def.ColliderKind == g_emColliderKind.NoPass;
		}

		/// <summary>
		/// Key is read before RemoveThing, so a flame spawn can still drop on the cell the thing
		/// died on. Spawning needs fire as the source, a FlameSpawnThingDef, and a roll against
		/// FlameSpawnChance.
		/// </summary>
		protected virtual void OnDeath(g_emDamageSource source)
		{
			int key = this.Key;
			ThingMgr.Instance.RemoveThing(this, false, false);
			if (source == g_emDamageSource.Fire && this.def.Flammability != null && !string.IsNullOrEmpty(this.def.Flammability.FlameSpawnThingDef) && World.RandomRate(this.def.Flammability.FlameSpawnChance))
			{
				ItemThing itemThing = ItemRandomMachine.RandomItem(this.def.Flammability.FlameSpawnThingDef, null, 0, 12, -1f, 1);
				if (itemThing != null)
				{
					this.map.DropItem(itemThing, key, true, false, false);
				}
			}
		}

		/// <summary>
		/// m_bSetLightBlock makes set and remove idempotent: setting twice or removing while unset
		/// returns early. Multi-cell things mark every cell from the last SetupObstacle, and
		/// single-cell things mark their Key. Room-making buildings mark the cell one step up
		/// instead.
		/// </summary>
		public void SetLightObstacle(bool remove = false)
		{
			if (this.def.BlockLight <= 0)
			{
				return;
			}
			if (this.m_bSetLightBlock && !remove)
			{
				return;
			}
			if (!this.m_bSetLightBlock && remove)
			{
				return;
			}
			this.m_bSetLightBlock = !remove;
			if (this.m_lisLastObstacle.Count > 0)
			{
				for (int i = 0; i < this.m_lisLastObstacle.Count; i++)
				{
					int num = this.m_lisLastObstacle[i];
					if (this.def.Building != null && this.def.Building.CanMakeRoom > 0)
					{
						num = GridMgr.Inst.GetGrid(num, g_emGridDir.Up, false);
					}
					MapRender.Instance.SetTileData(g_emTileMapType.LightObs, num, 0, remove ? 0 : 1, g_emThingDir.Down, null);
				}
				return;
			}
			int num2 = this.Key;
			if (this.def.Building != null && this.def.Building.CanMakeRoom > 0)
			{
				num2 = GridMgr.Inst.GetGrid(num2, g_emGridDir.Up, false);
			}
			MapRender.Instance.SetTileData(g_emTileMapType.LightObs, num2, 0, remove ? 0 : 1, g_emThingDir.Down, null);
		}

		/// <summary>
		/// Uses the same idempotence pattern as the light obstacle, with tile value 2 for set and 0
		/// for remove. On removal, buildings and fog-blocking plants also reset Drawed on nearby
		/// fog units flagged Once.
		/// </summary>
		public void SetFogObstacle(bool remove = false)
		{
			if (this.CheckBlockFog())
			{
				if (this.m_bSetFogBlock && !remove)
				{
					return;
				}
				if (!this.m_bSetFogBlock && remove)
				{
					return;
				}
				this.m_bSetFogBlock = !remove;
				if (this.m_lisLastObstacle.Count > 0)
				{
					for (int i = 0; i < this.m_lisLastObstacle.Count; i++)
					{
						MapRender.Instance.SetTileData(g_emTileMapType.FogObs, this.m_lisLastObstacle[i], 0, remove ? 0 : 2, g_emThingDir.Down, null);
					}
				}
				else
				{
					MapRender.Instance.SetTileData(g_emTileMapType.FogObs, this.Key, 0, remove ? 0 : 2, g_emThingDir.Down, null);
				}
			}
			if (this.ThingType == g_emThingType.Building || this.CheckBlockFog())
			{
				if (remove)
				{
					List<FogOfWarUnit> nearlyUnit = FogOfWar.current.GetNearlyUnit(this.Pos);
					for (int j = 0; j < nearlyUnit.Count; j++)
					{
						FogOfWarUnit fogOfWarUnit = nearlyUnit[j];
						if (fogOfWarUnit.Once)
						{
							fogOfWarUnit.Drawed = 2;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern for missile blocking, with tile value 8 for set and 0 for remove.
		/// </summary>
		public void SetMissileObstacle(bool remove = false)
		{
			if (this.CheckBlockMissile())
			{
				if (this.m_bSetMissileBlock && !remove)
				{
					return;
				}
				if (!this.m_bSetMissileBlock && remove)
				{
					return;
				}
				this.m_bSetMissileBlock = !remove;
				if (this.m_lisLastObstacle.Count > 0)
				{
					for (int i = 0; i < this.m_lisLastObstacle.Count; i++)
					{
						MapRender.Instance.SetTileData(g_emTileMapType.MissileObs, this.m_lisLastObstacle[i], 0, remove ? 0 : 8, g_emThingDir.Down, null);
					}
				}
				else
				{
					MapRender.Instance.SetTileData(g_emTileMapType.MissileObs, this.Key, 0, remove ? 0 : 8, g_emThingDir.Down, null);
				}
			}
		}

		public void DynamicAddLing(float v)
		{
			this.DynamicLing = v;
		}

		/// <summary>
		/// God mode blocks losses, and gains stop once LingV reaches MaxLing. The new value is
		/// clamped between def.LingMin (0 with no def) and MaxLing, and only the change actually
		/// applied feeds the per-second rate in Step. Example: LingV 95, max 100, v 10 gives LingV
		/// 100 and adds 5 to LingOffsetTempS.
		/// </summary>
		public void AddLing(float v)
		{
			if (v < 0f && this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_GODMODE))
			{
				return;
			}
			float maxLing = this.MaxLing;
			if (v > 0f && this.LingV >= maxLing)
			{
				return;
			}
			float lingV = this.LingV;
			this.LingV = Mathf.Clamp(this.LingV + v, (this.def == null) ? 0f : this.def.LingMin, maxLing);
			this.LingOffsetTempS += this.LingV - lingV;
		}

		/// <summary>
		/// Additions are summed per ling loop; a different loop number starts a fresh sum.
		/// </summary>
		public void RecordAddLingByLingMap(float addv, int lingLoop)
		{
			if (lingLoop != this.lastLingLoop)
			{
				this.RecordLingIncrease = 0f;
				this.lastLingLoop = lingLoop;
			}
			this.RecordLingIncrease += addv;
		}

		/// <summary>
		/// Adds the per-second rate measured in Step, the dynamic ling, and the ling-map sum
		/// divided by 16. Example: rate 2, DynamicLing 1, RecordLingIncrease 32 give 2+1+2 = 5.
		/// </summary>
		public virtual float GetAddLingSpeed()
		{
			float num = this.LingOffsetS;
			if (this.DynamicLing != 0f)
			{
				num += this.DynamicLing;
			}
			if (this.RecordLingIncrease != 0f)
			{
				num += this.RecordLingIncrease / 16f;
			}
			return num;
		}

		/// <summary>
		/// Delta is new minus old; for example, 5 to 3 gives -2. Lock always takes the new total,
		/// while CMDLock does so only when the count grows. At 0 the thing is removed from
		/// ThingMgr; otherwise a containing SpaceThing refreshes its locks. Listeners and
		/// ThingUpdate fire after that.
		/// </summary>
		public void ChangeCount(int c, bool del = false)
		{
			if (this.Count == c)
			{
				return;
			}
			int num = c - this.Count;
			this.Count = c;
			this.Lock.ChangeTotalCount(this.Count, !del);
			if (num > 0)
			{
				this.CMDLock.ChangeTotalCount(this.Count, !del);
			}
			this.OnChangeCount(num);
			if (this.Count == 0)
			{
				ThingMgr.Instance.RemoveThing(this, false, false);
			}
			else if (this.SpaceThing != null)
			{
				this.SpaceThing.UpdateLock();
			}
			if (this.EventOnCountChange != null)
			{
				this.EventOnCountChange(this, num);
			}
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		protected virtual void OnChangeCount(int c)
		{
		}

		/// <summary>
		/// Swaps the def on a live thing. It rebuilds tags, resets Hp to max (at least 1), resets
		/// the rate tag and, when the def gives ling, LingV, and rebuilds the collider. OnInit then
		/// receives load = true.
		/// </summary>
		public void ChangeDef(ThingDef def)
		{
			this.TagData = new TagData(this);
			this.def = def;
			if (def.Tags != null && def.Tags.Count > 0)
			{
				foreach (TagDef tagDef in def.Tags)
				{
					this.TagData.SetTag(tagDef.Name, tagDef.Level);
				}
			}
			this.Hp = Mathf.Max(this.MaxHp, 1f);
			this.TagData.SetTag("_Rate", def.Rate);
			if (def.Ling != null && def.Ling.LingNum > 0)
			{
				this.LingV = def.Ling.LingNum * this.Count;
			}
			if (def.Collider != null)
			{
				this.InitCollider(def.Collider);
			}
			this.OnInit(def, true);
		}

		/// <summary>
		/// With load set, the saved Hp, rate and ling are kept and BurningPoint is not reset from
		/// the def. A Lua class object is created only when the def names a class.
		/// </summary>
		public void Init(ThingDef def, bool load = false)
		{
			if (this.Lock != null)
			{
				this.Lock.OwenerID = this.ID;
			}
			if (this.CMDLock != null)
			{
				this.CMDLock.OwenerID = this.ID;
			}
			this.TagData = new TagData(this);
			if (def.Flammability != null && !load)
			{
				this.BurningPoint = def.Flammability.BurningPoint;
			}
			this.def = def;
			if (!load || this.FromMod == null)
			{
				this.FromMod = def.FromMod;
			}
			if (!string.IsNullOrEmpty(def.ClassName))
			{
				this.luaclass = new ThingClassBase();
				this.luaclass.Init(this);
			}
			if (def.Tags != null && def.Tags.Count > 0)
			{
				foreach (TagDef tagDef in def.Tags)
				{
					this.TagData.SetTag(tagDef.Name, tagDef.Level);
				}
			}
			if (def.Collider != null)
			{
				this.InitCollider(def.Collider);
			}
			if (!load)
			{
				this.Hp = Mathf.Max(this.MaxHp, 1f);
				this.TagData.SetTag("_Rate", def.Rate);
				this.TempRate = def.Rate;
				if (def.Ling != null && def.Ling.LingNum > 0)
				{
					this.LingV = def.Ling.LingNum * this.Count;
				}
			}
			this.OnInit(def, load);
		}

		/// <summary>
		/// Builds the collider from the grid pattern and offset for the current Dir, which is why
		/// Rot calls this again.
		/// </summary>
		protected void InitCollider(ThingColliderData colddata)
		{
			this.ColliderData = new CollierData();
			int[,] grids = colddata.GetGridsData(this.Dir);
			this.ColliderData.Init(grids, colddata.GetOffset(this.Dir));
		}

		/// <summary>
		/// Caches the covered cells computed from ColliderData at Key. They are recomputed when the
		/// cache is null or empty, or when the thing has moved since ObstacleStartKey was stored.
		/// Returns null without collider data.
		/// </summary>
		protected virtual List<int> GetObstacle()
		{
			if (this.ColliderData == null)
			{
				return null;
			}
			if (this.m_lisObstacles == null || this.m_lisObstacles.Count == 0 || this.ObstacleStartKey != this.Key)
			{
				this.m_lisObstacles = this.ColliderData.GetObstacle(this.Key);
				this.ObstacleStartKey = this.Key;
			}
			return this.m_lisObstacles;
		}

		/// <summary>
		/// Removes each covered cell from any Storage, Plant or DisciplePlant area.
		/// </summary>
		protected void ClearRoomAtObstacle()
		{
			foreach (int key in this.GetObstacleKeys())
			{
				AreaBase storage = AreaMgr.Instance.CheckArea(key, "Storage");
				if (storage != null)
				{
					storage.RemoveGrid(key);
				}
				AreaBase plant = AreaMgr.Instance.CheckArea(key, "Plant");
				if (plant != null)
				{
					plant.RemoveGrid(key);
				}
				plant = AreaMgr.Instance.CheckArea(key, "DisciplePlant");
				if (plant != null)
				{
					plant.RemoveGrid(key);
				}
			}
		}

		/// <summary>
		/// Acts only in QuickBuild mode. The requested types become a bitmask; for example, Plant
		/// and Item set bits 1&lt;&lt;Plant and 1&lt;&lt;Item. Each cell's list is copied because
		/// removal can change it, and only plants and items are removed even if other types are in
		/// the mask.
		/// </summary>
		protected void ClearThingAtObstacle(params g_emThingType[] para)
		{
			if (GameMain.Instance.QuickBuild)
			{
				int mask = 0;
				foreach (g_emThingType type in para)
				{
					mask |= 1 << (int)type;
				}
				foreach (int key in this.GetObstacleKeys())
				{
					List<Thing> gridThings = this.map.Things.GetThingsAtGrid(key);
					if (gridThings != null)
					{
						List<Thing> things = new List<Thing>(gridThings);
						foreach (Thing thing in things)
						{
							if ((1 << (int)thing.ThingType & mask) != 0)
							{
								if (thing.ThingType == g_emThingType.Plant || thing.ThingType == g_emThingType.Item)
								{
									ThingMgr.Instance.RemoveThing(thing, false, false);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A custom name wins, then def.ThingName, then def.Name.
		/// </summary>
		public virtual string GetName()
		{
			if (!string.IsNullOrEmpty(this.m_szName))
			{
				return this.m_szName;
			}
			string name = this.def.Name;
			if (!string.IsNullOrEmpty(this.def.ThingName))
			{
				name = this.def.ThingName;
			}
			return name;
		}

		public virtual string GetNameSuffix()
		{
			return null;
		}

		public virtual string GetDesc()
		{
			if (!string.IsNullOrEmpty(this.m_sDesc))
			{
				return this.m_sDesc;
			}
			return this.def.Desc;
		}

		public virtual string GetModPath()
		{
			if (!string.IsNullOrEmpty(this.m_sMod))
			{
				return this.m_sMod;
			}
			return this.def.ModPath;
		}

		/// <summary>
		/// The custom model wins, then the def's equipment model, else null.
		/// </summary>
		public virtual string GetEquptMod()
		{
			if (!string.IsNullOrEmpty(this.m_sEqMod))
			{
				return this.m_sEqMod;
			}
			if (this.def.Item != null && this.def.Item.Equip != null)
			{
				return this.def.Item.Equip.ModPath;
			}
			return null;
		}

		/// <summary>
		/// Walk cost must mirror SetupObstacle: 100 by default, 4 for Slow, 16 for Across, 32 for
		/// ThrowOver, subtracted from each cell recorded at setup. Using the recorded cells keeps
		/// removal correct after the thing moved. Minimap points are reset, the shadow is cleaned,
		/// and the obstacle cache is dropped.
		/// </summary>
		protected void RemoveObstacle()
		{
			if (this.m_lisLastObstacle != null && this.m_lisLastObstacle.Count > 0)
			{
				int cost = 100;
				if (this.def.ColliderKind == g_emColliderKind.Slow)
				{
					cost = 4;
				}
				if (this.def.ColliderKind == g_emColliderKind.Across)
				{
					cost = 16;
				}
				if (this.def.ColliderKind == g_emColliderKind.ThrowOver)
				{
					cost = 32;
				}
				for (int i = 0; i < this.m_lisLastObstacle.Count; i++)
				{
					this.map.AddNodeWalkCost(this.m_lisLastObstacle[i], -cost);
					if (this.ThingType == g_emThingType.Building)
					{
						MapRender.Instance.MiniMap.SetPoint(this.m_lisLastObstacle[i], MiniMapRender.MiniMapType.None);
					}
					if (this.ThingType == g_emThingType.Plant && this.def.Plant.CanMakeRoom > 0)
					{
						MapRender.Instance.MiniMap.SetPoint(this.m_lisLastObstacle[i], MiniMapRender.MiniMapType.None);
					}
				}
				this.m_lisLastObstacle.Clear();
			}
			if (this.def.CastShadow > 0 && this.m_bSetShadow)
			{
				this.CastOrCleanShadow(true);
				this.m_bSetShadow = false;
			}
			this.m_lisObstacles = null;
		}

		/// <summary>
		/// Calls RemoveObstacle first, so repeated setups do not stack walk costs. Each cell added
		/// is recorded in m_lisLastObstacle for the later removal. Buildings clear a plant whose
		/// PlantState value is 0 and paint wall or building minimap points; room-making plants
		/// paint mine points.
		/// </summary>
		protected void SetupObstacle()
		{
			this.RemoveObstacle();
			if (this.def.CastShadow > 0 && !this.m_bSetShadow)
			{
				this.CastOrCleanShadow(false);
				this.m_bSetShadow = true;
			}
			List<int> obstacle = this.GetObstacle();
			if (obstacle == null)
			{
				return;
			}
			for (int i = 0; i < obstacle.Count; i++)
			{
				int key = obstacle[i];
				int cost = 100;
				if (this.def.ColliderKind == g_emColliderKind.Slow)
				{
					cost = 4;
				}
				if (this.def.ColliderKind == g_emColliderKind.Across)
				{
					cost = 16;
				}
				if (this.def.ColliderKind == g_emColliderKind.ThrowOver)
				{
					cost = 32;
				}
				this.map.AddNodeWalkCost(key, cost);
				this.m_lisLastObstacle.Add(key);
				if (this.def.Type == g_emThingType.Building)
				{
					PlantThing plant = this.map.Things.GetThingAtGrid(key, g_emThingType.Plant) as PlantThing;
					if (plant != null && (int)plant.PlantState == 0)
					{
						ThingMgr.Instance.RemoveThing(plant, false, false);
					}
					if (this.def.Building.CanMakeRoom > 0)
					{
						MapRender.Instance.MiniMap.SetPoint(key, MiniMapRender.MiniMapType.Wall);
					}
					else
					{
						MapRender.Instance.MiniMap.SetPoint(key, MiniMapRender.MiniMapType.Building);
					}
				}
				if (this.ThingType == g_emThingType.Plant && this.def.Plant.CanMakeRoom > 0)
				{
					MapRender.Instance.MiniMap.SetPoint(key, MiniMapRender.MiniMapType.Mine);
				}
			}
		}

		/// <summary>
		/// Needs def.Element and a positive scale. Scale only changes the source strength, while
		/// the zero-power check uses ElementPower times absolute quality. Remove clears the stored
		/// source.
		/// </summary>
		protected void SetElement(bool remove = false, float scale = 1f)
		{
			if (this.def.Element == null || scale <= 0f)
			{
				return;
			}
			if (remove && this.ElementSource != null)
			{
				this.map.Effect.RemoveEffectSource(this.ElementSource);
				this.ElementSource = null;
			}
			else if (!remove)
			{
				g_emElementKind kind = this.def.Element.Kind;
				if (kind == g_emElementKind.None)
				{
					kind = this.ElementKind;
				}
				if (kind == g_emElementKind.None)
				{
					return;
				}
				float power = this.ElementPower * Mathf.Abs(this.GetQuality());
				if (power == 0f)
				{
					return;
				}
				// The map effect kind is computed from the element kind's numeric value, so both
				// enums have to keep their relative order. The radius passed is one less than the
				// def's.
				this.ElementSource = this.AddEffectSource(this.Key, (g_emMapEffectKind)(7 + (int)kind - 1), this.ElementPower * scale, this.def.Element.Failing, this.def.Element.FailRadius, this.def.Element.Radius - 1, 0f, false);
			}
		}

		/// <summary>
		/// Steps leave first, then PickUp undoes placement and working effects before the thing is
		/// marked invalid. C# and Lua destroy listeners, the fight body, messages and the Lua class
		/// are torn down after that, with OnDestroy last.
		/// </summary>
		public void Destroy(bool npcdestroy = false)
		{
			this.RemoveAllStep();
			this.PickUp();
			this.IsValid = false;
			if (this.EventOnDestroy != null)
			{
				this.EventOnDestroy(this);
			}
			if (this.FightBody != null)
			{
				this.FightBody.Destroy();
				this.FightBody = null;
			}
			MsgMgr.Instance.RemoveMsgByThing(this);
			if (this.luaclass != null)
			{
				this.luaclass.Destory();
				this.luaclass = null;
			}
			this.CallOnDestory_Lua();
			this.OnDestroy();
		}

		/// <summary>
		/// Per-frame update: ling-rate averaging, fight body, fire, attached steps, Lua class and
		/// OnStep, in that order.
		/// </summary>
		public void Step(float dt)
		{
			// Ling changes are averaged over at least one second. Example: two frames of 0.5 and
			// 0.6 with 2.2 collected give LingOffsetS = 2.2/1.1 = 2 per second.
			this.LingOffsetClear += dt;
			if (this.LingOffsetClear >= 1f)
			{
				this.LingOffsetS = this.LingOffsetTempS / this.LingOffsetClear;
				this.LingOffsetClear = 0f;
				this.LingOffsetTempS = 0f;
			}
			if (this.AtG && this.FightBody != null)
			{
				this.FightBody.Step(dt);
			}
			// Fire on the cell deals 4 per second per point of spread power. Using the Fire source
			// lets OnDeath spawn flame items. Plants and buildings show burning only if still on
			// the ground after the damage.
			if (this.AtG && this.CheckWorkingAfterPutdown() && !this.IsDeath && !this.IsHide && this.def.Flammability != null && this.Flammability > 0f && !GameMain.Instance.TeachMode)
			{
				int firePower = this.map.Spread.GetSpreadPower(this.Key, g_emSpreadKind.Fire);
				if (firePower > 0)
				{
					this.ReduceDamage((float)firePower * 4f * dt, null, g_emElementKind.None, g_emDamageSource.Fire, null);
					if (this.AtG)
					{
						if (this.ThingType == g_emThingType.Plant)
						{
							(this as PlantThing).View.OnFire();
						}
						else if (this.ThingType == g_emThingType.Building)
						{
							BuildingThing building = this as BuildingThing;
							building.View.OnFire();
						}
					}
				}
				else if (!GameMain.Instance.NoBurning && this.world.TolSecond - this.firecheck >= 60f && (int)this.world.Weather.CurWeather == 0 && this.Flammability > 0f && this.BurningPoint != 0f)
				{
					this.firecheck = this.world.TolSecond;
					TerrainDef terrain = this.map.Terrain.GetTerrain(this.Key);
					if (!terrain.IsWater)
					{
						float temperature = this.map.GetTemperature(this.Key);
						if (temperature > this.BurningPoint && World.RandomRate(this.Flammability))
						{
							this.map.Spread.SetSpread(this.Key, g_emSpreadKind.Fire, 1);
						}
					}
				}
			}
			// Steps run from last to first, so RemoveAt does not skip entries. Self-removal is
			// deferred until after Lua and OnStep have run.
			bool destroyThing = false;
			if (this.m_listStep != null)
			{
				int count = this.m_listStep.Count;
				for (int i = count - 1; i >= 0; i--)
				{
					ThingStepBase thingStep = this.m_listStep[i];
					switch (thingStep.Step(this, dt))
					{
					case ThingStepRes.emDestroySelf:
						thingStep.Leave(this);
						this.m_listStep.RemoveAt(i);
						EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
						break;
					case ThingStepRes.emDestroyThing:
						destroyThing = true;
						break;
					}
				}
			}
			// Errors from Lua or subclasses are logged, so the pending removal below still
			// happens.
			try
			{
				if (this.luaclass != null)
				{
					this.luaclass.Step(dt);
				}
				this.OnStep(dt);
			}
			catch (Exception ex)
			{
				KLog.Err(ex.ToString(), new object[0]);
			}
			if (destroyThing)
			{
				ThingMgr.Instance.RemoveThing(this, false, false);
			}
		}

		/// <summary>
		/// Returns 0 when this thing is in an unconnected room that does not contain okey. A thing
		/// without covered cells paths to its own Key. Otherwise each covered cell is tried:
		/// onlycheck or reaching okey itself returns the first hit. Other hits are ranked by
		/// squared distance times (MoveLock + 1); for example, distance 4 with MoveLock 2 scores
		/// 12.
		/// </summary>
		public int GetWalkAbleTouchGrid(int okey, g_emPathEndMode mode, bool onlycheck, bool fogfind)
		{
			if (this.AtRoom != null && !this.AtRoom.IsConnected && AreaMgr.Instance.CheckArea(okey, "Room") != this.AtRoom)
			{
				return 0;
			}
			List<int> obstacle = this.GetObstacle();
			if (obstacle == null || obstacle.Count == 0)
			{
				int path = this.map.CheckPath(okey, this.Key, mode, !onlycheck, fogfind);
				if (path > 0)
				{
					return path;
				}
				return 0;
			}
			int best = 0;
			float bestDistance = float.MaxValue;
			for (int i = 0; i < obstacle.Count; i++)
			{
				int key = obstacle[i];
				int grid = this.map.CheckPath(okey, key, mode, !onlycheck, fogfind);
				if (grid == 0)
				{
					continue;
				}
				if (onlycheck || grid == okey)
				{
					return grid;
				}
				int distance = GridMgr.Inst.sqrDistance(okey, grid);
				float moveLock = this.map.Effect.GetEffect(grid, g_emMapEffectKind.MoveLock, 0f, false);
				distance *= (int)moveLock + 1;
				if ((float)distance < bestDistance)
				{
					bestDistance = (float)distance;
					best = grid;
				}
			}
			return best;
		}

		/// <summary>
		/// nobase selects TouchOnly instead of Touch.
		/// </summary>
		public int GetWalkAbleTouchGrid(int okey, bool nobase = false, bool onlycheck = false, bool fogfind = true)
		{
			return this.GetWalkAbleTouchGrid(okey, nobase ? g_emPathEndMode.TouchOnly : g_emPathEndMode.Touch, onlycheck, fogfind);
		}

		/// <summary>
		/// Same search with another thing as the start, ranked by distance from its Key. There is
		/// no early return for a hit on that Key.
		/// </summary>
		public int GetWalkAbleTouchGrid(Thing thing, g_emPathEndMode mode, bool onlycheck = false, bool fogfind = true)
		{
			if (this.AtRoom != null && !this.AtRoom.IsConnected && AreaMgr.Instance.CheckArea(thing.Key, "Room") != this.AtRoom)
			{
				return 0;
			}
			List<int> obstacle = this.GetObstacle();
			if (obstacle == null || obstacle.Count == 0)
			{
				int path = this.map.CheckPath(thing, this.Key, mode, !onlycheck, fogfind);
				if (path > 0)
				{
					return path;
				}
				return 0;
			}
			int best = 0;
			float bestDistance = float.MaxValue;
			int thingKey = thing.Key;
			for (int i = 0; i < obstacle.Count; i++)
			{
				int key = obstacle[i];
				int grid = this.map.CheckPath(thing, key, mode, !onlycheck, fogfind);
				if (grid == 0)
				{
					continue;
				}
				if (onlycheck)
				{
					return grid;
				}
				int distance = GridMgr.Inst.sqrDistance(thingKey, grid);
				float moveLock = this.map.Effect.GetEffect(grid, g_emMapEffectKind.MoveLock, 0f, false);
				distance *= (int)moveLock + 1;
				if ((float)distance < bestDistance)
				{
					bestDistance = (float)distance;
					best = grid;
				}
			}
			return best;
		}

		public int GetWalkAbleTouchGrid(Thing thing, bool nobase = false, bool onlycheck = false, bool fogfind = true)
		{
			return this.GetWalkAbleTouchGrid(thing, nobase ? g_emPathEndMode.TouchOnly : g_emPathEndMode.Touch, onlycheck, fogfind);
		}

		/// <summary>
		/// The step is listed before Enter runs, so Enter already finds it attached.
		/// </summary>
		public ThingStepBase AddStep(ThingStepBase thingStep, params object[] objs)
		{
			if (this.m_listStep == null)
			{
				this.m_listStep = new List<ThingStepBase>();
			}
			this.m_listStep.Add(thingStep);
			thingStep.Enter(this, objs);
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
			return thingStep;
		}

		/// <summary>
		/// Leave runs for each removed step. ThingUpdate fires even when nothing matched.
		/// </summary>
		public void RemoveStep<T>() where T : ThingStepBase
		{
			if (this.m_listStep == null)
			{
				return;
			}
			this.m_listStep.RemoveAll(delegate(ThingStepBase thingStep)
			{
				if (thingStep is T)
				{
					thingStep.Leave(this);
					return true;
				}
				return false;
			});
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		/// <summary>
		/// Calls Leave on every step, but unlike RemoveStep it fires no ThingUpdate.
		/// </summary>
		public void RemoveAllStep()
		{
			if (this.m_listStep == null)
			{
				return;
			}
			foreach (ThingStepBase thingStep in this.m_listStep)
			{
				thingStep.Leave(this);
			}
			this.m_listStep.Clear();
		}

		public List<ThingStepBase> GetAllStep<T>() where T : ThingStepBase
		{
			if (this.m_listStep == null)
			{
				return null;
			}
			return this.m_listStep.FindAll((ThingStepBase thingStep) => thingStep is T);
		}

		/// <summary>
		/// Returns the first matching step, or null if none is attached.
		/// </summary>
		public T GetStep<T>() where T : ThingStepBase
		{
			if (this.m_listStep == null)
			{
				return null;
			}
			int index = this.m_listStep.FindIndex((ThingStepBase thingStep) => thingStep is T);
			if (index < 0)
			{
				return null;
			}
			return this.m_listStep[index] as T;
		}

		/// <summary>
		/// Keeps the exact position and derives the grid key from it. Drawing is skipped while
		/// loading, with nodraw, or for invisible defs.
		/// </summary>
		public void SetPostion(Vector3 pos, bool nodraw = false)
		{
			if (pos == this.Pos)
			{
				return;
			}
			this.Pos = pos;
			this.SetKey(this.map.World.Position2GridKey(pos), false, true);
			if (!nodraw && this.def.VisualAble > 0 && !WorldMgr.Instance.IsLoading)
			{
				this.Draw();
			}
		}

		/// <summary>
		/// Finishes loading after all objects exist. OnAfterLoad0, the bag, re-placement, Lua, the
		/// rate cache and OnAfterLoad run in that order, then tempdata is released and the steps
		/// are restored.
		/// </summary>
		public void AfterLoad()
		{
			this.OnAfterLoad0(this.tempdata);
			if (this.Bag != null)
			{
				this.Bag.AfterLoad(this);
			}
			// Placed things are re-put with must set, rerunning the put-down work. SetPostion
			// snaps Pos to the cell center, so NPCs get their saved exact position back.
			// SetPostion also skips drawing while loading, so other things are drawn here.
			if (this.AtG)
			{
				Vector3 pos = this.Pos;
				this.SetPostion(this.Key, true, true, true);
				if (this.def.Type == g_emThingType.Npc)
				{
					this.Pos = pos;
				}
				if (this.def.Type != g_emThingType.Npc)
				{
					this.Draw();
				}
			}
			if (this.luaclass != null)
			{
				this.luaclass.AfterLoad();
			}
			// Refreshes TempRate from the rate tag set during LoadSaveData.
			this.TempRate = this.Rate;
			this.OnAfterLoad(this.tempdata);
			this.tempdata = null;
			if (this.m_listStep != null)
			{
				foreach (ThingStepBase thingStep in this.m_listStep)
				{
					thingStep.AfterLoad(this);
				}
			}
		}

		protected virtual void OnAfterLoad0(SL_Thing data)
		{
		}

		protected virtual void OnAfterLoad(SL_Thing data)
		{
		}

		/// <summary>
		/// must forces the put-down path even on the same key. Pos is snapped to the cell center
		/// when udpatepos is set or Pos is still zero. Any exception is logged and the thing is
		/// removed.
		/// </summary>
		public void SetPostion(int gridkey, bool must = false, bool udpatepos = true, bool updatecreattime = true)
		{
			if (this.Key == gridkey && !must)
			{
				return;
			}
			try
			{
				this.SetKey(gridkey, must, updatecreattime);
				if (udpatepos || this.Pos == Vector3.zero)
				{
					this.Pos = GridMgr.Inst.Grid2Pos(this.Key);
				}
				if (this.def.VisualAble > 0 && !WorldMgr.Instance.IsLoading)
				{
					this.Draw();
				}
			}
			catch (Exception ex)
			{
				KLog.Err(ex.ToString(), new object[0]);
				ThingMgr.Instance.RemoveThing(this, true, false);
			}
		}

		/// <summary>
		/// Does nothing unless on the ground. It leaves the map, stops working effects, releases
		/// its count from a SpaceThing, clears any roof, and notifies the fight body, Lua and
		/// subclasses. Then it clears the drawing and resets Key and the first-render flag.
		/// </summary>
		public void PickUp()
		{
			if (!this.AtG)
			{
				return;
			}
			this.map.Things.RemoveThing(this);
			this.AtG = false;
			if (this.CheckWorkingAfterPutdown())
			{
				this.DoStopWorking();
			}
			if (this.SpaceThing != null)
			{
				if (this.Count > 0)
				{
					this.SpaceThing.PickOutThing(this.Count);
				}
				this.SpaceThing = null;
			}
			if (!string.IsNullOrEmpty(this.RoofDef))
			{
				this.RoofDef = null;
				this.ShowRoof();
			}
			if (this.FightBody != null)
			{
				this.FightBody.OnPickUp();
			}
			if (this.luaclass != null)
			{
				this.luaclass.PickUp();
			}
			this.OnPickUp();
			this.ClearDraw();
			this.Key = 0;
			this.m_bFrishRender = false;
			if (!(this is Npc))
			{
				MessageMgr.Instance.CheckThingConditionRemove(this);
			}
		}

		protected virtual void OnChangeKey(int old)
		{
		}

		/// <summary>
		/// When not on the ground, Key is set to -1 first, so first placement always proceeds. A
		/// new placement, or a forced one, runs the put-down work and sets AtG last; an ordinary
		/// move only calls OnMoved. When the cell changes, heat and light are rebuilt at the new
		/// Key.
		/// </summary>
		private void SetKey(int key, bool must = false, bool updatecreattime = true)
		{
			if (!this.AtG)
			{
				this.Key = -1;
			}
			if (this.Key == key && !must)
			{
				return;
			}
			int oldKey = this.Key;
			this.Key = key;
			if (this.map.CheckGridWalkAble(this.Key, false) && key != 0)
			{
				this.LastWalkable = this.Key;
			}
			if (!this.AtG || must)
			{
				if (!WorldMgr.Instance.IsLoading && updatecreattime)
				{
					this.CreateTime = this.world.TolSecond;
				}
				if (this.ThingType != g_emThingType.Building && this.CheckWorkingAfterPutdown())
				{
					this.DoPreWorking();
				}
				if (this.ThingType != g_emThingType.Npc && this.FightBody != null)
				{
					this.FightBody.OnPutDown();
				}
				if (this.luaclass != null)
				{
					this.luaclass.PutDown();
				}
				this.OnPutToGround();
				this.map.Things.AddThing(this);
				if (!WorldMgr.Instance.IsLoading && !string.IsNullOrEmpty(this.def.BindWeather))
				{
					this.world.Weather.BeginWeather(this.def.BindWeather, true, this.ID, false, null);
				}
				this.AtG = true;
			}
			else
			{
				this.OnMoved();
			}
			this.map.Things.UpdateThingKey(this, oldKey);
			this.OnChangeKey(oldKey);
			if (oldKey != this.Key && this.CheckWorkingAfterPutdown())
			{
				this.SetHeat(false);
				this.SetLight(false, null);
			}
		}

		protected virtual void OnPutToGround()
		{
		}

		protected virtual void OnPickUp()
		{
		}

		/// <summary>
		/// OnDraw is told whether this is the first draw since the last clear.
		/// </summary>
		public void Draw()
		{
			this.OnDraw(!this.m_bFrishRender);
			this.LastRenderKey = this.Key;
			if (!this.m_bFrishRender)
			{
				this.m_bFrishRender = true;
			}
		}

		public void ClearDraw()
		{
			this.OnClearDraw();
			this.m_bFrishRender = false;
		}

		/// <summary>
		/// Returns the first existing command if it is valid. Otherwise, for TreatHim and MoveToBed
		/// with more than 100 existing commands, all of them are flagged m_bDebugRemove. A new
		/// command is then added.
		/// </summary>
		public Command AddCommandIfNotExist(string type, params object[] param)
		{
			List<Command> commands = this.CheckCommand(type, true);
			if (commands != null && commands.Count > 0)
			{
				Command command = commands[0];
				if (command.IsValid())
				{
					return command;
				}
			}
			if (type == "TreatHim" || type == "MoveToBed")
			{
				if (commands != null && commands.Count > 100)
				{
					foreach (Command command2 in commands)
					{
						if (command2 != null)
						{
							command2.m_bDebugRemove = true;
						}
					}
				}
			}
			return this.AddCommand(type, param);
		}

		public void RemoveCommand(string type, bool debug = false)
		{
			CommandMgr.Instance.RemoveCommandByThing(this, type, debug);
		}

		public Command AddCommand(string type, params object[] param)
		{
			return CommandMgr.Instance.AddCommand(type, this, param);
		}

		public List<Command> CheckCommand(string type, bool checkcount = false)
		{
			return CommandMgr.Instance.CheckCommand(type, this, checkcount);
		}

		/// <summary>
		/// Keep is turned into an absolute world time. Example: keep 5 at TolSecond 100 stores 105;
		/// 0 leaves Keep unset.
		/// </summary>
		public CommandSimpleAction AddSimpleActionCommand(float dt, string ani, string dec, string flag = null, float keep = 0f, Command bindcmd = null, int maxcount = 0, string icon = null, string cmdname = "SimpleAction")
		{
			CommandSimpleAction command = CommandMgr.Instance.AddCommand(cmdname, this, new object[]
			{
				maxcount
			}) as CommandSimpleAction;
			command.Dt = dt;
			command.Ani = ani;
			command.Dec = dec;
			command.Flag = flag;
			command.Icon = icon;
			if (keep > 0f)
			{
				command.Keep = keep + this.world.TolSecond;
			}
			if (bindcmd != null)
			{
				command.bingcmd = bindcmd.ID;
			}
			return command;
		}

		/// <summary>
		/// Returns the first non-null valid command, or null.
		/// </summary>
		public Command CheckCommandSingle(string type, bool checkcount = false)
		{
			List<Command> commands = CommandMgr.Instance.CheckCommand(type, this, checkcount);
			if (commands == null || commands.Count == 0)
			{
				return null;
			}
			foreach (Command command in commands)
			{
				if (command != null && command.IsValid())
				{
					return command;
				}
			}
			return null;
		}

		/// <summary>
		/// Base things always run their working effects once placed; subclasses can opt out.
		/// </summary>
		public virtual bool CheckWorkingAfterPutdown()
		{
			return true;
		}

		/// <summary>
		/// Sets up obstacles, then element, fertility, heat, light and ling sources. Tall growing
		/// plants scale the element by growth, so level 7 gives 0.7. Glowing plants without a def
		/// light get a built-in light.
		/// </summary>
		protected void DoPreWorking()
		{
			this.SetupObstacle();
			float scale = 1f;
			if (this.ThingType == g_emThingType.Plant && this.def.GrowAble > 0 && this.def.Plant.Kind == g_emPlantKind.HighPlant)
			{
				PlantThing plant = this as PlantThing;
				int growLevel = plant.GrowProgresLevel;
				scale = (float)growLevel * 0.1f;
			}
			this.SetElement(false, scale);
			this.SetMapEffectAura_NoElement(false);
			if (this.ThingType == g_emThingType.Plant && (this as PlantThing).GlowPlant && this.def.Light == null)
			{
				this.SetLight(false, new LightData
				{
					Value = 40f,
					Radius = 3,
					Failing = 0.6f,
					FailRadius = 0,
					Color = "#1EE1F2A7"
				});
			}
		}

		/// <summary>
		/// Removal counterpart of DoPreWorking.
		/// </summary>
		protected void DoStopWorking()
		{
			this.SetElement(true, 1f);
			this.RemoveObstacle();
			this.SetMapEffectAura_NoElement(true);
		}

		/// <summary>
		/// Derives stats from the material. m_nMaxHp is the def value plus MaxHitPointsPerNum times
		/// stuffcount, plus each cost item's per-number value (1 without material data) times its
		/// count. Quality adds the material's BeMade quality and addling/10000 capped at 0.3; for
		/// example, addling 1000 gives 0.1. The total is clamped to 0..1. Hp ends at the new MaxHp.
		/// </summary>
		public void InheritDataFromMade(ThingDef stuff, int stuffcount, float addling, List<ItemGroup> costitem = null, float Qualityadd = 0f)
		{
			this.StuffDef = stuff;
			if (this.def.Flammability != null)
			{
				this.BurningPoint = this.def.Flammability.BurningPoint;
			}
			this.m_fFlammability = Mathf.Clamp(((this.def.Flammability != null) ? this.def.Flammability.Flammability : 0f) + ((stuff != null && stuff.Item.BeMaterial != null) ? stuff.Item.BeMaterial.FlammabilityWhenBeMain : 0f), 0f, 1f);
			this.m_nBeauty = ((stuff != null && stuff.Item.BeMaterial != null) ? stuff.Item.BeMaterial.BeautyWhenBeMain : this.def.Beauty);
			this.Rate = ((stuff != null && stuff.Item.BeMaterial != null) ? stuff.Item.BeMaterial.RateWhenBeMain : this.def.Rate);
			this.m_nMaxHp = this.def.MaxHitPoints + ((stuff != null && stuff.Item.BeMaterial != null) ? stuff.Item.BeMaterial.MaxHitPointsPerNum : 0f) * (float)stuffcount;
			this.BurningPoint = ((stuff != null && stuff.Item.BeMaterial != null && this.def.Flammability != null) ? stuff.Item.BeMaterial.BurningPointWhenBeMain : 0f) + this.BurningPoint;
			if (this.def.Ling != null)
			{
				this.LingV = this.def.Ling.LingNum;
			}
			this.AddLing(addling);
			if (costitem != null)
			{
				for (int i = 0; i < costitem.Count; i++)
				{
					ThingDef itemDef = ThingMgr.Instance.GetDef(g_emThingType.Item, costitem[i].Name);
					this.m_nMaxHp += ((itemDef.Item.BeMaterial != null) ? itemDef.Item.BeMaterial.MaxHitPointsPerNum : 1f) * (float)costitem[i].Count;
				}
			}
			if (stuff != null && stuff.Item != null && stuff.Item.BeMade != null)
			{
				Qualityadd += stuff.Item.BeMade.Quality;
			}
			if (addling > 0f)
			{
				Qualityadd += Mathf.Clamp(addling / 100f * 0.01f, 0f, 0.3f);
			}
			this.Quality = Mathf.Clamp(Qualityadd, 0f, 1f);
			this.StuffCount = stuffcount;
			this.OnInheritFromStuff(stuff, stuffcount, costitem, true);
			this.Hp = this.MaxHp;
		}

		/// <summary>
		/// With no roof, the tile is cleared only when not loading. A roof def sets the tile,
		/// tinted by the roof material's colour unless the roof forbids colour.
		/// </summary>
		public void ShowRoof()
		{
			if (string.IsNullOrEmpty(this.RoofDef))
			{
				if (!WorldMgr.Instance.IsLoading)
				{
					MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, this.Key, 0, 0, g_emThingDir.Down, null);
					this.OnShowRoof(false);
				}
				return;
			}
			ThingDef roof = ThingMgr.Instance.GetDef(g_emThingType.Building, this.RoofDef);
			MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, this.Key, 0, roof.TileID, g_emThingDir.Down, null);
			if (!string.IsNullOrEmpty(this.RoofStuff) && roof.Building.NoColour == 0)
			{
				MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingRoof, this.Key, 0, ThingMgr.Instance.GetDef(g_emThingType.Item, this.RoofStuff).Item.BeMaterial.ColorWhenBeRoof);
			}
			else
			{
				MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingRoof, this.Key, 0, Color.white);
			}
			this.OnShowRoof(true);
		}

		protected virtual void OnInheritFromStuff(ThingDef stuff, int stuffcount, List<ItemGroup> costitem, bool makeart = true)
		{
		}

		public virtual string GetDebugLog()
		{
			return string.Format("[{0}]{1} Gird:{2} Count:{3} Hp:{4}", new object[]
			{
				this.ID,
				this.def.Name,
				this.Key,
				this.Count,
				this.Hp
			});
		}

		/// <summary>
		/// Shows or recycles an element-range object only for things with an element source while
		/// Fengshui is on. The select marker itself is handled in OnSelected.
		/// </summary>
		public void Selected(bool select = true)
		{
			if (this.IsSelected == select)
			{
				return;
			}
			if (this.ElementSource != null && this.world.Fengshui)
			{
				if (select)
				{
					this.ElementArea = ResourceLoader.Inst.NewGameObject("ElementArea", string.Empty);
					this.ElementArea.GetComponent<ElementAreaShow>().Show(this);
				}
				else
				{
					ResourceLoader.Inst.Recycle(this.ElementArea, 0f);
					this.ElementArea = null;
				}
			}
			this.OnSelected(select);
		}

		/// <summary>
		/// The marker is created once at Pos and recycled on deselect.
		/// </summary>
		public virtual void OnSelected(bool select = true)
		{
			if (select)
			{
				if (this.SelectObj == null)
				{
					this.SelectObj = ResourceLoader.Inst.NewGameObject("SelectObj", string.Empty);
					this.SelectObj.transform.position = this.Pos;
				}
			}
			else
			{
				ResourceLoader.Inst.Recycle(this.SelectObj, 0f);
				this.SelectObj = null;
			}
			this.IsSelected = select;
		}

		protected virtual void OnMoved()
		{
		}

		public virtual void OnRot(g_emThingDir dir)
		{
		}

		public virtual void OnInit(ThingDef def, bool load = false)
		{
		}

		public virtual void OnShowRoof(bool v)
		{
		}

		protected virtual void OnDestroy()
		{
			if (!(this is Npc))
			{
				MessageMgr.Instance.CheckThingConditionRemove(this);
			}
		}

		protected virtual void OnStep(float dt)
		{
		}

		public virtual void OnDraw(bool frist)
		{
		}

		public virtual void OnClearDraw()
		{
		}

		public virtual void Render(float dt)
		{
		}

		protected virtual void OnAddHp(float value)
		{
		}

		protected virtual void OnEnterRoom(AreaRoom room)
		{
		}

		protected virtual void OnLeaveRoom()
		{
		}

		/// <summary>
		/// Cleaning falls back to the last recorded obstacle cells when the current list is empty.
		/// Things with no cells add or remove a shadow on their Key, sized by def.ShadowSize.
		/// </summary>
		public virtual void CastOrCleanShadow(bool clean = false)
		{
			List<int> obstacle = this.GetObstacle();
			if (clean && (obstacle == null || obstacle.Count == 0))
			{
				obstacle = this.m_lisLastObstacle;
			}
			if (obstacle == null || obstacle.Count == 0)
			{
				if (!clean)
				{
					MapRender.Instance.Shadow.AddGridShadow(this.Key, this.ID, this.def.ShadowSize.x, this.def.ShadowSize.y);
				}
				else
				{
					MapRender.Instance.Shadow.RemoveGridShadow(this.Key, this.ID);
				}
				return;
			}
			for (int i = 0; i < obstacle.Count; i++)
			{
				if (!clean)
				{
					MapRender.Instance.Shadow.AddGridShadow(obstacle[i], this.ID, this.def.ShadowSize.x, this.def.ShadowSize.y);
				}
				else
				{
					MapRender.Instance.Shadow.RemoveGridShadow(obstacle[i], this.ID);
				}
			}
		}

		protected virtual void OnGetSaveData(SL_Thing rs)
		{
		}

		protected virtual void OnLoadSaveData(SL_Thing rs)
		{
		}

		/// <summary>
		/// Values are written in a fixed order that LoadSaveData reads back one by one; any change
		/// must be mirrored there. NPCs append their exact x and y.
		/// </summary>
		public override SL_Thing GetSaveData()
		{
			SL_Thing data = new SL_Thing();
			data.Rate = this.TempRate;
			if (this.AtRoom != null)
			{
				data.AtRoomID = this.AtRoom.ID;
			}
			data.SetInt(this.ID);
			data.SetInt(this.Count);
			data.SetInt(this.Key);
			data.SetInt((int)this.ThingType);
			data.SetInt(this.IsValid ? 1 : 0);
			data.SetInt(this.AtG ? 1 : 0);
			data.SetInt((int)this.Dir);
			data.SetFloat(this.Hp);
			data.SetString(this.RoofDef);
			data.SetInt(this.m_SpaceID);
			data.SetFloat(this.LingV);
			data.SetFloat(this.Quality);
			data.SetFloat(this.m_fFlammability);
			data.SetInt(this.m_nBeauty);
			data.SetFloat(this.m_nMaxHp);
			data.SetString(this.m_szName);
			data.SetInt(this.LastWalkable);
			if (this.def.Type == g_emThingType.Npc)
			{
				data.SetFloat(this.Pos.x);
				data.SetFloat(this.Pos.y);
			}
			if (this.luaclass != null)
			{
				data.lua = this.luaclass.GetSaveData();
			}
			this.OnGetSaveData(data);
			return data;
		}

		/// <summary>
		/// Reads the same sequence. With no def, it stops after the shared fields, before the NPC
		/// position. Otherwise Init runs in load mode, Rate is restored, and data is kept in
		/// tempdata for AfterLoad. Lua load errors are logged, not thrown, only for things from a
		/// mod.
		/// </summary>
		public override void LoadSaveData(SL_Thing data)
		{
			if (data.AtRoomID > 0)
			{
				this.AtRoom = (AreaRoom)AreaMgr.Instance.FindAreaByID(data.AtRoomID);
			}
			this.ID = data.GetInt();
			this.Count = data.GetInt();
			this.Key = data.GetInt();
			this.ThingType = (g_emThingType)data.GetInt();
			this.IsValid = (data.GetInt() == 1);
			this.AtG = (data.GetInt() == 1);
			this.Dir = (g_emThingDir)data.GetInt();
			this.Hp = data.GetFloat();
			this.RoofDef = data.GetString();
			this.m_SpaceID = data.GetInt();
			this.LingV = data.GetFloat();
			this.Quality = data.GetFloat();
			this.m_fFlammability = data.GetFloat();
			this.m_nBeauty = data.GetInt();
			this.m_nMaxHp = data.GetFloat();
			this.m_szName = data.GetString();
			this.LastWalkable = data.GetInt();
			if (this.def == null)
			{
				return;
			}
			if (this.def.Type == g_emThingType.Npc)
			{
				this.Pos = new Vector3(data.GetFloat(), data.GetFloat(), 0f);
			}
			this.Init(this.def, true);
			this.Rate = data.Rate;
			this.tempdata = data;
			if (this.luaclass != null)
			{
				if (string.IsNullOrEmpty(this.def.FromMod))
				{
					this.luaclass.LoadData(data.lua);
				}
				else
				{
					try
					{
						this.luaclass.LoadData(data.lua);
					}
					catch (Exception ex)
					{
						KLog.Err("frommod:{0} def.Name:{1} loaddata throw exception:{2}", new object[]
						{
							this.def.FromMod,
							this.def.Name,
							ex.ToString()
						});
					}
				}
			}
			this.OnLoadSaveData(data);
		}

		public MapEffectSourceData ElementSource { get; protected set; }

		public MapEffectSourceData LightSource { get; private set; }

		/// <summary>
		/// Hook for subclasses to adjust an effect strength before it reaches the map.
		/// </summary>
		public virtual float GetEffectSourceValue(g_emMapEffectKind kind, float value)
		{
			return value;
		}

		/// <summary>
		/// Every effect source added by this class passes through GetEffectSourceValue.
		/// </summary>
		protected virtual MapEffectSourceData AddEffectSource(int key, g_emMapEffectKind kind, float value, float failing, int failr = 1, int maxR = 9999, float createtime = 0f, bool skipKey = false)
		{
			return this.map.Effect.AddEffectSource(key, kind, this.GetEffectSourceValue(kind, value), failing, failr, maxR, createtime, skipKey);
		}

		protected void SetMapEffectAura_NoElement(bool remove = false)
		{
			this.SetFertility(remove);
			this.SetHeat(remove);
			this.SetLight(remove, null);
			this.SetLing(remove);
		}

		/// <summary>
		/// Each kind sets its bit; for example, Fertility and Tempture set 1&lt;&lt;Fertility and
		/// 1&lt;&lt;Tempture.
		/// </summary>
		public void ResetMapEffectAura(params g_emMapEffectKind[] kinds)
		{
			int length = kinds.Length;
			int flag = 0;
			for (int i = 0; i < length; i++)
			{
				flag |= 1 << (int)kinds[i];
			}
			this.ResetMapEffectAura(flag);
		}

		/// <summary>
		/// Each selected kind is removed, then added again. Bit 0 triggers the light reset.
		/// </summary>
		public void ResetMapEffectAura(int flag)
		{
			this.CheckReset(flag, g_emMapEffectKind.Fertility, new Action<bool>(this.SetFertility), true);
			this.CheckReset(flag, g_emMapEffectKind.Fertility, new Action<bool>(this.SetFertility), false);
			this.CheckReset(flag, g_emMapEffectKind.Tempture, new Action<bool>(this.SetHeat), true);
			this.CheckReset(flag, g_emMapEffectKind.Tempture, new Action<bool>(this.SetHeat), false);
			this.CheckReset(flag, g_emMapEffectKind.LingAddion, new Action<bool>(this.SetLing), true);
			this.CheckReset(flag, g_emMapEffectKind.LingAddion, new Action<bool>(this.SetLing), false);
			if ((flag & 1) != 0)
			{
				this.SetLight(true, null);
				this.SetLight(false, null);
			}
		}

		private void CheckReset(int flag, g_emMapEffectKind effectKind, Action<bool> reset, bool v)
		{
			if ((flag & 1 << (int)effectKind) != 0)
			{
				reset(v);
			}
		}

		/// <summary>
		/// The def's aura shape is used if present, otherwise the material's; the value is the
		/// larger of the two. Example: def value 2 and material value 5 give 5 with the def's
		/// radius. A zero value adds nothing.
		/// </summary>
		public void SetFertility(bool remove = false)
		{
			if (remove)
			{
				if (this.m_cFertilityAddSource != null)
				{
					this.map.Effect.RemoveEffectSource(this.m_cFertilityAddSource);
				}
				this.m_cFertilityAddSource = null;
				return;
			}
			AuraData aura = null;
			float value = 0f;
			if (this.def.Fertility != null)
			{
				aura = this.def.Fertility;
				value = aura.Value;
			}
			if (this.StuffDef != null && this.StuffDef.Fertility != null)
			{
				aura = (aura ?? this.StuffDef.Fertility);
				value = Mathf.Max(this.StuffDef.Fertility.Value, value);
			}
			if (aura == null || value == 0f)
			{
				return;
			}
			if (this.m_cFertilityAddSource != null)
			{
				this.map.Effect.RemoveEffectSource(this.m_cFertilityAddSource);
			}
			this.m_cFertilityAddSource = this.AddEffectSource(this.Key, g_emMapEffectKind.Fertility, value, aura.Failing, aura.FailRadius, aura.Radius, 0f, aura.SkipSelf > 0);
		}

		/// <summary>
		/// Re-adding first removes the old source. With material heat, the value is scaled by
		/// StuffCount/4 (at least 1/4). Example: value 8 with StuffCount 2 gives 4. The result is
		/// multiplied by absolute quality.
		/// </summary>
		public void SetHeat(bool remove = false)
		{
			if (remove && this.m_cHeatSource != null)
			{
				this.map.Effect.RemoveEffectSource(this.m_cHeatSource);
				this.m_cHeatSource = null;
				return;
			}
			if (!remove)
			{
				if (this.m_cHeatSource != null)
				{
					this.SetHeat(true);
				}
				HeatData heat = null;
				float value = 0f;
				if (this.def.Heat != null)
				{
					heat = this.def.Heat;
					value = heat.Value;
				}
				if (this.StuffDef != null && this.StuffDef.Heat != null)
				{
					if (heat == null)
					{
						heat = this.StuffDef.Heat;
						value = heat.Value;
					}
					else
					{
						value = Mathf.Max(value, this.StuffDef.Heat.Value);
					}
					value *= Mathf.Max(1f, (float)this.StuffCount) / 4f;
				}
				if (heat == null || value == 0f)
				{
					return;
				}
				this.m_cHeatSource = this.AddEffectSource(this.Key, g_emMapEffectKind.Tempture, value * Mathf.Abs(this.GetQuality()), heat.Failing, heat.FailRadius, heat.Radius - 1, 0f, heat.SkipSelf > 0);
			}
		}

		/// <summary>
		/// The light passed in is used only when neither def nor material has one. Any previous
		/// source is removed before the new one is added, and LightColor takes the chosen light's
		/// colour.
		/// </summary>
		public void SetLight(bool remove = false, LightData light = null)
		{
			if (remove && this.LightSource != null)
			{
				this.map.Effect.RemoveEffectSource(this.LightSource);
				this.LightSource = null;
				return;
			}
			if (!remove)
			{
				LightData lightData = null;
				float value = 0f;
				if (this.def.Light != null)
				{
					lightData = this.def.Light;
					value = lightData.Value;
				}
				if (this.StuffDef != null && this.StuffDef.Light != null)
				{
					if (lightData == null)
					{
						lightData = this.StuffDef.Light;
						value = lightData.Value;
					}
					else
					{
						value = Mathf.Max(value, this.StuffDef.Light.Value);
					}
				}
				if (lightData == null && light != null)
				{
					lightData = light;
					value = lightData.Value;
				}
				if (lightData == null || value == 0f)
				{
					return;
				}
				if (this.LightSource != null)
				{
					this.SetLight(true, null);
				}
				this.LightSource = this.AddEffectSource(this.Key, g_emMapEffectKind.Light, value * Mathf.Abs(this.GetQuality()), lightData.Failing, lightData.FailRadius, lightData.Radius, 0f, lightData.SkipSelf > 0);
				this.LightColor = lightData.Color;
			}
		}

		/// <summary>
		/// Handles two parts independently: a LingAddion map effect that starts from CreateTime,
		/// and a ling-map source tracked by its ID.
		/// </summary>
		protected void SetLing(bool remove = false)
		{
			if (this.def.Ling == null)
			{
				return;
			}
			if (this.def.Ling.AddionLing != 0f)
			{
				if (!remove)
				{
					this.m_cLingAddSource = this.AddEffectSource(this.Key, g_emMapEffectKind.LingAddion, this.def.Ling.AddionLing * Mathf.Abs(this.GetQuality()), this.def.Ling.AddionFailing, this.def.Ling.AddionFailRadius, this.def.Ling.AddionRadius - 1, this.CreateTime, this.def.Ling.SkipSelf > 0);
				}
				else if (this.m_cLingAddSource != null)
				{
					this.map.Effect.RemoveEffectSource(this.m_cLingAddSource);
					this.m_cLingAddSource = null;
				}
			}
			if (this.def.Ling.LingSource > 0f)
			{
				if (!remove)
				{
					this.m_nLingSourceID = this.map.Ling.AddLingSource(new List<int>
					{
						this.Key
					}, this.def.Ling.LingSource);
				}
				else
				{
					this.map.Ling.RemoveLingSource(this.m_nLingSourceID);
				}
			}
		}

		public int CheckSpecialFlag(g_emNpcSpecailFlag name)
		{
			return this.CheckSpecialFlag((int)name);
		}

		/// <summary>
		/// Absent flags read as 0.
		/// </summary>
		public int CheckSpecialFlag(int name)
		{
			if (this.SpecialFlag == null)
			{
				return 0;
			}
			int value = 0;
			this.SpecialFlag.TryGetValue(name, out value);
			return value;
		}

		public bool HasSpecialFlag(g_emNpcSpecailFlag name)
		{
			return this.CheckSpecialFlag(name) > 0;
		}

		public bool HasSpecialFlag(int name)
		{
			return this.CheckSpecialFlag(name) > 0;
		}

		public void AddSpecialFlag(g_emNpcSpecailFlag name, int count = 1)
		{
			this.AddSpecialFlag((int)name, count);
		}

		/// <summary>
		/// Overwrites the value; the handler gets both the new and the old value.
		/// </summary>
		public void SetSpecialFlag(int name, int v = 1)
		{
			if (this.SpecialFlag == null)
			{
				this.SpecialFlag = new Dictionary<int, int>();
			}
			int oldValue = 0;
			this.SpecialFlag.TryGetValue(name, out oldValue);
			this.SpecialFlag[name] = v;
			SpecialFlagHandler.HandleFlag(this, name, v, oldValue);
		}

		/// <summary>
		/// Flags are counters; adding 1 to 2 stores 3.
		/// </summary>
		public void AddSpecialFlag(int name, int count = 1)
		{
			if (this.SpecialFlag == null)
			{
				this.SpecialFlag = new Dictionary<int, int>();
			}
			int oldValue = 0;
			this.SpecialFlag.TryGetValue(name, out oldValue);
			int newValue = oldValue + count;
			this.SpecialFlag[name] = newValue;
			SpecialFlagHandler.HandleFlag(this, name, newValue, oldValue);
		}

		public void SetSpecialFlag(g_emNpcSpecailFlag name, int v = 1)
		{
			this.SetSpecialFlag((int)name, v);
		}

		public void SubSpecialFlag(g_emNpcSpecailFlag name, int count = 1)
		{
			this.SubSpecialFlag((int)name, count);
		}

		/// <summary>
		/// The entry is removed only when it reaches exactly 0; for example, 2 minus 1 keeps 1. The
		/// handler gets the old value as new plus count.
		/// </summary>
		public void SubSpecialFlag(int name, int count = 1)
		{
			if (this.SpecialFlag == null)
			{
				return;
			}
			if (!this.SpecialFlag.ContainsKey(name))
			{
				return;
			}
			int newValue = this.SpecialFlag[name] - count;
			if (newValue == 0)
			{
				this.SpecialFlag.Remove(name);
			}
			else
			{
				this.SpecialFlag[name] = newValue;
			}
			SpecialFlagHandler.HandleFlag(this, name, newValue, newValue + count);
		}

		/// <summary>
		/// The handler is told the value dropped to 0 from what it was.
		/// </summary>
		public void RemoveSpecialFlag(int name)
		{
			if (this.SpecialFlag == null)
			{
				return;
			}
			int oldValue = 0;
			this.SpecialFlag.TryGetValue(name, out oldValue);
			this.SpecialFlag.Remove(name);
			SpecialFlagHandler.HandleFlag(this, name, 0, oldValue);
		}

		public void RemoveSpecialFlag(g_emNpcSpecailFlag name)
		{
			this.RemoveSpecialFlag((int)name);
		}

		/// <summary>
		/// Duplicates by name are allowed; RemoveBtnData drops every entry with that name.
		/// </summary>
		public void AddBtnData(string name, string icon, string lua, string desc, string cmd = null)
		{
			if (this.btns == null)
			{
				this.btns = new List<LuaBtnData>();
			}
			this.btns.Add(new LuaBtnData
			{
				desc = desc,
				icon = icon,
				lua = lua,
				name = name,
				cmd = cmd
			});
		}

		public void RemoveBtnData(string name)
		{
			if (this.btns == null)
			{
				return;
			}
			this.btns.RemoveAll((LuaBtnData d) => d.name == name);
		}

		public void ClearBtnData()
		{
			if (this.btns == null)
			{
				return;
			}
			this.btns.Clear();
		}

		/// <summary>
		/// One listener per key; the same key replaces the earlier function.
		/// </summary>
		public void AddListenOnDestroy(string k, LuaFunction func)
		{
			if (this.EventOnDestroy_Lua == null)
			{
				this.EventOnDestroy_Lua = new Dictionary<string, LuaFunction>();
			}
			this.EventOnDestroy_Lua[k] = func;
		}

		public void RemoveListenOnDestroy(string k)
		{
			if (this.EventOnDestroy_Lua == null)
			{
				return;
			}
			this.EventOnDestroy_Lua.Remove(k);
		}

		/// <summary>
		/// Destroy calls this; each Lua listener gets the ID and the thing.
		/// </summary>
		public void CallOnDestory_Lua()
		{
			if (this.EventOnDestroy_Lua == null)
			{
				return;
			}
			foreach (KeyValuePair<string, LuaFunction> pair in this.EventOnDestroy_Lua)
			{
				pair.Value.Call(new object[]
				{
					this.ID,
					this
				});
			}
		}

        [JsonProperty]
        public string m_sDesc;

        [JsonProperty]
        public string m_sMod;

        [JsonProperty]
        public string m_sEqMod;

        [JsonProperty]
        public int StoryCMD;

        [JsonProperty]
        protected bool Hide;

        /// <summary>
        /// Bitmask read by CanStack; see SetNoStackFlag.
        /// </summary>
        [JsonProperty]
        public int NoStackFlag;

        public ThingClassBase luaclass;

        /// <summary>
        /// Steps updated by Step, in reverse order.
        /// </summary>
        [JsonProperty]
        public List<ThingStepBase> m_listStep;

		public bool IsInAreaLife;
		public bool IsThingsDataAdd;

        /// <summary>
        /// False until the first Draw after a clear; OnDraw receives the negation.
        /// </summary>
        protected bool m_bFrishRender;

		/// <summary>
		/// Key at which m_lisObstacles was computed.
		/// </summary>
		private int ObstacleStartKey;

		public Action<Thing> EventOnDestroy;

		public Action<Thing, int> EventOnCountChange;

		private Map _map;

		private World _world;

		/// <summary>
		/// Guards that keep the shadow, fog, light and missile set/remove pairs from running twice.
		/// </summary>
		private bool m_bSetShadow;

		private bool m_bSetFogBlock;

		private bool m_bSetLightBlock;

		private bool m_bSetMissileBlock;

		/// <summary>
		/// ID returned by the ling map when the ling source was added.
		/// </summary>
		private int m_nLingSourceID;

		protected GameObject SelectObj;
		
		protected float m_fFlammability;

		protected float m_nMaxHp;

		protected string m_szName;

		/// <summary>
		/// Measured ling change per second, updated in Step.
		/// </summary>
		protected float LingOffsetS;

		private float LingOffsetTempS;

		private int lastLingLoop;

		/// <summary>
		/// TolSecond of the last ignition check.
		/// </summary>
		private float firecheck;

		private float LingOffsetClear;

		private GameObject ElementArea;

		/// <summary>
		/// Save record held between LoadSaveData and AfterLoad.
		/// </summary>
		public SL_Thing tempdata;

		private MapEffectSourceData m_cHeatSource;

		private MapEffectSourceData m_cLingAddSource;

		private MapEffectSourceData m_cFertilityAddSource;

		[JsonProperty]
		protected Dictionary<int, int> SpecialFlag;

		[JsonProperty]
		public List<LuaBtnData> btns;

		public Dictionary<string, LuaFunction> EventOnDestroy_Lua;
		public int HotKey = -1;

		/// <summary>
		/// Cells registered with the map by SetupObstacle, so RemoveObstacle undoes exactly those.
		/// </summary>
		protected List<int> m_lisLastObstacle = new List<int>();

		/// <summary>
		/// Cache filled by GetObstacle; null after RemoveObstacle.
		/// </summary>
		private List<int> m_lisObstacles = new List<int>();
    }
}
