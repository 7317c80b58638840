/*
 * Turns a random selection of grown plants into glowing plants, up to 5-15 trees and 10-30 flowers
 * per wave. It walks the plant list once around, starting at a random position and wrapping to the
 * front. Each eligible plant gets a 10% roll while its kind still has quota left.
 */
using System.Collections.Generic;

namespace XiaWorld.EventDriver
{
    public class EventLingUpWave:EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            List<Thing> lstPlant = ThingMgr.Instance.GetThingList(g_emThingType.Plant);
            // A missing plant list ends the event as a success with nothing changed.
            if (lstPlant == null)
            {
                return true;
            }

            List<Thing>.Enumerator enumerator = lstPlant.GetEnumerator();

            // Advancing 1 to Count steps puts Current on a random element. For example, 3 steps
            // land on index 2.
            int randomAdd = World.RandomRange(1, lstPlant.Count + 1);
            for (int i = 0; i < randomAdd; i++)
            {
                enumerator.MoveNext();
            }

            int count1 = World.RandomRange(5, 16);//灵木数   5-15
            int count2 = World.RandomRange(10, 31);//灵草数  10-30
            // The loop runs Count times, so each plant is visited at most once, unless both quotas
            // run out first.
            for (int i = 0; i < lstPlant.Count; i++)
            {
                PlantThing thing = enumerator.Current as PlantThing;
                // Eligible plants are on the ground, not hidden, in a state below 5, not glowing
                // yet, and have a glow texture defined.
                if (thing != null && thing.AtG && !thing.IsHide && (int) thing.PlantState < 5 && !thing.GlowPlant && !string.IsNullOrEmpty(thing.def.Plant.GlowTexPath))
                {//没发光能变异且能变异的植物
                    if (thing.def.Plant.Kind == g_emPlantKind.HighPlant)
                    {//装作变异的树
                        if (count1 > 0 && World.RandomRate(0.1F))
                        {
                            count1--;
                            thing.GlowPlant = true;
                            if (thing.View!=null)
                            {
                                thing.View.ShowGlow(false);
                            }
                        }
                    }
                    if (thing.def.Plant.Kind == g_emPlantKind.LowPlant)
                    {//装作变异的花
                        if (count2 > 0 && World.RandomRate(0.1F))
                        {
                            count2--;
                            thing.GlowPlant = true;
                            if (thing.View != null)
                            {
                                thing.View.ShowGlow(false);
                            }
                        }
                    }

                    if (count1 <=0 && count2 <=0)
                    {
                        break;
                    }
                }

                // At the end of the list, a fresh enumerator is taken and moved onto the first
                // element to wrap around.
                if (!enumerator.MoveNext())
                {
                    enumerator = lstPlant.GetEnumerator();
                    enumerator.MoveNext();
                }
            }
            
            return true;
        }
    }
}
