/*
 * Turns the first Build command found within seachr of the NPC into a JobBuild job, or returns
 * null when there is none.
 */
namespace XiaWorld
{
    public class BehaviourBuild : BehaviourBase
    {
        public BehaviourBuild(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            JobBase result = null;
            Command command = CommandMgr.Instance.FindCommand("Build", npc.Key, seachr, npc, null, null, true, false, true, false);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobBuild", command);
        }
    }
}
