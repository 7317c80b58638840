/*
 * Turns a TakeRest command on the NPC itself into a JobTakeRest job, with no health check, or
 * returns null when there is no such command.
 */
namespace XiaWorld
{
    public class BehaviourAnimalTakeRest : BehaviourBase
    {
        public BehaviourAnimalTakeRest(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            JobBase result = null;
            Command command = CommandMgr.Instance.FindCommandAtThing("TakeRest", npc, npc);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobTakeRest", command);
        }
    }
}
