using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 喝水: a person answers the DrinkWater order on himself at the nearest water he can see on
    /// the map: he walks up to it and drinks for a few seconds, which fills his water need. With no
    /// water in reach the job fails at once.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDrinkWater : JobBase
    {
        /// <summary>What one drink adds to the water need, as much as one fed drink.</summary>
        private const float DrinkValue = 100f;

        [JsonProperty]
        private int WaterKey;

        public JobDrinkWater()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            this.WaterKey = 0;
        }

        protected override bool OnCheckFaildCondition()
        {
            return this.WaterKey > 0;
        }

        protected override List<ToilBase> GetToilList()
        {
            Map map = this.Worker.map;
            this.WaterKey = map.Terrain.FindTerrain(this.Worker.Key, (TerrainDef t, int node) => t.IsWater && !map.IsInDark(node), g_emPathEndMode.Touch);
            if (this.WaterKey <= 0)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoGrid(this.WaterKey, g_emPathEndMode.Touch));
            list.Add(new ToilIdle(3f, false, TFMgr.Get("喝水"), "assemble").SetFlag("Drink"));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The need's order ends with the job, had or not (no food or water within reach):
            // a new one comes with the next level of the need, so a person who finds nothing
            // does not look again and again and can go to work.
            if (CMD != null)
            {
                CMD.FinishCommand();
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state == g_emJobToilState.Succeeded && toil.Flag == "Drink")
            {
                this.Worker.Needs.AddNeedValue(g_emNeedType.Water, DrinkValue);
            }
        }
    }
}
