/*
 * Gives a JobCleanFloor job for the first NeedClean command within seachr. NPCs with a LostHand
 * flag of 2 or more get nothing.
 */
namespace XiaWorld
{
    public class BehaviourCleanFloor : BehaviourBase
    {
        public BehaviourCleanFloor(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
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
            // Only dirty tiles inside the NPC map's activity scope are considered.
            Command command = CommandMgr.Instance.FindCommand("NeedClean", npc.Key, seachr, npc, (Command c) => npc.map.IsInActivityScope(c.GridKey), null, false, false, true, false);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobCleanFloor", command);
        }
    }
}
