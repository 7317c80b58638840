/*
 * Turns the first slaughter command found within seachr into a JobSlaughter, and returns null when
 * none is found.
 */
namespace XiaWorld
{
	/// <summary>
	/// Slaughters a marked animal or a great beast's body nearby.
	/// </summary>
	public class BehaviourSlaughter : BehaviourBase
	{
		/// <summary>
		/// Slaughter is searched before SlaughterBoss, so a marked animal in range wins over a
		/// great beast's body.
		/// </summary>
		private static readonly string[] CommandTypes = { "Slaughter", "SlaughterBoss" };

		public BehaviourSlaughter(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < CommandTypes.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommand(CommandTypes[i], npc.Key, seachr, npc, null, null, false, false, true, tryfind);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobSlaughter", command, new object[0]);
				}
			}
			return null;
		}
	}
}
