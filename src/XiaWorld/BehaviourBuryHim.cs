/*
 * Finds a BuryMe command and gives a JobBuryHim job. NPCs with a LostHand flag of 2 or more, and
 * NPCs with IsGod, get nothing.
 */
namespace XiaWorld
{
    public class BehaviourBuryHim : BehaviourBase
    {
        public BehaviourBuryHim(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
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
            if (npc.IsGod)
            {
                return result;
            }
            // Applied only when the searching NPC is a disciple: it accepts a body that was a
            // disciple, or any command at least 60 seconds old.
            System.Func<Command, bool> check = (Command c) => (c.OwnerThing as Npc).Rank == g_emNpcRank.Disciple || World.Instance.TolSecond - c.CreateTime >= 60f;
            Command command = CommandMgr.Instance.FindCommand("BuryMe", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? check : null, null, false, false, true, false);
            if (command == null)
            {
                return result;
            }
            return JobMgr.Instance.CreateJob("JobBuryHim", command);
        }
    }
}
