using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 运水: a worker fetches one load of water for a building: he walks to the nearest water he
    /// can see, fills up, brings it to the building and pours it into its bag as Item_Water. The
    /// order is a water tank's CarryWater (each load counts one) or a bag's beg for water (its
    /// geting data names the item and how much is still wanted).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCarryWater : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;
        /// <summary>What one load holds; a water tank asks in such loads.</summary>
        private const int LoadCount = 60;

        [JsonProperty]
        private string ItemName;
        [JsonProperty]
        private int Count;

        public JobCarryWater()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            ThingsBag.GetingData data = objs.Length > 0 ? objs[0] as ThingsBag.GetingData : null;
            ItemName = data != null && !string.IsNullOrEmpty(data.name) ? data.name : "Item_Water";
            Count = data != null ? Mathf.Clamp(data.locktool != null ? data.locktool.LockCount : data.count, 1, LoadCount) : LoadCount;
        }

        protected override bool OnCheckFaildCondition()
        {
            return Ready;
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            Thing building = CMD != null ? CMD.OwnerThing : null;
            if (building == null || !building.IsValid || building.Bag == null)
            {
                return null;
            }
            Map map = Worker.map;
            int water = map.Terrain.FindTerrain(Worker.Key, (TerrainDef t, int node) => t.IsWater && !map.IsInDark(node), g_emPathEndMode.Touch);
            if (water <= 0)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoGrid(water, g_emPathEndMode.Touch));
            list.Add(new ToilIdle(2f, false, TFMgr.Get("打水"), "assemble"));
            list.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch));
            list.Add(new ToilIdle(1f, false, TFMgr.Get("倒水"), "assemble").SetFlag("Pour"));
            Ready = true;
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Pour")
            {
                return;
            }
            Thing building = CMD.OwnerThing;
            building.Bag.AddItem(ItemName, Count);
            if (CMD is CommandCarryWater)
            {
                (CMD as CommandCarryWater).FinishCount(1);
            }
        }
    }
}
