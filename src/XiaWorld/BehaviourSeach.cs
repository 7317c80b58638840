/*
 * Turns a Seach command into JobSeachNpc when its owner is an Npc and into JobSeachItem otherwise,
 * or returns null when none is found.
 */
using System;

namespace XiaWorld
{
	public class BehaviourSeach : BehaviourBase
	{
		public BehaviourSeach(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			// Disciples take only commands at least 60 seconds old by World.TolSecond; e.g. one
			// created at 30 passes from time 90.
			Func<Command, bool> seachfilter = (Command c) => (float)World.Instance.TolSecond - c.CreateTime >= 60f;
			Command command = CommandMgr.Instance.FindCommand("Seach", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? seachfilter : null, null, false, false, true);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				if (command.OwnerThing.ThingType == g_emThingType.Npc)
				{
					jobBase = JobMgr.Instance.CreateJob("JobSeachNpc", command, new object[0]);
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobSeachItem", command, new object[0]);
				}
				result = jobBase;
			}
			return result;
		}
	}
}
