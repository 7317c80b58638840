using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 喝水: the order the water need keeps on its person at every level (WaterNeed.OnLevelChange).
    /// It is taken only once he is thirsty (need level 2 or worse); a full person leaves it.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandDrinkWater : Command
    {
        public CommandDrinkWater()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            Npc selfnpc = OwnerThing as Npc;
            if (selfnpc == null || selfnpc.Needs.GetNeedLevel(g_emNeedType.Water) < 2)
            {
                return false;
            }
            if (!base.CouldBeFind(npc))
            {
                return false;
            }
            // For one who feeds him (JobFeedHim): water is fetched from the nearest water cell the
            // worker can reach (WorkParam2 2, terrain), WorkParam1 is its key.
            Map map = npc.map;
            int key = map.Terrain.FindTerrain(npc.Key, (TerrainDef t, int node) => t.IsWater && !map.IsInDark(node), g_emPathEndMode.Touch);
            if (key <= 0)
            {
                return false;
            }
            WorkParam1 = key;
            WorkParam2 = 2;
            return true;
        }
    }
}
