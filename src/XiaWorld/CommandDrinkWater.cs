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
            return base.CouldBeFind(npc);
        }
    }
}
