namespace XiaWorld
{
	/// <summary>
	/// Waits to be helped by the master when an order asks this npc to.
	/// </summary>
	public class BehaviourMasterHelp : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "MasterHelp" };

		public BehaviourMasterHelp(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(CommandTypes[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobWaitHelp", command, new object[0]);
				}
			}
			return null;
		}
	}
}
