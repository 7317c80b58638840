/*
 * Turns an EatItem command placed on the NPC itself into a JobEatItem job. The only gate is
 * health: a state other than Normal, or a missing command, gives null.
 */
namespace XiaWorld
{
	public class BehaviourEatItem : BehaviourBase
	{
		public BehaviourEatItem(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
			if (npc.HealthState != g_emNpcHealthState.Normal)
			{
				result = null;
			}
			else
			{
				JobBase jobBase = null;
				Command command = CommandMgr.Instance.FindCommandAtThing("EatItem", npc, npc);
				if (command == null)
				{
					result = jobBase;
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobEatItem", command, new object[0]);
					result = jobBase;
				}
			}
			return result;
		}
	}
}
