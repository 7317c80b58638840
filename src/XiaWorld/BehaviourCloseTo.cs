/*
 * For an NPC with HealthState 0, turns a CloseToTreat command on the NPC itself into a JobCloseTo
 * job. Otherwise it returns null.
 */
namespace XiaWorld
{
    public class BehaviourCloseTo : BehaviourBase
    {
        public BehaviourCloseTo(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            JobBase result = null;
            if (npc.HealthState != 0)
            {
                return result;
            }
            Command command = CommandMgr.Instance.FindCommandAtThing("CloseToTreat", npc, npc);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobCloseTo", command);
        }
    }
}
