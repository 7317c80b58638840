/*
 * Turns a CarryWater command within seachr into a JobCarryWater job, skipping NPCs with a LostHand
 * flag of 2 or more. It returns null when there is no command.
 */
namespace XiaWorld
{
    public class BehaviourCarryWater : BehaviourBase
    {
        public BehaviourCarryWater(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
            {
                return null;
            }
            JobBase result = null;
            Command command = CommandMgr.Instance.FindCommand("CarryWater", npc.Key, seachr, npc, null, null, false, false, true, false);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobCarryWater", command);
        }
    }
}
