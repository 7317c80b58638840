namespace XiaWorld
{
	/// <summary>
	/// Carries out the order, given to this npc, to take an apprentice.
	/// </summary>
	public class BehaviourReceiveApprentice : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "ReceiveApprentice" };

		public BehaviourReceiveApprentice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(CommandTypes[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobReceiveApprentice", command, new object[0]);
				}
			}
			return null;
		}
	}
}
