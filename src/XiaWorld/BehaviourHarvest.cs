/*
 * Finds a Harvest command within seachr of the NPC's key and wraps it in a JobHarvest job. It
 * returns null when CommandMgr finds none.
 */
namespace XiaWorld
{
	public class BehaviourHarvest : BehaviourBase
	{
		public BehaviourHarvest(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommand("Harvest", npc.Key, seachr, npc, null, null, false, false, true);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobHarvest", command, new object[0]);
				result = jobBase;
			}
			return result;
		}
	}
}
