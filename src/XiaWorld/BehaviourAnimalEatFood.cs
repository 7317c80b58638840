/*
 * For an NPC with HealthState 0 only, looks for an EatFood command on the NPC itself and wraps it
 * in a JobAnimalEatFood job, or returns null.
 */
namespace XiaWorld
{
    public class BehaviourAnimalEatFood : BehaviourBase
    {
        public BehaviourAnimalEatFood(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.HealthState != 0)
            {
                return null;
            }
            JobBase result = null;
            Command command = CommandMgr.Instance.FindCommandAtThing("EatFood", npc, npc);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobAnimalEatFood", command);
        }
    }
}
