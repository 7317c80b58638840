namespace XiaWorld
{
	/// <summary>
	/// Carries out the order, given to this npc, to paint a charm on a spell paper.
	/// </summary>
	public class BehaviourPaintCharm : BehaviourBase
	{
		public BehaviourPaintCharm(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("PaintCharm", npc, npc);
			if (command != null)
			{
				return JobMgr.Instance.CreateJob("JobPaintCharm", command, new object[0]);
			}
			return null;
		}
	}
}
