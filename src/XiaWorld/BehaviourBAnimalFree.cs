/*
 * Males and females below their race's adult age get JobBAnimalFree. Adult females look for a
 * BirthMe command and get JobBirthIt when they find one, otherwise JobBAnimalFree.
 */
namespace XiaWorld
{
    public class BehaviourBAnimalFree : BehaviourBase
    {
        public BehaviourBAnimalFree(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.Sex != g_emNpcSex.Female || npc.Age < npc.Race.AdultAge)
            {
                return JobMgr.Instance.CreateJob("JobBAnimalFree");
            }
            // The filter keeps only commands for the NPC's own race. The score is 9999 when the
            // birth parent is another NPC and 0 when it is this one.
            Command command = CommandMgr.Instance.FindCommand("BirthMe", npc.Key, seachr, npc, (Command c) => ((CommandBirthMe)c).BirthRaceDefName == npc.RaceDefName, (Command c) => (((CommandBirthMe)c).BirthParentID != npc.ID) ? 9999 : 0, false, false, true, false);
            if (command == null)
            {
                return JobMgr.Instance.CreateJob("JobBAnimalFree");
            }
            return JobMgr.Instance.CreateJob("JobBirthIt", command);
        }
    }
}
