namespace XiaWorld
{
	/// <summary>
	/// Carries out the order, given to this npc, to draw ling from a person, a body, an item or a thing.
	/// </summary>
	public class BehaviourAbsorbLing : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "AbsorbLing", "AbsorbLing_Body", "AbsorbLing_Item", "AbsorbLing_Live", "AbsorbLing_Thing" };

		public BehaviourAbsorbLing(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(CommandTypes[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobAbsorbLing", command, new object[0]);
				}
			}
			return null;
		}
	}
}
