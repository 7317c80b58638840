namespace XiaWorld
{
	/// <summary>
	/// Takes in, helps, expels or persuades a visitor nearby, as the order on the visitor says.
	/// </summary>
	public class BehaviourWalkHelp : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "WalkerAccept", "WalkerHelp", "WalkerExpel", "WalkerPersuade" };

		public BehaviourWalkHelp(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommand(CommandTypes[i], npc.Key, seachr, npc, null, null, false, false, true, tryfind);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobWalkerHelp", command, new object[0]);
				}
			}
			return null;
		}
	}
}
