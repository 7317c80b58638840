/*
 * Prefers Log commands over Cutoff commands. A Cutoff command becomes JobCutoff. A Log command
 * becomes JobCutoffTree, unless the NPC has no axe and one can be found and equipped, in which
 * case it first gets a JobEquipItem job.
 */
namespace XiaWorld
{
    public class BehaviourCutoff : BehaviourBase
    {
        public BehaviourCutoff(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            JobBase result = null;
            // flag is true only when the command came from the Log search, because the two command
            // types lead to different jobs.
            bool flag = true;
            Command command = CommandMgr.Instance.FindCommand("Log", npc.Key, seachr, npc, null, null, false, false, true, false);
            if (command == null)
            {
                command = CommandMgr.Instance.FindCommand("Cutoff", npc.Key, seachr, npc, null, null, false, false, true, false);
                flag = false;
            }
            if (command == null)
            {
                return result;
            }
            if (!flag)
            {
                return JobMgr.Instance.CreateJob("JobCutoff", command);
            }
            // The axe step only replaces the job when an axe is found and CheckEquipCell gives a
            // non-zero result. Otherwise the NPC fells the tree without one.
            if (npc.Equip.FindTool("Item_SysAxe") == null)
            {
                ItemThing itemThing = npc.map.Things.FindItem(npc, 9999, "Item_SysAxe", 0, false, null, 0, 9999, null, false);
                if (itemThing != null && npc.CheckEquipCell(itemThing) != 0)
                {
                    Command command2 = npc.AddCommand("EquipItem", itemThing);
                    return JobMgr.Instance.CreateJob("JobEquipItem", command2);
                }
            }
            return JobMgr.Instance.CreateJob("JobCutoffTree", command);
        }
    }
}
