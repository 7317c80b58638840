/*
 * Turns an EatItem-style EquipItem command held on the NPC itself into a JobEquipItem job,
 * returning null for non-Normal health or no command. The mining, planting, moving-building and
 * free behaviours build the same job directly after adding their own EquipItem command.
 */
namespace XiaWorld
{
	public class BehaviourEquipItem : BehaviourBase
	{
		public BehaviourEquipItem(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
			if (npc.HealthState != g_emNpcHealthState.Normal)
			{
				result = null;
			}
			else
			{
				JobBase jobBase = null;
				Command command = CommandMgr.Instance.FindCommandAtThing("EquipItem", npc, npc);
				if (command == null)
				{
					result = jobBase;
				}
				else
				{
					jobBase = JobMgr.Instance.CreateJob("JobEquipItem", command, new object[0]);
					result = jobBase;
				}
			}
			return result;
		}
	}
}
