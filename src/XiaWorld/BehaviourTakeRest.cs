namespace XiaWorld
{
	/// <summary>
	/// Goes to rest when the npc's own rest order lets it (the order's search weighs the need and the time plan).
	/// </summary>
	public class BehaviourTakeRest : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "TakeRest" };

		public BehaviourTakeRest(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(CommandTypes[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobTakeRest", command, new object[0]);
				}
			}
			return null;
		}
	}
}
