/*
 * Creates a JobMoveThingTo job from the first command found among CommandMgr's MoveThingToCmd
 * names, or returns null.
 */
namespace XiaWorld
{
	public class BehaviourMoveThingTo : BehaviourBase
	{
		public BehaviourMoveThingTo(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority = 3) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = null;
			// Names are tried in list order, and the first name that yields a command wins.
			foreach (string cln in CommandMgr.Instance.MoveThingToCmd)
			{
				command = CommandMgr.Instance.FindCommand(cln, npc.Key, seachr, npc, null, null, false, false, true);
				if (command != null)
				{
					break;
				}
			}
			JobBase result;
			if (command == null)
			{
				result = null;
			}
			else
			{
				result = JobMgr.Instance.CreateJob("JobMoveThingTo", command, new object[0]);
			}
			return result;
		}
	}
}
