/*
 * Gives an NPC that is not a visitor a JobAlarmbell job for an Alarmbell command found near its
 * position, and returns null when there is none.
 */
namespace XiaWorld
{
    public class BehaviourAlarmbell : BehaviourBase
    {
        public BehaviourAlarmbell(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 50, bool tryfind = false)
        {
            if (npc.IsVistor)
            {
                return null;
            }
            JobBase result = null;
            // The search radius is fixed at 9999 here, so the seachr argument is ignored.
            Command command = CommandMgr.Instance.FindCommand("Alarmbell", npc.Key, 9999, npc, null, null, false, false, false, false);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobAlarmbell", command);
        }
    }
}
