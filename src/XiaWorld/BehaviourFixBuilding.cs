/*
 * Finds a FixBuilding command within seachr of the NPC through CommandMgr and wraps it in a
 * JobFixBuilding job. While GameMain is in TeachMode, no repair job is produced at all.
 */
namespace XiaWorld
{
	public class BehaviourFixBuilding : BehaviourBase
	{
		public BehaviourFixBuilding(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			JobBase result;
			if (GameMain.Instance.TeachMode)
			{
				result = null;
			}
			else
			{
				Command command = CommandMgr.Instance.FindCommand("FixBuilding", npc.Key, seachr, npc, null, null, false, false, true);
				if (command == null)
				{
					result = jobBase;
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobFixBuilding", command, new object[0]);
					result = jobBase;
				}
			}
			return result;
		}
	}
}
