/*
 * Decides whether and how an NPC leaves the map, returning JobLeaveMap, JobFree, or null.
 */
using XiaWorld.Fight;

namespace XiaWorld
{
	public class BehaviourLeaveMap : BehaviourBase
	{
		public BehaviourLeaveMap(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			// A non-Wisdom NPC that is not an elite enemy, or is an elite set to stay, leaves only
			// with FLAG_ANIMAL_LEAVEMAP or the Special race type; otherwise it gets null.
			if (npc.Race.RaceType != g_emNpcRaceType.Wisdom && (!npc.IsEliteEnemy || npc.EliteEnemyStayInMap))
			{
				if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ANIMAL_LEAVEMAP) || npc.Race.RaceType == g_emNpcRaceType.Special)
				{
					jobBase = JobMgr.Instance.CreateJob("JobLeaveMap", null, new object[]
					{
						false
					});
				}
			}
			else if (npc.bDaNeng)
			{
				// A bDaNeng NPC leaves once LingV is at or below 1% of MaxLing (e.g. 10 of 1000),
				// or when it is not fighting and has no next target; otherwise it gets null.
				if (npc.LingV <= 0.01f * npc.MaxLing)
				{
					jobBase = JobMgr.Instance.CreateJob("JobLeaveMap", null, new object[]
					{
						false
					});
				}
				else if (!npc.FightBody.IsFighting && npc.FightBody.FindNextTarget() == null)
				{
					jobBase = JobMgr.Instance.CreateJob("JobLeaveMap", null, new object[]
					{
						false
					});
				}
			}
			else if (npc.Camp == g_emFightCamp.Enemy && npc.FightBody.AttackWait > 0f)
			{
				jobBase = JobMgr.Instance.CreateJob("JobFree", null, new object[0]);
			}
			else
			{
				// The JobLeaveMap flag is true only for Wisdom-race enemies.
				jobBase = JobMgr.Instance.CreateJob("JobLeaveMap", null, new object[]
				{
					npc.Camp == g_emFightCamp.Enemy && npc.Race.RaceType == g_emNpcRaceType.Wisdom
				});
			}
			return jobBase;
		}
	}
}
