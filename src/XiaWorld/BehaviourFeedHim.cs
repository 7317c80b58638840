/*
 * Lets an NPC feed another NPC that has posted a need. It tries an EatFood command first, then
 * DrinkWater, then EatItem, and turns the first usable one into JobFeedHim; the boolean job
 * argument is true only for EatFood. Disciples see only commands that pass a filter, while other
 * ranks see all of them.
 */
using System;

namespace XiaWorld
{
	public class BehaviourFeedHim : BehaviourBase
	{
		public BehaviourFeedHim(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
            // A LostHand value of 2 or more ends the check with no job.
            if (npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
            {
                result = null;
            } 
            else
            {
                JobBase jobBase = null;
                // NPCs with IsGod set never feed others.
                if (npc.IsGod)
                {
                    result = jobBase;
                }
                else
                {
                    // Disciple filter: a command owned by a disciple passes at once; any other
                    // owner's command passes only once it is at least 60 seconds old by
                    // World.TolSecond. Example: created at 100, it is skipped at 150 (age 50) and
                    // passes at 160.
                    Func<Command, bool> seachfilter = delegate (Command c)
                    {
                        Npc npc3 = c.OwnerThing as Npc;
                        bool result2;
                        if (npc3.Rank == g_emNpcRank.Disciple)
                        {
                            result2 = true;
                        }
                        else
                        {
                            result2 = ((float)World.Instance.TolSecond - c.CreateTime >= 60f);
                        }
                        return result2;
                    };
                    Command command = CommandMgr.Instance.FindCommand("EatFood", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? seachfilter : null, null, true, false, true);
                    // The owner must not have BrokenNeck, and a Touch path to the command's cell
                    // must exist.
                    if (command != null && !(command.OwnerThing as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) && npc.map.CheckPath(npc, command.GridKey, g_emPathEndMode.Touch) > 0)
                    {
                        jobBase = JobMgr.Instance.CreateJob("JobFeedHim", command, new object[]
                        {
                            true
                        });
                    }
                    else
                    {
                        // DrinkWater and EatItem also skip owners flagged MapExploring.
                        command = CommandMgr.Instance.FindCommand("DrinkWater", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? seachfilter : null, null, true, false, true);
                        if (command != null && !(command.OwnerThing as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) && !(command.OwnerThing as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring) && npc.map.CheckPath(npc, command.GridKey, g_emPathEndMode.Touch) > 0)
                        {
                            jobBase = JobMgr.Instance.CreateJob("JobFeedHim", command, new object[]
                            {
                                false
                            });
                        }
                        else
                        {
                            command = CommandMgr.Instance.FindCommand("EatItem", npc.Key, seachr, npc, (npc.Rank == g_emNpcRank.Disciple) ? seachfilter : null, null, false, false, true);
                            // EatItem also needs a Touch path to the owner's own key, besides the
                            // command's cell.
                            if (command != null && !(command.OwnerThing as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) && !(command.OwnerThing as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring) && npc.map.CheckPath(npc, command.GridKey, g_emPathEndMode.Touch) > 0 && npc.map.CheckPath(npc, command.OwnerThing.Key, g_emPathEndMode.Touch) > 0)
                            {
                                // The command is primed before the job is made. WorkParam2 is
                                // reset to 0, and WorkParam1 gets the thing found by the command's
                                // ItemId, or null if that thing is not an ItemThing.
                                command.WorkParam2 = 0;
                                command.WorkParam1 = (ThingMgr.Instance.FindThingByID((command as CommandEatItem).ItemId) as ItemThing);
                                jobBase = JobMgr.Instance.CreateJob("JobFeedHim", command, new object[]
                                {
                                    false
                                });
                            }
                        }
                    }
                    result = jobBase;
                }
            }
			return result;
		}
	}
}
