/*
 * Turns an EatFood command that sits on the NPC itself into a JobEatFood job. It returns null when
 * the NPC's health state is not Normal, when CloseEatP is set, or when there is no such command.
 */
namespace XiaWorld
{
	public class BehaviourEatFood : BehaviourBase
	{
		public BehaviourEatFood(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
			if (npc.HealthState != g_emNpcHealthState.Normal || npc.CloseEatP)
			{
				result = null;
			}
			else
			{
				JobBase jobBase = null;
				Command command = CommandMgr.Instance.FindCommandAtThing("EatFood", npc, npc);
				if (command == null)
				{
					result = jobBase;
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobEatFood", command, new object[0]);
					result = jobBase;
				}
			}
			return result;
		}
	}
}
