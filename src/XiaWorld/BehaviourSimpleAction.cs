namespace XiaWorld
{
	/// <summary>
	/// Takes a nearby simple action order (a building's service, a bell to ring, water to draw) and does it.
	/// </summary>
	public class BehaviourSimpleAction : BehaviourBase
	{
		private static readonly string[] CommandTypes = { "SimpleAction" };

		public BehaviourSimpleAction(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommand(CommandTypes[i], npc.Key, seachr, npc, null, null, false, false, true, tryfind);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobSimpleAction", command, new object[0]);
				}
			}
			return null;
		}
	}
}
