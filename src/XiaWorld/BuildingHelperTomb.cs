/*
 * A tomb checks once per second of step time. At night, when its fengshui rank is Bad, VeryBad or
 * Worst and it has owners, a random roll can turn one buried owner into a zombie. That owner
 * leaves the building, is removed from the owners, has InTomb cleared, and is placed on the tomb's
 * grid. The building's SimpleAction command is also removed.
 */
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperTomb : BuildingHelperBase
    {
        /// <summary>
        /// Accumulated step time. It is reset to zero rather than reduced by one, so any remainder
        /// is lost. For example, steps of 0.7 give 0.7 and then 1.4, so a check runs every second
        /// step, about every 1.4 seconds.
        /// </summary>
        private float tt;

        public override void OnNpcJumpIn(Npc npc)
        {
        }

        public override void OnNpcJumpOut(Npc npc)
        {
        }

        public override void OnStep(float dt)
        {
            base.OnStep(dt);
            tt += dt;
            if (tt >= 1.0f)
            {
                tt = 0;
                var ms = building.FengShui;
                // The early return applies to every rank other than Bad, VeryBad and Worst.
                if (ms != g_emFengshuiRank.Bad && ms != g_emFengshuiRank.VeryBad && ms != g_emFengshuiRank.Worst)
                {
                    return;
                }
                if (World.Instance.IsNight())
                {
                    if (building.Owners != null && building.Owners.Count > 0)
                    {
                        // The early return above guarantees that one of the three branches below
                        // replaces this zero.
                        float rate = 0;
                        if (ms == g_emFengshuiRank.Bad)
                        {
                            rate = 0.0001f;
                        }

                        if (ms == g_emFengshuiRank.VeryBad)
                        {
                            rate = 0.002f;
                        }

                        if (ms == g_emFengshuiRank.Worst)
                        {
                            rate = 0.005f;
                        }

                        // Per-second chance: 0.0001 for Bad, 0.002 for VeryBad, 0.005 for Worst. It converts only
                        // the first qualifying owner.
                        if (World.RandomRate(rate))
                        {
                            foreach (var item in building.Owners)
                            {
                                // Only Wisdom-race owners that are not already zombies are
                                // eligible.
                                if (item.Race.RaceType == g_emNpcRaceType.Wisdom && !item.IsZombie)
                                {
                                    // JumpOutFromBuilding runs before RemoveOwner. The break ends
                                    // the loop right after the owner collection is changed.
                                    item.JumpOutFromBuilding(false);
                                    building.RemoveOwner(item);
                                    item.InTomb = false;
                                    item.Change2Zombie();
                                    item.SetPostion(building.Key, false);
                                    building.RemoveCommand("SimpleAction");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
