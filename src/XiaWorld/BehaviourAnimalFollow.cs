/*
 * Returns a JobFollow job whenever the NPC has a followNpc to follow, and null otherwise.
 */
namespace XiaWorld
{
    public class BehaviourAnimalFollow : BehaviourBase
    {
        public BehaviourAnimalFollow(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority = 3)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.followNpc != null)
            {
                return JobMgr.Instance.CreateJob("JobFollow");
            }
            return null;
        }
    }
}
