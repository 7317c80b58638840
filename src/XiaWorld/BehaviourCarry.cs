/*
 * Finds a carry request and returns a JobCarry job, or JobCarryOut when the command is marked
 * MaybeCarryOut. ZhenCarry is searched first, then PutCarry, then plain Carry, which alone uses
 * the free-count filter and the age, room and rate scoring below.
 */
using UnityEngine;

namespace XiaWorld
{
    public class BehaviourCarry : BehaviourBase
    {
        public BehaviourCarry(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        /// <summary>
        /// Lower scores come from items in a room (minus 200000), older commands (minus 2 per
        /// second), and rate 4 or more (minus 100000 per rate point). Example: an item in a room,
        /// created 10 s ago, with rate 5 scores -200000 - 20 - 500000 = -700020.
        /// </summary>
        private static int SqrCheck(Command c)
        {
            if (c.OwnerThing == null)
            {
                return 0;
            }
            int num = 0;
            if (c.OwnerThing.AtRoom != null)
            {
                num -= 200000;
            }
            num -= Mathf.CeilToInt(((float)World.Instance.TolSecond - c.CreateTime) * 2f);
            int rate = c.OwnerThing.Rate;
            if (rate >= 4)
            {
                num -= 100000 * rate;
            }
            return num;
        }

        /// <summary>
        /// Rejects commands with no owner, or whose owner item has nothing left to take.
        /// </summary>
        private static bool Check(Command c)
        {
            if (c.OwnerThing == null)
            {
                return false;
            }
            if ((c.OwnerThing as ItemThing).FreeCount <= 0)
            {
                return false;
            }
            return true;
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
            {
                return null;
            }
            JobBase result = null;
            CommandCarry commandCarry = (CommandCarry)CommandMgr.Instance.FindCommand("ZhenCarry", npc.Key, seachr, npc, null, null, false, false, true, false);
            if (commandCarry == null)
            {
                commandCarry = (CommandCarry)CommandMgr.Instance.FindCommand("PutCarry", npc.Key, seachr, npc, null, null, false, false, true, false);
            }
            if (commandCarry == null)
            {
                commandCarry = (CommandCarry)CommandMgr.Instance.FindCommand("Carry", npc.Key, seachr, npc, Check, SqrCheck, false, false, true, false);
            }
            if (commandCarry == null)
            {
                return result;
            }
            ItemThing itemThing = (ItemThing)commandCarry.OwnerThing;
            // The found command's item is checked again, so an owner with no free count gives no
            // job.
            if (itemThing == null || itemThing.FreeCount == 0)
            {
                return result;
            }
            if (!commandCarry.MaybeCarryOut)
            {
                return JobMgr.Instance.CreateJob("JobCarry", commandCarry);
            }
            return JobMgr.Instance.CreateJob("JobCarryOut", commandCarry);
        }
    }
}
