/*
 * Asks the NPC's Fun component for a job when a GetFun command sits on the NPC, then binds the job
 * to the command and stores the chosen fun's ID in WorkParam1.
 */
namespace XiaWorld
{
	public class BehaviourGetFun : BehaviourBase
	{
		public BehaviourGetFun(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommandAtThing("GetFun", npc, npc);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				FunBase fb;
				// WorkParam0 is read as a level; a level of 3 or more, or any non-Normal health,
				// makes the GetFun flag true.
				int num = (int)command.WorkParam0;
				if (npc.HealthState != g_emNpcHealthState.Normal)
				{
					num = 3;
				}
				jobBase = npc.Fun.GetFun(out fb, num >= 3);
				if (jobBase != null)
				{
					jobBase.CMD = command;
					command.WorkParam1 = fb.ID;
				}
				result = jobBase;
			}
			return result;
		}
	}
}
