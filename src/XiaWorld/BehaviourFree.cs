/*
 * Picks an idle-time job. A player-owned Wisdom-race NPC out in non-Clear weather first goes to
 * equip a nearby umbrella; otherwise the choice falls to practice, JobFree, or, for puppets on a
 * rare roll, a JobIdle.
 */
namespace XiaWorld
{
	public class BehaviourFree : BehaviourBase
	{
		public BehaviourFree(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			// The umbrella must lie within 50 and fit an equip cell; a CheckEquipCell result equal
			// to the enum default is treated as no fitting cell.
			if (npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom && npc.world.Weather.CurWeather != g_emWeatherKind.Clear && npc.Equip.FindTool("Item_Umbrella") == null)
			{
				ItemThing item = npc.map.Things.FindItem(npc, 50, "Item_Umbrella", 0, false, null, 0, 9999, null, false);
				if (item != null && npc.CheckEquipCell(item) != default(g_emEquipType))
				{
					Command command = npc.AddCommand("EquipItem", new object[]
					{
						item
					});
					JobBase result = JobMgr.Instance.CreateJob("JobEquipItem", command, new object[0]);
					return result;
				}
			}
			// Practice applies only to player NPCs that are not visitors, puppets or disciples,
			// and only while the school Practice switch is on and the Xiulian work kind is
			// enabled.
			if (npc.IsPlayerThing && SchoolMgr.Instance.Practice && !npc.IsVistor && !npc.IsPuppet && npc.Rank != g_emNpcRank.Disciple && npc.JobEngine.CheckBehaviourEnable(g_emBehaviourWorkKind.Xiulian))
			{
				// HardZJ NPCs always practice. Others practice only if they are not zombies and
				// RandomRate(0.8f) returns false; otherwise they get JobFree.
				if (npc.HardZJ)
				{
					jobBase = JobMgr.Instance.CreateJob("JobBasePractice", null, new object[]
					{
						true
					});
				}
				else if (!npc.IsZombie && !World.RandomRate(0.8f))
				{
					jobBase = JobMgr.Instance.CreateJob("JobBasePractice", null, new object[]
					{
						true
					});
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobFree", null, new object[0]);
				}
			}
			else if (npc.IsPuppet && World.RandomRate(0.001f))
			{
				jobBase = JobMgr.Instance.CreateJob("JobIdle", null, new object[]
				{
					10f,
					"Bodybuilding",
					TFMgr.Get("重新激活")
				});
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobFree", null, new object[0]);
			}
			return jobBase;
		}
	}
}
