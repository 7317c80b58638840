namespace XiaWorld
{
	/// <summary>
	/// Carries out the order, given to this npc, to refine a fabao at a refining building.
	/// </summary>
	public class BehaviourRefiningFabao : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "RefiningFabao" };

		public BehaviourRefiningFabao(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(CommandTypes[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobRefiningFabao", command, new object[0]);
				}
			}
			return null;
		}
	}
}
