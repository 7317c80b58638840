/*
 * Handles MoveToBed commands: the NPC walks to bed itself when the command is its own, and
 * otherwise carries the command's owner. NPCs with a LostHand flag of 2 or more get nothing.
 */
namespace XiaWorld
{
    public class BehaviourCarryToBed : BehaviourBase
    {
        public BehaviourCarryToBed(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
            // Marks this behaviour with NotChangeP, a flag that BehaviourBase stores but does not
            // read.
            NotChangeP = true;
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
            {
                return null;
            }
            JobBase result = null;
            // Applied only when the searching NPC is a disciple: it accepts a disciple patient at
            // once, and others only after 60 s, or 180 s when their GodCount is above 0.
            System.Func<Command, bool> check = (Command c) => (c.OwnerThing as Npc).Rank == g_emNpcRank.Disciple || World.Instance.TolSecond - c.CreateTime >= (((c.OwnerThing as Npc).PropertyMgr.Practice.GodCount == 0) ? 60f : 180f);
            Command command = CommandMgr.Instance.FindCommand("MoveToBed", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? check : null, null, true, false, true, false);
            if (command == null)
            {
                return result;
            }
            if (npc == command.OwnerThing)
            {
                return JobMgr.Instance.CreateJob("JobMoveToBed", command);
            }
            return JobMgr.Instance.CreateJob("JobCarryToBed", command);
        }
    }
}
