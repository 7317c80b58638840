/*
 * Creates JobSacrifice from a Sacrifice command found near the NPC. A command owned by the NPC
 * itself is refused, so no NPC is set to sacrifice itself.
 */
namespace XiaWorld
{
	public class BehaviourSacrifice : BehaviourBase
	{
		public BehaviourSacrifice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority = 3) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("Sacrifice", npc.Key, seachr, npc, null, null, false, false, true);
			JobBase result;
			if (command == null || command.OwnerThing == npc)
			{
				result = null;
			}
			else
			{
				result = JobMgr.Instance.CreateJob("JobSacrifice", command, new object[0]);
			}
			return result;
		}
	}
}
