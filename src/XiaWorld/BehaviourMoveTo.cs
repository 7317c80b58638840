/*
 * Turns a MoveTo command on the NPC itself into a JobMoveTo job, or returns null when there is
 * none.
 */
namespace XiaWorld
{
	public class BehaviourMoveTo : BehaviourBase
	{
		public BehaviourMoveTo(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommandAtThing("MoveTo", npc, npc);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobMoveTo", command, new object[0]);
				result = jobBase;
			}
			return result;
		}
	}
}
