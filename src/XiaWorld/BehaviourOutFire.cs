/*
 * Assigns firefighting: finds an OutFire command near the NPC and creates JobOutFire. Disciples
 * are held back by a filter, and fires outside the activity scope are weighted down.
 */
using System;

namespace XiaWorld
{
	public class BehaviourOutFire : BehaviourBase
	{
		public BehaviourOutFire(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			// Disciples take fire commands only while DOutFire is positive and still ahead of
			// world time, or once the fire spread count is 40 or more.
			Func<Command, bool> seachfilter = delegate(Command c)
			{
				bool result;
				if (npc.DOutFire > 0f && npc.DOutFire - (float)npc.world.TolSecond > 0f)
				{
					result = true;
				}
				else
				{
					result = (npc.map.Spread.GetSpreadCount(g_emSpreadKind.Fire) >= 40);
				}
				return result;
			};
			Command command = CommandMgr.Instance.FindCommand("OutFire", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? seachfilter : null, delegate(Command c)
			{
				int result;
				if (!npc.map.IsInActivityScope(c.GridKey))
				{
					result = 100000;
				}
				else
				{
					result = 0;
				}
				return result;
			}, false, false, true, false);
			JobBase result2;
			if (command == null)
			{
				result2 = jobBase;
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobOutFire", command, new object[0]);
				result2 = jobBase;
			}
			return result2;
		}
	}
}
