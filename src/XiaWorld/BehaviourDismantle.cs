/*
 * Turns a Dismantle command within seachr of the NPC into a JobDismantle job, or returns null when
 * there is none.
 */
namespace XiaWorld
{
    public class BehaviourDismantle : BehaviourBase
    {
        public BehaviourDismantle(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            JobBase result = null;
            Command command = CommandMgr.Instance.FindCommand("Dismantle", npc.Key, seachr, npc, null, null, false, false, true, false);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobDismantle", command);
        }
    }
}
