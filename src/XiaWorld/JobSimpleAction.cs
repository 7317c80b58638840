/*
 * Runs a generic timed action described by a CommandSimpleAction: reach the owner thing, play an
 * animation for Dt seconds, then apply a Flag-specific effect when the job completed. The route
 * goes through a work space when one applies, or through a Practice building for TingJiang.
 * Otherwise a placeholder toil is replaced in OnToilFinish by a walk to a touch grid. OnToilBegin
 * sets Doing, which lets OnStepJob apply per-step and per-second effects. Every 5 seconds of world
 * time, OnCheckFaildCondition fails the job if a job with a lower BehavioursSort is found.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSimpleAction : JobBase
	{
		/// <summary>
		/// World time of the last job search; it starts at 0, so the first search runs once
		/// TolSecond reaches 5.
		/// </summary>
		private float newjobT;

		/// <summary>
		/// Serialized; true from the start of the Begin toil, and enables the OnStepJob effects.
		/// </summary>
		[JsonProperty]
		public bool Doing;

		/// <summary>
		/// Step time accumulated toward the once-per-second effects.
		/// </summary>
		private float tdt;

		public JobSimpleAction()
		{
		}

		protected override void OnInit(params object[] objs)
		{
			Doing = false;
		}

		protected override bool OnCheckFaildCondition()
		{
			// Example: last search at 100, so at 104 nothing happens and at 105 a new search runs.
			if (World.Instance.TolSecond - newjobT >= 5f)
			{
				newjobT = World.Instance.TolSecond;
				JobBase jobBase = base.Worker.JobEngine.TryFindJob();
				if (jobBase != null && jobBase.BehavioursSort < base.BehavioursSort)
				{
					return false;
				}
			}
			return true;
		}

		protected override void LockCommand()
		{
			// Locking and unlocking share this MaxDid test, so a command is unlocked only if it
			// was locked.
			if ((CMD as CommandSimpleAction).MaxDid > 0)
			{
				base.LockCommand();
			}
		}

		protected override void UnLockCommand()
		{
			if ((CMD as CommandSimpleAction).MaxDid > 0)
			{
				base.UnLockCommand();
			}
		}

		private string GetAni()
		{
			CommandSimpleAction commandSimpleAction = CMD as CommandSimpleAction;
			// For Bury, P1 holds the buried NPC's ID. The worker kneels (ketou) for an older
			// Wisdom-race NPC, unless the worker is a disciple and the buried one is not.
			// Otherwise it plays ksXL.
			if (commandSimpleAction.Flag == "Bury")
			{
				Npc npc = ThingMgr.Instance.FindThingByID(commandSimpleAction.P1.Get<int>()) as Npc;
				if (npc.Age > base.Worker.Age && npc.Race.RaceType == g_emNpcRaceType.Wisdom && (base.Worker.Rank != g_emNpcRank.Disciple || npc.Rank == g_emNpcRank.Disciple))
				{
					return "ketou";
				}
				return "ksXL";
			}
			if (commandSimpleAction.Flag == "God")
			{
				// ketou when the worker's LogicStage is 0 or below, dazuo otherwise.
				if (base.Worker.PropertyMgr.Practice.LogicStage <= 0)
				{
					return "ketou";
				}
				return "dazuo";
			}
			return commandSimpleAction.Ani;
		}

		protected override List<ToilBase> GetToilList()
		{
			CommandSimpleAction commandSimpleAction = CMD as CommandSimpleAction;
			List<ToilBase> list = new List<ToilBase>();
			BuildingThing buildingThing = null;
			// Searches the owner's room if it has one, otherwise the map, for a Practice building
			// near the command grid.
			if (commandSimpleAction.Flag == "TingJiang")
			{
				if (CMD.OwnerThing.AtRoom == null)
				{
					buildingThing = (base.Worker.map.Things.FindBuilding(base.Worker, 8, "Practice", CMD.GridKey, true, false, 0, 9999, null, null, true) as BuildingThing);
				}
				else
				{
					buildingThing = (CMD.OwnerThing.AtRoom.FindBuilding(base.Worker, 8, "Practice", CMD.GridKey, true, false, 0, 9999, null, null) as BuildingThing);
				}
			}
			// A building route is used if TingJiang found a building, or if the command asks for a
			// work space and its owner is a building.
			if (buildingThing != null || (commandSimpleAction.WorkSpace && commandSimpleAction.OwnerThing is BuildingThing))
			{
				if (buildingThing == null)
				{
					buildingThing = (commandSimpleAction.OwnerThing as BuildingThing);
				}
				int num = buildingThing.CheckWorkSpace(false);
				// A suffix of 0 or below skips locking and jumping in, so the NPC only walks up to
				// the building.
				if (num > 0)
				{
					list.Add(new ToilLockWorkSpace(buildingThing, num, false));
				}
				list.Add(ToilGoto.GotoThing(buildingThing, g_emPathEndMode.Touch, num, false, null));
				if (num > 0)
				{
					list.Add(new ToilJump2Building(buildingThing, num, false));
				}
			}
			else
			{
				// Placeholder of 0.1 s. When it finishes, OnToilFinish adds the walk, so the touch
				// grid is worked out from where the worker stands then.
				list.Add(new ToilIdle(0.1f, false, null, null, false, 0f).SetFlag("GoThing"));
			}
			// Main toil: lasts Dt seconds and shows the command's Dec with the animation from
			// GetAni.
			list.Add(new ToilIdle(commandSimpleAction.Dt, false, commandSimpleAction.Dec, GetAni(), false, 0f).SetFlag("Begin"));
			return list;
		}

		public int GetWalkAbleTouchGrid(int okey)
		{
			// Falls back to the owner's own grid when no walkable touch grid is returned (0 or
			// below).
			int num = base.Worker.map.GetWalkAbleTouchGrid(base.Worker.Key, okey, true);
			if (num <= 0)
			{
				num = okey;
			}
			return num;
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (base.Did && CMD != null)
			{
				CommandSimpleAction commandSimpleAction = CMD as CommandSimpleAction;
				commandSimpleAction.NpcDid(base.Worker);
				// P1 indexes the owner def's StoryBnts. The random seed is set to the owner's ID
				// before the story triggers and set back to a random value in the story callback.
				if (commandSimpleAction.Flag == "ThingStory")
				{
					MenuData menuData = commandSimpleAction.OwnerThing.def.StoryBnts[commandSimpleAction.P1.Get<int>()];
					World.SetRandomSeed(commandSimpleAction.OwnerThing.ID);
					if (!string.IsNullOrEmpty(menuData.Story))
					{
						MapStoryMgr instance = MapStoryMgr.Instance;
						string story = menuData.Story;
						Npc worker = base.Worker;
						// An empty Place maps to "_InMap".
						string region = string.IsNullOrEmpty(menuData.Place) ? "_InMap" : menuData.Place;
						int bind = commandSimpleAction.OwnerThing.ID;
						int doBind = base.Worker.ID;
						instance.TriggerStorySelection(story, worker, region, new SecretData
						{
							Bind = bind,
							DoBind = doBind
						}, delegate
						{
							World.SetRandomSeed(UnityEngine.Random.Range(-9999999, 9999999));
						}, null, null);
					}
					// StoryCMD is cleared even when the button has no story.
					commandSimpleAction.OwnerThing.StoryCMD = 0;
				}
				else if (commandSimpleAction.Flag == "Sacrificial")
				{
					base.Worker.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_SACRIFICIAL, 1);
				}
				else if (commandSimpleAction.Flag == "ZhenOpen")
				{
					BuildingThing buildingThing = CMD.OwnerThing as BuildingThing;
					BuildingHelperZhen buildingHelperZhen = buildingThing.Helper as BuildingHelperZhen;
					buildingHelperZhen.Open();
				}
				else if (commandSimpleAction.Flag == "ZhenClose")
				{
					BuildingThing buildingThing2 = CMD.OwnerThing as BuildingThing;
					BuildingHelperZhen buildingHelperZhen2 = buildingThing2.Helper as BuildingHelperZhen;
					buildingHelperZhen2.Close();
				}
				else if (commandSimpleAction.Flag == "NeedTeach")
				{
					ShowTeach();
				}
				else if (commandSimpleAction.Flag == "DrewWater")
				{
					// Drops 60 Item_Water at the worker's grid.
					base.Worker.map.DropItems("Item_Water", null, 60, base.Worker.Key, true, true, 0f, -1f, false, false);
				}
				else if (commandSimpleAction.Flag == "Alarmbell")
				{
					// Also interrupts the current job of every active player Wisdom NPC that is
					// not a disciple, then plays an effect at the owner for 5 seconds.
					CMD.OwnerThing.AddCommand("Alarmbell", new object[0]);
					List<Npc> playerActiveNpcs = base.Worker.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
					foreach (Npc item in playerActiveNpcs)
					{
						if (item.Rank != g_emNpcRank.Disciple)
						{
							item.JobEngine.InterruptJob("Alarmbell", true);
						}
					}
					EffectPool.Instance.GetEffect(100004, CMD.OwnerThing.ViewPos, 5f, false);
				}
				else if (commandSimpleAction.Flag == "Firecracker")
				{
					BuildingThing buildingThing3 = CMD.OwnerThing as BuildingThing;
					BuildingHelperFirecracker buildingHelperFirecracker = buildingThing3.Helper as BuildingHelperFirecracker;
					buildingHelperFirecracker.TurnOn(false);
				}
			}
		}

		private void ShowTeach()
		{
			Npc npc = CMD.OwnerThing as Npc;
			int num = npc.CheckSpecialFlag(g_emNpcSpecailFlag.TeachFlag);
			// TeachFlag is set to -1, -2, -3 or -4 as each lesson is shown; at -4 or below only
			// random lines appear. Example: flag 0 with no Bonfire shows 10000 and sets -1.
			if (num <= -4)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetRandomTeacher(), null);
			}
			else if (base.Worker.world.Warehouse.GetBuildingCount("Bonfire") == 0 && num < 2)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10000), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -1);
			}
			else if (base.Worker.world.Warehouse.GetBuildingCount("MaterialWorkPlace") == 0 && num < 3)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10001), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -2);
			}
			else if (!AreaMgr.Instance.CheckArea((AreaBase a) => a.def.Name == "Room") && num < 4)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10002), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -3);
			}
			else if (num == 4)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10005), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -4);
			}
			else
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetRandomTeacher(), null);
			}
		}

		protected override void OnToilBegin(ToilBase toil)
		{
			CommandSimpleAction commandSimpleAction = CMD as CommandSimpleAction;
			// Work-space actions never set Doing, so OnStepJob's effects do not run for them.
			if (toil.Flag == "Begin" && !commandSimpleAction.WorkSpace)
			{
				base.Worker.view.Face2Pos(CMD.OwnerThing.Pos, true);
				Doing = true;
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
			if (toil.Flag == "GoThing")
			{
				// Adds a locked move onto a touch grid of the owner, ending within a random
				// distance of 0 to 0.5.
				int walkAbleTouchGrid = GetWalkAbleTouchGrid(CMD.OwnerThing.Key);
				AddToil(ToilGoto.GotoGrid(walkAbleTouchGrid, g_emPathEndMode.OnPos, null).SetMoveLock(true).SetMinDis(World.RandomRange(0f, 0.5f)));
			}
		}

		protected override void OnStepJob(float dt, KStateQUnit unit)
		{
			base.OnStepJob(dt, unit);
			if (Doing)
			{
				CommandSimpleAction commandSimpleAction = CMD as CommandSimpleAction;
				// Drains the owner building by 10 health per second of step time.
				if (commandSimpleAction.Flag == "SlaughterBoss")
				{
					BuildingThing buildingThing = commandSimpleAction.OwnerThing as BuildingThing;
					buildingThing.AddHealth(-10f * dt, g_emDamageSource.Attack);
				}
				tdt += dt;
				// Resetting to 0 drops any surplus: 0.9 + 0.3 fires once and keeps nothing.
				// TingJiang then adds 50 tree exp and has a 2E-05 chance to trigger
				// Story_JiangDao.
				if (tdt >= 1f)
				{
					tdt = 0f;
					if (commandSimpleAction.Flag == "TingJiang")
					{
						base.Worker.PropertyMgr.Practice.AddTreeExp(50f, false);
						if (World.RandomRate(2E-05f))
						{
							MapStoryMgr.Instance.TriggerStorySelection("Story_JiangDao", base.Worker, null, null, null, null, null);
						}
					}
				}
			}
		}
	}
}
