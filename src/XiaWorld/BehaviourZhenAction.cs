/*
 * Gives an npc a JobSimpleAction for the first ZhenAction command that CommandMgr finds for it
 * within seachr, or returns null when there is none.
 */
namespace XiaWorld
{
	/// <summary>
	/// Takes a nearby action order on a formation (zhen).
	/// </summary>
	public class BehaviourZhenAction : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "ZhenAction" };

		public BehaviourZhenAction(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			// The loop returns on the first hit, so array order is the priority among command
			// types.
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommand(CommandTypes[i], npc.Key, seachr, npc, null, null, false, false, true, tryfind);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobSimpleAction", command, new object[0]);
				}
			}
			return null;
		}
	}
}
