/*
 * Produces a JobHunting job from a Hunting command found within seachr of the NPC. An NPC whose
 * LostHand special flag value is 2 or more never gets a hunting job.
 */
namespace XiaWorld
{
	public class BehaviourHunting : BehaviourBase
	{
		public BehaviourHunting(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
            // This is the same LostHand threshold the feeding behaviour uses, so the same injured
            // NPCs drop both jobs.
            if (npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
            {
                result = null;
            } 
            else
            {
                JobBase jobBase = null;
                Command command = CommandMgr.Instance.FindCommand("Hunting", npc.Key, seachr, npc, null, null, false, false, true);
                if (command == null)
                {
                    result = jobBase;
                }
                else
                {
                    jobBase = JobMgr.Instance.CreateJob("JobHunting", command, new object[0]);
                    result = jobBase;
                }
            }
			return result;
		}
	}
}
