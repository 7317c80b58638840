namespace XiaWorld
{
	/// <summary>
	/// Carries out the order, given to this npc, to draw another's gong.
	/// </summary>
	public class BehaviourAbsorbGong : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "AbsorbGong" };

		public BehaviourAbsorbGong(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(CommandTypes[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobAbsorbGong", command, new object[0]);
				}
			}
			return null;
		}
	}
}
