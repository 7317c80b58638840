/*
 * Builds a JobEatPracticeFood job from a PracticeFood command attached to the NPC itself. It gives
 * null when health is not Normal, CloseEatP is set, the FLGH_NOTEATPRACTICEFOOD flag is present,
 * or there is no command.
 */
namespace XiaWorld
{
	public class BehaviourEatPractice : BehaviourBase
	{
		public BehaviourEatPractice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
			if (npc.HealthState != g_emNpcHealthState.Normal || npc.CloseEatP || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLGH_NOTEATPRACTICEFOOD))
			{
				result = null;
			}
			else
			{
				JobBase jobBase = null;
				Command command = CommandMgr.Instance.FindCommandAtThing("PracticeFood", npc, npc);
				if (command == null)
				{
					result = jobBase;
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobEatPracticeFood", command, new object[0]);
					result = jobBase;
				}
			}
			return result;
		}
	}
}
