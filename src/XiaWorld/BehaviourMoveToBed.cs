/*
 * Turns a MoveToBed command on the NPC itself into a JobMoveToBed job, or returns null when there
 * is none.
 */
namespace XiaWorld
{
	public class BehaviourMoveToBed : BehaviourBase
	{
		public BehaviourMoveToBed(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommandAtThing("MoveToBed", npc, npc);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobMoveToBed", command, new object[0]);
				result = jobBase;
			}
			return result;
		}
	}
}
