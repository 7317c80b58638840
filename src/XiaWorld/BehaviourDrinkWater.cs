/*
 * For an NPC with HealthState 0 only, looks for a DrinkWater command on the NPC itself and returns
 * a JobDrinkWater job, or null.
 */
namespace XiaWorld
{
    public class BehaviourDrinkWater : BehaviourBase
    {
        public BehaviourDrinkWater(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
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
            Command command = CommandMgr.Instance.FindCommandAtThing("DrinkWater", npc, npc);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobDrinkWater", command);
        }
    }
}
