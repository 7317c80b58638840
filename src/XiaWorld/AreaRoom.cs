/*
 * Models an enclosed room built from area grids: the things and NPCs inside, the wall and door
 * things bounding it, and the owners of sleep-tagged buildings in it. UpdateRoom rebuilds these
 * lists from the map. Enter and leave hooks keep them current and call UpdateData, which only sets
 * a flag. Step runs at a random 0.1–0.5 s interval, eases the temperature toward the global value
 * plus a heat offset, and runs DoUpdateData once if the flag is set. DoUpdateData recomputes
 * beauty, impression, layout and the fengshui score, applies fengshui-item modifiers to NPCs, and
 * reports rank changes to the school and to owners.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;
using XiaWorld.Modifier;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class AreaRoom: AreaBase
    {
		[JsonProperty]
		private float m_fTemperature;
		/// <summary>
		/// Not serialized; DoUpdateData rebuilds it from the heat of the wall materials.
		/// </summary>
		private float m_fTemperatureWall;
		[JsonProperty]
		private float m_fTemperatureOffset;

		/// <summary>
		/// Number of fengshui items that carry modifiers, counted by the last DoUpdateData.
		/// </summary>
		public int TongLingFengshuiItemCount;

		/// <summary>
		/// Countdown in seconds until Step next recalculates; it is reset to a random value after
		/// each recalculation.
		/// </summary>
		private float lastupdate;

		public AreaRoom() : base(null)
        {
		}

		public bool IsConnected
		{
			get
			{
				// A room counts as connected as soon as one door is part of its boundary.
				return m_lisDoors.Count > 0;
			}
		}

		public float Temperature
		{
			get
			{
				// The offset is added to the eased base temperature, and the result is floored at
				// -273.
				return Mathf.Max(-273f, m_fTemperature + m_fTemperatureOffset);
			}
		}

		/// <summary>
		/// Grid count plus wall count, so walls also dilute BeautyValue.
		/// </summary>
		public int RoomSize { get; private set; }

		public List<Thing> m_lisThingsInRoom = new List<Thing>();
		public List<Thing> m_lisWalls = new List<Thing>();
		public List<Thing> m_lisDoors = new List<Thing>();
		/// <summary>
		/// NPCs owning sleep-tagged buildings in the room; their fengshui rank modifier follows
		/// this room.
		/// </summary>
		public List<Npc> m_lisOwner = new List<Npc>();

		/// <summary>
		/// Set when two or more doors open onto cells without a rated room.
		/// </summary>
		public bool FengshuiOut { get; private set; }
		public float ImpressionValue { get; private set; }
		public float LayoutValue { get; private set; }
		public float BeautyValue { get; private set; }
		public float FengshuiValue { get; private set; }
		public g_emRoomKind RoomKind { get; private set; }

		/// <summary>
		/// LastFengshuiItemValue holds each item's signed contribution in the same order, but it is
		/// filled only when the rank is not None.
		/// </summary>
		public List<ItemThing> LastFengshuiItem = new List<ItemThing>();
		public List<float> LastFengshuiItemValue = new List<float>();
		/// <summary>
		/// Total GetFsSubValue from LongXianJi things in the room, subtracted from FengshuiValue.
		/// </summary>
		public float DragonHoleSub { get; private set; }

		public g_emFengshuiRank FengShui
		{
			get
			{
				return GameDefine.GetRoomFengshui(FengshuiValue);
			}
		}

		protected override void OnInit(AreaTypeDef def)
		{
			NeedUpdate = true;
			if (string.IsNullOrEmpty(Name))
			{
				Name = TFMgr.Get("房间");
			}
			HasHUD = true;
            UILogicMgr.Instance.ShowMiniHelp(19, true);
        }

		public BuildingThing FindBuilding(Npc npc, int r, string tag, int okey = 0, bool needworkspace = false, bool issort = false, int tagmin = 0, int tagmax = 9999, Func<BuildingThing, bool> con = null, string thingname = null)
		{
			// Limits the search to things currently in this room.
			return map.Things.FindBuilding(m_lisThingsInRoom, npc, r, tag, okey, needworkspace, issort, tagmin, tagmax, con, thingname, false);
		}

        protected override void OnBuildingEnter(int key, BuildingThing thing)
        {
        }

        protected override void OnBuildingLeave(int key, BuildingThing thing)
        {
        }

        /// <summary>
        /// For each door, this takes a walkable cell within radius 3 that lies outside every room
        /// and keeps the one nearest okey by squared distance. It returns 0 when there are no doors
        /// or no such cell. For example, door cells at squared distances 9 and 4 yield the second.
        /// </summary>
        public int GetNearestEnterSpace(int okey)
		{
			if (m_lisDoors == null || m_lisDoors.Count == 0)
			{
				return 0;
			}
			int num = int.MaxValue;
			int result = 0;
			foreach (Thing thing in m_lisDoors)
			{
				int walkableAround = thing.map.GetWalkableAround(thing.Key, 3, true, 0, (int node) => AreaMgr.Instance.CheckArea(node, "Room") == null);
				if (walkableAround > 0)
				{
					int num2 = GridMgr.Inst.sqrDistance(okey, walkableAround);
					if (num2 < num)
					{
						result = walkableAround;
						num = num2;
					}
				}
			}
			return result;
		}

		public void AddOwner(Npc npc)
		{
			// Null and repeated owners are ignored. During loading the owner is only recorded, and
			// neither the modifier nor a recompute is triggered.
			if (npc == null || m_lisOwner.Contains(npc))
			{
				return;
			}
			m_lisOwner.Add(npc);
			if (!WorldMgr.Instance.IsLoading)
			{
				UpdateFengshuiModifier(npc, false);
				UpdateData(1);
			}
		}

		public void RemoveOwner(Npc npc)
		{
            m_lisOwner.Remove(npc);
            // Unlike AddOwner, the rank modifier is stripped even during loading.
            UpdateFengshuiModifier(npc, true);
			if (!WorldMgr.Instance.IsLoading)
			{
				UpdateData(1);
			}
		}

		public void OnWallLeave(Thing t)
		{
			// Losing any bounding wall dissolves the room: its walls are unregistered and every
			// grid is dropped.
			if (m_lisWalls.Contains(t))
			{
				AreaMgr.Instance.RegiestWall(this, m_lisWalls, true);
				RemoveAllGrid();
			}
		}

		protected override void OnRemoveGird(int key)
		{
			// NPCs are scanned separately from the things at the grid, matching OnAddGird, so both
			// leave before the life area and shadow are removed.
			List<Thing> thingsAtGrid = map.Things.GetThingsAtGrid(key);
			if (thingsAtGrid != null)
			{
				for (int i = 0; i < thingsAtGrid.Count; i++)
				{
					ThingLeave(key, thingsAtGrid[i]);
				}
			}
			foreach (Npc npc in map.Things.m_lisNpcs)
			{
				if (npc.IsValid && npc.Key == key)
				{
					ThingLeave(key, npc);
				}
			}
			map.RemoveLifeArea(key, true);
			MapRender.Instance.Shadow.RemoveGridShadow(key, ID);
		}

		protected override void OnAfterLoad()
		{
			// Re-adding each grid re-enters its contents. UpdateRoom then rebuilds walls and
			// doors, and OnAfterLoad2 flags a full recompute.
			foreach (int key in m_lisGrids)
			{
				OnAddGird(key);
			}
			UpdateRoom();
		}

		protected override void OnAfterLoad2()
		{
			base.OnAfterLoad2();
			UpdateData(1);
		}

		protected override void OnAddGird(int key)
		{
			List<Thing> thingsAtGrid = map.Things.GetThingsAtGrid(key);
			if (thingsAtGrid != null)
			{
				for (int i = 0; i < thingsAtGrid.Count; i++)
				{
					ThingEnter(key, thingsAtGrid[i]);
				}
			}
			foreach (Npc npc in map.Things.m_lisNpcs)
			{
				if (npc.IsValid && npc.Key == key)
				{
					ThingEnter(key, npc);
				}
			}
			map.AddLifeArea(key, true);
			MapRender.Instance.Shadow.AddGridShadow(key, ID, 1f, 2f);
		}

		protected override void OnThingEnter(int key, Thing thing)
		{
			// A sleep-tagged building brings its owners in as room owners.
			if (thing.def.Type == g_emThingType.Building && thing.TagData.CheckTag("Sleep") > 0)
			{
				BuildingThing buildingThing = thing as BuildingThing;
				foreach (Npc npc in buildingThing.Owners)
				{
					AddOwner(npc);
				}
			}
			thing.EnterRoom(this);
			if (!m_lisThingsInRoom.Contains(thing))
			{
				m_lisThingsInRoom.Add(thing);
				if (thing.ThingType == g_emThingType.Building)
				{
					BuildingThing buildingThing2 = (BuildingThing)thing;
					// Unfinished buildings stay listed but return before updating their view or
					// flagging a recompute.
					if (buildingThing2.BuildingState < g_emBuildingState.Working)
					{
						return;
					}
					if (buildingThing2.View != null)
					{
						buildingThing2.View.EnterRoom();
					}
				}
				// NPC entries are flagged through OnNpcEnterArea instead.
				if (thing.ThingType != g_emThingType.Npc)
				{
					UpdateData(1);
				}
			}
		}

		/// <summary>
		/// 0 means idle. 1 is a full recompute that also flags neighbouring rooms across doors with
		/// 2. 2 recomputes without flagging neighbours, so rooms do not re-trigger each other
		/// endlessly. The last UpdateData call wins, so a pending 1 overwritten by 2 does not
		/// propagate.
		/// </summary>
		private int UpdateDataFlag = 1;

		public void UpdateData(int flag = 1)
		{
			UpdateDataFlag = flag;
		}

		public void OnBuildingFinished(int key, BuildingThing building)
		{
			UpdateData(1);
		}

		public Dictionary<g_emRoomKind, int> RoomFengshuiRs = new Dictionary<g_emRoomKind, int>();

		protected override void OnNpcEnterArea(Npc npc, int key)
		{
			// A living Wisdom NPC receives the modifiers of the room's current fengshui items,
			// with each sign following the item's FengshuiActive. Modifiers already bound for that
			// item and room are skipped.
			if (!npc.IsDeath && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
			{
				foreach (ItemThing itemThing in LastFengshuiItem)
				{
					if (itemThing.FengshuiItem.Modifiers != null && itemThing.FengshuiItem.Modifiers.Count > 0)
					{
						for (int i = 0; i < itemThing.FengshuiItem.Modifiers.Count; i++)
						{
							string modifier = itemThing.FengshuiItem.Modifiers[i];
							EnableFSItemModifier(itemThing.ID, modifier, npc, itemThing.FengshuiActive, itemThing.FengshuiItem.GetModidierScale(i), 1);
						}
					}
				}
			}
			UpdateData(1);
			base.OnNpcEnterArea(npc, key);
		}

		protected override void OnNpcLeaveArea(Npc npc, int key)
		{
			// Leaving only flags a recompute; room-bound item modifiers are not removed here.
			UpdateData(1);
			base.OnNpcLeaveArea(npc, key);
		}

		protected override void OnThingLeave(int key, Thing thing)
		{
			// This uses the same > 0 check as the enter path. The owners are copied first because
			// RemoveOwner can change the list being iterated.
			if (thing.def.Type == g_emThingType.Building && thing.TagData.CheckTag("Sleep") > 0)
			{
				BuildingThing buildingThing = thing as BuildingThing;
				List<Npc> list = new List<Npc>();
				list.AddRange(buildingThing.Owners);
				foreach (Npc npc in list)
				{
					RemoveOwner(npc);
				}
			}
			thing.LeaveRoom();
			m_lisThingsInRoom.Remove(thing);
			if (thing.ThingType == g_emThingType.Building)
			{
				BuildingThing buildingThing2 = (BuildingThing)thing;
				if (buildingThing2.BuildingState < g_emBuildingState.Working)
				{
					return;
				}
				if (buildingThing2.View != null)
				{
					buildingThing2.View.LeaveRoom();
				}
			}
			if (thing.ThingType == g_emThingType.Item)
			{
				// The effect plays only for active items outside loading. Resetting the state to 0
				// makes the next activation or deactivation in any room run its modifiers and
				// effect again.
				if (!WorldMgr.Instance.IsLoading)
				{
                    ItemThing itemThing = thing as ItemThing;
					if(itemThing.FengshuiActive)
					{
                        EffectPool.Instance.GetEffect(100007, thing.ViewPos, 3f);
                    }
                }
				(thing as ItemThing).FengshuiActiveState = 0;
			}
			if (thing.ThingType != g_emThingType.Npc)
			{
				UpdateData(1);
			}
		}

		public float GetBeautyEvaluate()
		{
			// Lerp clamps its factor to 0..1, so a BeautyValue of 4 gives 0.5, and 8 or more gives
			// 1.
			return Mathf.Lerp(0f, 1f, BeautyValue / 8f);
		}

		public float GetCleanEvaluate()
		{
			return 1f;
		}

		public float GetImpressionEvaluate()
		{
			// Same scaling as beauty: an ImpressionValue of 2 gives 0.25.
			return Mathf.Lerp(0f, 1f, ImpressionValue / 8f);
		}

		public float GetLayoutEvaluate()
		{
			// Returned raw: grid-occupying cells per grid, not clamped.
			return LayoutValue;
		}

		public override void OnRemove()
		{
			// Clears this room's fengshui entry held by SchoolMgr.
			SchoolMgr.Instance.RemoveUnitFengshui(ID);
		}

		public override void Step(float dt)
		{
			if (WorldMgr.Instance.IsLoading)
			{
				return;
			}
			// Each throttled call only subtracts dt. The dt used in the lerps below is the current
			// call's dt, not the elapsed interval.
			if (lastupdate > 0f)
			{
				lastupdate -= dt;
				return;
			}
			lastupdate = World.RandomRange(0.1f, 0.5f);
			// Only valid things count: buildings must be Working and, if machine-driven, driving.
			// A def's own heat overrides its material heat. For example, def RoomValue 2 with
			// Failing 1 in 10 grids adds 2*25/10 = 5. Material RoomValue 2 with StuffCount 8 adds
			// 2*25*8/4/10 = 10.
			float heatSum = 0f;
			int count = m_lisThingsInRoom.Count;
			for (int i = 0; i < count; i++)
			{
				Thing thing = m_lisThingsInRoom[i];
				if (thing == null || !thing.IsValid)
				{
					continue;
				}
				if (thing.ThingType == g_emThingType.Building)
				{
					BuildingThing buildingThing = thing as BuildingThing;
					if (buildingThing.BuildingState < g_emBuildingState.Working)
					{
						continue;
					}
					if (buildingThing.DriveMachine != null && !buildingThing.DriveMachine.Driving)
					{
						continue;
					}
				}
				if (thing.def.Heat != null)
				{
					HeatData heat = thing.def.Heat;
					heatSum += heat.RoomValue * 25f / m_lisGrids.Count * heat.Failing * heat.Failing;
				}
				else if (thing.StuffDef != null && thing.StuffDef.Heat != null)
				{
					HeatData stuffHeat = thing.StuffDef.Heat;
					heatSum += stuffHeat.RoomValue * 25f * Mathf.Max(1f, (float)thing.StuffCount) / 4f / m_lisGrids.Count * stuffHeat.Failing * stuffHeat.Failing;
				}
			}
			float globalTemperature = WorldMgr.Instance.curWorld.map.GetGlobleTemperature();
			// A temperature of exactly 0 is treated as uninitialised, so both values snap instead
			// of easing.
			if (m_fTemperature == 0f)
			{
				m_fTemperature = globalTemperature;
				m_fTemperatureOffset = heatSum + m_fTemperatureWall;
			}
			else
			{
				// The base eases toward the global temperature at 5% per second of dt and the
				// offset at 10%, so with dt 0.02 the base moves 0.1% of the gap.
				m_fTemperature = Mathf.Lerp(m_fTemperature, globalTemperature, 0.05f * dt);
				m_fTemperatureOffset = Mathf.Lerp(m_fTemperatureOffset, heatSum + m_fTemperatureWall, 0.1f * dt);
			}
			// Recomputing here makes many change events in one interval cost a single
			// DoUpdateData.
			if (UpdateDataFlag > 0)
			{
				DoUpdateData();
				UpdateDataFlag = 0;
			}
		}

		private void UpdateFengshuiModifier(Npc npc, bool remove = false)
		{
            // Every rank's modifier is removed first; then, unless removing, only the one matching
            // the current rank is re-added.
            foreach (var pair in GameDefine.RoomFengshui2Npc)
            {
                npc.RemoveModifier(pair.Value);
                if (!remove)
                {
                    if (FengShui == pair.Key)
                        npc.AddModifier(pair.Value, 1);
                }
            }
		}

		private void DoUpdateData()
		{
			RoomKind = g_emRoomKind.None;
			// num2/num3 build the average Rate, num4 counts occupied cells for layout, num5/num6
			// average building fengshui, and num8 totals the LongXianJi deduction.
			RoomSize = m_lisGrids.Count + m_lisWalls.Count;
			float num = 0f;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			float num5 = 0f;
			int num6 = 0;
			LastFengshuiItem.Clear();
			LastFengshuiItemValue.Clear();
			RoomKindKeys.Clear();
			TongLingFengshuiItemCount = 0;
			float num8 = 0f;
			for (int i = 0; i < m_lisThingsInRoom.Count; i++)
			{
				Thing thing = m_lisThingsInRoom[i];
				if (thing != null && thing.IsValid)
				{
                    if (thing.def.ClassName == "LongXianJi")
                    {
                        num8 += thing.luaclass.CallFunction<float>("GetFsSubValue");
                    }
                    g_emThingType thingType = thing.ThingType;
					if (thingType == g_emThingType.Building)
					{
						BuildingThing buildingThing = thing as BuildingThing;
						// Buildings count once finished to Working or while still in the Building
						// state; other states are skipped entirely.
						if (buildingThing.BuildingState < g_emBuildingState.Working && buildingThing.BuildingState != g_emBuildingState.Building)
						{
							continue;
						}
						if (thing.def.Building.NoFengshui <= 0)
						{
							num5 += GameDefine.Building2RoomFengshui[(int)GameDefine.GetBuildingFengshui((thing as BuildingThing).FengShuiValue)];
							num6++;
						}
                        // Each room kind records the obstacle cells of its buildings, so fengshui
                        // items can check placement through CheckActive.
                        if (thing.def.Building.RoomKind != 0)
                        {
                            AddRoomKind(thing.def.Building.RoomKind);
                            List<int> oKeys;
                            if (!RoomKindKeys.TryGetValue(thing.def.Building.RoomKind, out oKeys))
                            {
                                oKeys = new List<int>();
                                RoomKindKeys[thing.def.Building.RoomKind] = oKeys;
                            }

                            foreach (int key in thing.GetObstacleKeys())
                            {
                                oKeys.Add(key);
                            }
                        }

                    }
					// Impression averages Rate over buildings, items and plants: rates 3 and 5
					// give 4.
					if (thingType == g_emThingType.Building || thingType == g_emThingType.Item || thingType == g_emThingType.Plant)
					{
						num2 += thing.Rate;
						num3++;
					}
					// Layout counts the cells occupied by buildings and by high or mine plants,
					// counting 1 when a thing lists no obstacle keys. A 3-cell bed plus a table in
					// 20 grids gives 4/20 = 0.2.
					if (thingType == g_emThingType.Building || (thingType == g_emThingType.Plant && (thing.def.Plant.Kind == g_emPlantKind.HighPlant || thing.def.Plant.Kind == g_emPlantKind.Mine)))
					{
						List<int> obstacleKeys = thing.GetObstacleKeys();
						if (obstacleKeys != null && obstacleKeys.Count > 0)
						{
							num4 += thing.GetObstacleKeys().Count;
						}
						else
						{
							num4++;
						}
					}
					if (thing.def.Type == g_emThingType.Item && (thing as ItemThing).FSItemState > 0)
					{
						ItemThing itemThing = thing as ItemThing;
						LastFengshuiItem.Add(itemThing);
						if (itemThing.FengshuiItem.Modifiers != null && itemThing.FengshuiItem.Modifiers.Count > 0)
						{
							TongLingFengshuiItemCount++;
						}
                    }
				}

			}
			// Walls add beauty and material heat, using the same formula as Step's material heat.
			m_fTemperatureWall = 0f;
			for (int j = 0; j < m_lisWalls.Count; j++)
			{
				Thing thing2 = m_lisWalls[j];
				num += thing2.Beauty;
				if (thing2.StuffDef != null && thing2.StuffDef.Heat != null)
				{
					m_fTemperatureWall += thing2.StuffDef.Heat.RoomValue * 25f * Mathf.Max(1f, (float)thing2.StuffCount) / 4f / m_lisGrids.Count * thing2.StuffDef.Heat.Failing * thing2.StuffDef.Heat.Failing;
				}
			}
			for (int k = 0; k < m_lisGrids.Count; k++)
			{
				float effect = map.Effect.GetEffect(m_lisGrids[k], g_emMapEffectKind.Beauty, map.GetBaseBeauty(m_lisGrids[k]), false);
				num += effect;
			}
			// Grid beauty comes from map effects over each cell's base beauty. Ten cells of 2 with
			// 14 walls of 0 give 20/24 ≈ 0.83.
			BeautyValue = num / RoomSize;
			if (num2 > 0)
			{
				ImpressionValue = num2 * 1f / num3;
			}
			else
			{
				ImpressionValue = 0f;
			}
			// LayoutValue is assigned only when something occupies space; otherwise the previous
			// value stays.
			if (num4 > 0)
			{
                if (num4 <= 4)
                {
                    LayoutValue = 1;
                }
				LayoutValue = (float)num4 * 1f / m_lisGrids.Count;
			}
            // The rank is captured before any change so a rank change can be detected at the end.
            g_emFengshuiRank fength = FengShui;
            if (num6 > 0)
			{
				FengshuiValue = num5 / num6;
				if (num4 > 0)
				{
					FengshuiValue += GameDefine.GetValueByMap<float>(GameDefine.LayoutValueLevel, LayoutValue);
				}
			}
			else
			{
				// Without qualifying buildings, the huge negative base keeps the score far below
				// anything later additions can restore.
				FengshuiValue = -99999999f;
			}
            RoomFengshuiRs.Clear();
            FengshuiOut = false;
            int rockKey = 0;
            g_emThingDir rockDir = g_emThingDir.None;
            List<g_emThingDir> mouthDir = new List<g_emThingDir>();
            // Only head doors are examined. For doors facing Up or Down, the cells above and below
            // are checked; otherwise the cells left and right are checked. A neighbouring room
            // with rank None is treated as absent.
            foreach (BuildingThing building in m_lisDoors)
            {
                BuildingHelperDoor dh = (BuildingHelperDoor)building.Helper;
                if (!dh.IsHead)
                    continue;

                int k1 = 0;
                int k2 = 0;
                bool s = true;
                if(building.Dir == g_emThingDir.Down || building.Dir == g_emThingDir.Up)
                {
                    k1 = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Up, false);
                    k2 = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Down, false);
                    s = true;
                }
                else
                {
                    k1 = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Left, false);
                    k2 = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Right, false);
                    s = false;
                }

                AreaRoom r1 = AreaMgr.Instance.CheckArea(k1, "Room") as AreaRoom;
                AreaRoom r2 = AreaMgr.Instance.CheckArea(k2, "Room") as AreaRoom;
                if (r1 != null && r1 != this)
                {
                    if(r1.FengShui == g_emFengshuiRank.None)
                    {
                        r1 = null;
                    }
                }

                if(r2 != null && r2 != this)
                {
                    if(r2.FengShui == g_emFengshuiRank.None)
                    {
                        r2 = null;
                    }
                }
                // Neighbour rooms are flagged even after scoring has stopped counting doors.
                if(UpdateDataFlag == 1 && r1 != null && r1 != this)
                {
                    r1.UpdateData(2);
                }
                if (UpdateDataFlag == 1 && r2 != null && r2 != this)
                {
                    r2.UpdateData(2);
                }
                if (rockKey == -1) continue;
                // md is the direction from this room through the door; for a vertical door whose
                // upper side is this room, it is Down.
                g_emThingDir md = g_emThingDir.Down;
                if (!s)
                {
                    md = (r1 == this ? g_emThingDir.Right : g_emThingDir.Left);
                }
                else
                {
                    md = (r1 == this ? g_emThingDir.Down : g_emThingDir.Up);
                }
                mouthDir.Add(md);
                // A door whose far side has no rated room is an opening. The first one is
                // remembered with its direction, and a second sets rockKey to -1.
                if(r1 == null || r2 == null)
                {
                    if(rockKey == 0)
                    {
                        rockKey = building.Key;
                        rockDir = md;
                    }
                    else
                    {
                        rockKey = -1;
                    }
                }
            }

            // Zero or one opening. r starts at 3 and only decreases, so the worst result across
            // the room's kinds applies. Per kind, a direction match scores 2 (r stays 3), a
            // direction sum of 4 or 6 scores 0 (r at most -3), and anything else scores 1 (r at
            // most 0).
            if(rockKey >= 0)
            {
                if (RoomKind != g_emRoomKind.None)
                {
                    float r = 3f;
                    foreach(var k in Enum.GetNames(typeof(g_emRoomKind)))
                    {
                        g_emRoomKind rk = (g_emRoomKind)Enum.Parse(typeof(g_emRoomKind), k);
                        // Every enum name is parsed and tested as a flag, so a zero value never
                        // matches.
                        if ((RoomKind & rk) > 0)
                        {
                            var rkv = GameDefine.m_RoomKindData[rk];
                            if (rockKey > 0)
                            {
                                if (rockDir == rkv.Dir)
                                {
                                    if(r > 3f)
                                    {
                                        r = 3f;
                                    }
                                    RoomFengshuiRs[rk] = 2;
                                }
                                else if((int)rockDir + (int)rkv.Dir == 4 || (int)rockDir + (int)rkv.Dir == 6)
                                {
                                    if (r > -3f)
                                    {
                                        r = -3f;
                                    }
                                    RoomFengshuiRs[rk] = 0;
                                }
                                else
                                {
                                    if(r > 0)
                                    {
                                        r = 0;
                                    }
                                    RoomFengshuiRs[rk] = 1;
                                }
                            }
                            else
                            {
                                // With no single opening, the door directions are used instead.
                                // Any match scores 2, else any door avoiding a sum of 4 or 6
                                // scores 1, else 0.
                                if(mouthDir.Contains(rkv.Dir))
                                {
                                    if (r > 3f)
                                    {
                                        r = 3f;
                                    }
                                    RoomFengshuiRs[rk] = 2;
                                    continue;
                                }

                                bool f = false;
                                foreach(var d in mouthDir)
                                {
                                    if((int)d + (int)rkv.Dir != 4 && (int)d + (int)rkv.Dir != 6)
                                    {
                                        if (r > 0f)
                                        {
                                            r = 0f;
                                        }
                                        RoomFengshuiRs[rk] = 1;
                                        f = true;
                                        break;
                                    }
                                }

                                if (f) continue;

                                if (r > -3f)
                                {
                                    r = -3f;
                                }
                                RoomFengshuiRs[rk] = 0;
                            }
                        }
                    }
                    FengshuiValue += r;
                }
                else
                {
                    // A room with an acceptable opening but no kinds gets the full +3.
                    FengshuiValue += 3f;
                }
            }
            else
            {
                // Two or more openings cost 3 and clear all per-kind results.
                FengshuiValue -= 3f;
                RoomFengshuiRs.Clear();
                FengshuiOut = true;
            }

            // A mine plant forming part of the boundary adds 1.
            if (m_bWallHasMine)
            {
                FengshuiValue += 1f;
            }

            // Items are evaluated only when the rank so far is not None. Active items add AddV and
            // inactive ones subtract it. The modifiers and effect run only on a state change, or
            // from the neutral state 0, and never while loading.
            if (FengShui != g_emFengshuiRank.None)
			{
				float num7 = 0f;
				foreach (ItemThing itemThing in LastFengshuiItem)
				{
					FengshuiItemData fengshuiItem = itemThing.FengshuiItem;
					if (fengshuiItem.CheckActive(itemThing, RoomKindKeys))
					{
						num7 += fengshuiItem.AddV;
						if (!WorldMgr.Instance.IsLoading)
						{
							if (itemThing.FengshuiActiveState == -1 || itemThing.FengshuiActiveState == 0)
							{
								if (fengshuiItem.Modifiers != null && fengshuiItem.Modifiers.Count > 0)
								{
									for (int l = 0; l < itemThing.FengshuiItem.Modifiers.Count; l++)
									{
										string modifier = itemThing.FengshuiItem.Modifiers[l];
										EnableFSItemModifier(itemThing.ID, modifier, true, itemThing.FengshuiItem.GetModidierScale(l), 1);
									}
								}
								EffectPool.Instance.GetEffect(100006, itemThing.ViewPos, 3f);
							}
						}
						LastFengshuiItemValue.Add(fengshuiItem.AddV);
						itemThing.FengshuiActiveState = 1;
					}
					else
					{
						num7 -= fengshuiItem.AddV;
						LastFengshuiItemValue.Add(-fengshuiItem.AddV);
						if (!WorldMgr.Instance.IsLoading)
						{
							if (itemThing.FengshuiActiveState == 1 || itemThing.FengshuiActiveState == 0)
							{
								if (fengshuiItem.Modifiers != null && fengshuiItem.Modifiers.Count > 0)
								{
									for (int m = 0; m < itemThing.FengshuiItem.Modifiers.Count; m++)
									{
										string modifier2 = itemThing.FengshuiItem.Modifiers[m];
										EnableFSItemModifier(itemThing.ID, modifier2, false, itemThing.FengshuiItem.GetModidierScale(m), 1);
									}
								}
								EffectPool.Instance.GetEffect(100007, itemThing.ViewPos, 3f);
							}
						}
						itemThing.FengshuiActiveState = -1;
					}
				}
				FengshuiValue += num7;
			}

            // The LongXianJi deduction applies last and can lower the rank after item bonuses.
            FengshuiValue -= num8;
            DragonHoleSub = num8;
            // On a rank change, the school's record is updated or removed, every owner's rank
            // modifier is refreshed, the tutorial task may finish, and achievements are checked.
            if (FengShui != fength)
			{
                if(FengShui == g_emFengshuiRank.None)
                {
                    SchoolMgr.Instance.RemoveUnitFengshui(ID);
                }
				else
                {
                    SchoolMgr.Instance.SetUnitFengshui(ID, FengShui);
                }
				foreach (Npc npc in m_lisOwner)
				{
					UpdateFengshuiModifier(npc, false);
				}
                if(World.Instance.NewBee && World.Instance.Fengshui)
                {
                    if (FengShui == g_emFengshuiRank.VeryGood || FengShui == g_emFengshuiRank.Best)
                    {
                        TeachMgr.Instance.FinishTask(13);
                    }
                }

                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.RoomFengshui, 0, FengShui.ToString());
			}
		}

		private void EnableFSItemModifier(int itemid, string modifier, Npc npc, bool act, float scale, int stack = 1)
		{
			// An existing modifier for the same item and room is left as it is, so its sign stays
			// as first applied. A new one gets +scale when active and -scale otherwise.
			Modifier.ModifierBase modifierBase = npc.PropertyMgr.FindModifier(modifier, (ModifierBase mod) => mod is Modifier_Zhenwu && (mod as Modifier_Zhenwu).FSItemID == itemid && (mod as Modifier_Zhenwu).BindRoom == ID);
			if (modifierBase != null)
			{
				return;
			}
			Modifier_Zhenwu modifier_Zhenwu = npc.AddModifier(modifier, act ? (1f * scale) : (-1f * scale), false, stack, 0f) as Modifier_Zhenwu;
			if (modifier_Zhenwu != null)
			{
				modifier_Zhenwu.FSItemID = itemid;
				modifier_Zhenwu.BindRoom = ID;
			}
		}

		private void EnableFSItemModifier(int itemid, string modifier, bool act, float sacle, int stack = 1)
		{
			// Targets only living Wisdom NPCs in the room; each is deduplicated by the overload
			// above.
			foreach (Thing thing in m_lisThingsInRoom)
			{
				Npc npc = thing as Npc;
				if (npc != null && !npc.IsDeath && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					EnableFSItemModifier(itemid, modifier, npc, act, sacle, stack);
				}
			}
		}

		private void RemoveModifier(string modifier)
		{
			foreach (Thing thing in m_lisThingsInRoom)
			{
				Npc npc = thing as Npc;
				if (npc != null && !npc.IsDeath && npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					npc.RemoveModifier(modifier);
				}
			}
		}

		private void AddRoomKind(g_emRoomKind k)
		{
			// Flags accumulate through a bitwise OR, so one room can hold several kinds.
			if((RoomKind & k) > 0)
			{
				return;
			}
			RoomKind |= k;
		}

        /// <summary>
        /// Set by UpdateRoom when a room-making plant forms part of the boundary.
        /// </summary>
        private bool m_bWallHasMine;

        private Dictionary<g_emRoomKind, List<int>> RoomKindKeys = new Dictionary<g_emRoomKind, List<int>>();

        /// <summary>
        /// Lists are cleared before re-entry so the enter hooks re-add everything. Cells
        /// neighbouring the room but outside it become boundary candidates. A room-making building
        /// becomes a wall, and also a door when it is a door, with a default roof if it has none.
        /// Otherwise a room-making plant becomes a wall. Heads are cleared on all doors before any
        /// are made, so head assignment starts fresh. Walls are then registered again and a full
        /// recompute is flagged.
        /// </summary>
        public void UpdateRoom()
		{
			AreaMgr.Instance.RegiestWall(this, m_lisWalls, true);
			m_lisThingsInRoom.Clear();
			m_lisWalls.Clear();
			m_lisDoors.Clear();
			m_lisOwner.Clear();
			List<int> list = new List<int>();
			for (int i = 0; i < m_lisGrids.Count; i++)
			{
				int num = m_lisGrids[i];
				List<Thing> thingsAtGrid = map.Things.GetThingsAtGrid(num);
				if (thingsAtGrid != null)
				{
					for (int j = 0; j < thingsAtGrid.Count; j++)
					{
						ThingEnter(num, thingsAtGrid[j]);
					}
				}
				List<Npc> npcByKey = map.Things.GetNpcByKey(num);
				if (npcByKey != null)
				{
					for (int k = 0; k < npcByKey.Count; k++)
					{
						ThingEnter(num, npcByKey[k]);
					}
				}
				List<int> neighbor = GridMgr.Inst.GetNeighbor(num);
				for (int l = 0; l < neighbor.Count; l++)
				{
					int item = neighbor[l];
					// Candidates are deduplicated, and cells inside the room are excluded.
					if (!list.Contains(item) && !m_lisGrids.Contains(item))
					{
						list.Add(item);
					}
				}
			}
            m_bWallHasMine = false;
			for (int m = 0; m < list.Count; m++)
			{
				Thing thingAtGrid = map.Things.GetThingAtGrid(list[m], g_emThingType.Building);
				if (thingAtGrid != null && thingAtGrid.def.Building.CanMakeRoom > 0)
				{
					if (thingAtGrid.def.Building.IsDoor > 0)
					{
						m_lisDoors.Add(thingAtGrid);
						if (string.IsNullOrEmpty(thingAtGrid.RoofDef))
						{
							thingAtGrid.RoofDef = "GrassRoof";
						}
					}
					m_lisWalls.Add(thingAtGrid);
				}
				else
				{
					Thing thingAtGrid2 = map.Things.GetThingAtGrid(list[m], g_emThingType.Plant);
					if (thingAtGrid2 != null && thingAtGrid2.def.Plant.CanMakeRoom > 0)
					{
						m_lisWalls.Add(thingAtGrid2);
                        m_bWallHasMine = true;
                    }
				}
			}
			foreach (BuildingThing buildingThing in m_lisDoors)
			{
				BuildingHelperDoor buildingHelperDoor = buildingThing.Helper as BuildingHelperDoor;
				buildingHelperDoor.ClearHead();
			}
			foreach (BuildingThing buildingThing2 in m_lisDoors)
			{
				BuildingHelperDoor buildingHelperDoor2 = buildingThing2.Helper as BuildingHelperDoor;
				buildingHelperDoor2.MakeHead();
			}
			AreaMgr.Instance.RegiestWall(this, m_lisWalls, false);
			UpdateData(1);
		}
	}
}
