/*
 * Sends an NPC to put out the fire at the command's grid, optionally fetching water first at a
 * building (mode 1) or a terrain grid (mode 2), as chosen by the command's WorkParam2. OnInit
 * reads the water source, and GetToilList builds the fetch, walk and extinguish sequence. When the
 * job completed, OnLeaveJob applies the outcome. Disciples clear the target and a radius-3 ring,
 * while others roll for success, then either clear or queue neighbours, or get scalded. OnEnterJob
 * and OnLeaveJob apply and reverse a 0.3 MoveSpeed modifier.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobOutFire : JobBase
	{
		/// <summary>
		/// Water source building; set only in mode 1, otherwise null.
		/// </summary>
		private BuildingThing building;

		/// <summary>
		/// Mode from WorkParam2: 0 adds no water fetch, 1 fetches at a building, 2 at a terrain
		/// grid, and OnLeaveJob also handles 3 and 4.
		/// </summary>
		private int where;

		/// <summary>
		/// Grid key of the water terrain; set only in mode 2.
		/// </summary>
		private int terrainkey;

		/// <summary>
		/// Serialized; set when the toil flagged "ing" begins, after which OnCheckFaildCondition
		/// also checks the building.
		/// </summary>
		[JsonProperty]
		private bool outfiring;

		public JobOutFire()
		{
		}

		protected override void OnInit(params object[] objs)
		{
			// Clears all source fields before reading the command, so only the field that matches
			// the mode ends up set.
			building = null;
			where = 0;
			terrainkey = 0;
			where = (int)CMD.WorkParam2;
			if (where == 1)
			{
				building = (BuildingThing)CMD.WorkParam1;
			}
			else if (where == 2)
			{
				terrainkey = (int)CMD.WorkParam1;
			}
		}

		protected override bool OnCheckFaildCondition()
		{
			// Returning false fails the job; a grid with no fire spread power left has nothing to
			// put out.
			if (base.Worker.map.Spread.GetSpreadPower(CMD.GridKey, g_emSpreadKind.Fire) == 0)
			{
				return false;
			}
			// A mode-1 job fails once extinguishing has begun and the water building is no longer
			// valid.
			if (outfiring)
			{
				if (where == 1)
				{
					return building.IsValid;
				}
				return true;
			}
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			List<ToilBase> list = new List<ToilBase>();
			// Stays 0 without a building; in mode 2 it is still passed, with a null building, to
			// the return jump below.
			int pathSuffix = 0;
			if (where == 1)
			{
				pathSuffix = building.CheckWorkSpace(false);
				list.Add(new ToilLockWorkSpace(building, pathSuffix, false));
				list.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch, pathSuffix, false, null));
				list.Add(new ToilJump2Building(building, pathSuffix, false));
			}
			if (where == 2)
			{
				list.Add(ToilGoto.GotoGrid(terrainkey, g_emPathEndMode.Touch, null));
			}
			if (where == 1 || where == 2)
			{
				list.Add(new ToilDo("_OnToilDo", 2f, TFMgr.Get("打水"), "assemble"));
				// Second jump, with true, after the water has been fetched.
				list.Add(new ToilJump2Building(building, pathSuffix, true));
			}
			list.Add(ToilGoto.GotoGrid(CMD.GridKey, g_emPathEndMode.TouchOnly, null));
			// Duration is 0.5 s after fetching water; otherwise 15 / (efficiency ×
			// DisasterFightingSpeed), capped at 5. Example: 1 and 2 give 7.5, capped to 5; 2 and 2
			// give 3.75.
			list.Add(new ToilIdle((where != 0) ? 0.5f : Mathf.Min(5f, 15f / (base.Worker.GetWorkEfficiency(this) * base.Worker.GetProperty("DisasterFightingSpeed"))), false, TFMgr.Get("灭火"), (base.Worker.Rank == g_emNpcRank.Disciple) ? "OutFireD" : "kszdpugong2", false, 0f).SetFlag("ing"));
			return list;
		}

		public static void _OnToilDo(ToilDo data, bool did)
		{
			// Callback of the fetch ToilDo: adds 5 to OutFireCount, which OnLeaveJob lowers by 1
			// in modes 1 to 3.
			data.npc.AddSpecialFlag(g_emNpcSpecailFlag.OutFireCount, 5);
		}

		protected override void OnEnterJob(KStateQUnit unit)
		{
			// Matched by the -0.3 at the end of OnLeaveJob, which runs whether or not the job
			// finished.
			base.Worker.PropertyMgr.ModifierProperty("MoveSpeed", 0f, 0.3f, 0f, 0f);
			base.OnEnterJob(unit);
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			// Outcome applies only when the job completed and the command still exists.
			if (base.Did && CMD != null)
			{
				if (base.Worker.Rank == g_emNpcRank.Disciple)
				{
					// DOutFire moves to 60 seconds ahead only once it has passed.
					if (base.Worker.DOutFire - base.Worker.world.TolSecond < 0f)
					{
						base.Worker.DOutFire = base.Worker.world.TolSecond + 60f;
					}
					base.Worker.map.Spread.AddFireAtKey(CMD.GridKey, 0, false);
					CMD.FinishCommand(false, false);
					List<int> aroundGrid = GridMgr.Inst.GetAroundGrid(CMD.GridKey, 3, false);
					foreach (int item in aroundGrid)
					{
						base.Worker.map.Spread.AddFireAtKey(item, 0, false);
					}
				}
				else
				{
					// Chance is 1 after fetching water; without water it is the worker's
					// DisasterFightingSuccessChance.
					float num = 1f;
					if (where > 0 && where < 4)
					{
						base.Worker.AddSpecialFlag(g_emNpcSpecailFlag.OutFireCount, -1);
					}
					if (where == 0)
					{
						num = base.Worker.GetProperty("DisasterFightingSuccessChance");
					}
					if (World.RandomRate(num))
					{
						CMD.FinishCommand(false, false);
						base.Worker.map.Spread.AddFireAtKey(CMD.GridKey, 0, false);
						List<int> aroundGrid2 = GridMgr.Inst.GetAroundGrid(CMD.GridKey, 1, false);
						foreach (int item2 in aroundGrid2)
						{
							// Mode 4 clears neighbours directly; otherwise each burning neighbour
							// that the worker can reach gets its own OutFire command.
							if (where == 4)
							{
								base.Worker.map.Spread.AddFireAtKey(item2, 0, false);
							}
							else if (base.Worker.map.Spread.GetSpreadPower(item2, g_emSpreadKind.Fire) > 0 && base.Worker.map.CheckPath(base.Worker, item2, g_emPathEndMode.OnPos, false, true) > 0)
							{
								CommandMgr.Instance.AddSingleCMD("OutFire", item2, new object[0]);
							}
						}
					}
					else
					{
						// Scald kind: Scald3 with chance 0.2 overrides the rest, otherwise Scald2
						// or Scald1 at 0.4 each.
						string from = "Scald1";
						if (World.RandomRate(0.5f))
						{
							from = "Scald2";
						}
						if (World.RandomRate(0.2f))
						{
							from = "Scald3";
						}
						base.Worker.PropertyMgr.BodyData.RandomDamage(World.RandomRange(0.3f, 0.8f), from, g_emBodyPartKind.Flesh, TFMgr.Get("灭火失败"));
					}
				}
			}
			// Always runs, undoing the OnEnterJob modifier even after failure or interruption.
			base.Worker.PropertyMgr.ModifierProperty("MoveSpeed", 0f, -0.3f, 0f, 0f);
		}

		protected override void OnToilBegin(ToilBase toil)
		{
			if (toil.Flag == "ing")
			{
				outfiring = true;
				NpcMgr.Instance.TriggerNpcStory("OutFire", base.Worker, null, null, false, false);
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}
	}
}
