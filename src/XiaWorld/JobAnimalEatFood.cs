/*
 * Makes an animal walk to a nearby fertile grid and idle there for 5 with the localized eating
 * label. When the job completes, its food need rises by 100. A worker of race type NpcHuman2 also
 * has a 20 percent chance to drop an Item_Shit item whose name is prefixed with the worker's name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 宠物进食
    /// </summary>
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class JobAnimalEatFood : JobBase
    {
        public JobAnimalEatFood()
        {
        }

        protected override void OnInit(params object[] objs)
        {

        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            // Only terrain whose Fertility is above zero passes the predicate, so barren ground is
            // never chosen as the feeding spot.
            int pos = Worker.map.Terrain.RandomTerrain(Worker.Key, (TerrainDef def, int node) =>
            {
                return (def.Fertility > 0);
            }, true, 0, 3);
            list.Add(ToilGoto.GotoGrid(pos));
            list.Add(new ToilIdle( 5, false, TFMgr.Get("进食")));
            return list;
        }


        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The food gain and the dropped item happen only when Did is true; leaving the job
            // otherwise changes nothing.
            if (Did)
            {
                Worker.Needs.AddNeedValue(g_emNeedType.Food, 100);
                if (Worker.Race.RaceType == g_emNpcRaceType.NpcHuman2 && World.RandomRate(0.2f))
                {
                    var shit = ThingMgr.Instance.AddItemThing(0, "Item_Shit", Worker.map);
                    shit.SetName(Worker.GetName() + shit.GetName());
                    Worker.map.DropItem(shit, Worker.Key);
                }

            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
