/*
 * Finds a MoveNpc command within seachr of the NPC and wraps it in a JobMoveNpc job. It returns
 * null when CommandMgr finds none.
 */
namespace XiaWorld
{
	public class BehaviourMoveNpc : BehaviourBase
	{
		public BehaviourMoveNpc(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommand("MoveNpc", npc.Key, seachr, npc, null, null, false, false, true);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobMoveNpc", command, new object[0]);
				result = jobBase;
			}
			return result;
		}
	}
}
