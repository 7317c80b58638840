namespace XiaWorld
{
	/// <summary>
	/// Helps a visitor that asked for help nearby.
	/// </summary>
	public class BehaviourWalkHelp : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "WalkerHelp" };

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
