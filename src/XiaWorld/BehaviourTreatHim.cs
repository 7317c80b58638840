namespace XiaWorld
{
	/// <summary>
	/// Treats a wounded npc nearby, with a drug from the bag or the map.
	/// </summary>
	public class BehaviourTreatHim : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "TreatHim" };

		public BehaviourTreatHim(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommand(CommandTypes[i], npc.Key, seachr, npc, null, null, false, false, true, tryfind);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobTreatHim", command, new object[0]);
				}
			}
			return null;
		}
	}
}
