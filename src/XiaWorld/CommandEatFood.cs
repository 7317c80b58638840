using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 吃饭: the order the food need keeps on its person at every level (FoodNeed.OnLevelChange).
    /// It is taken only once he is hungry (need level 2 or worse); a full person leaves it.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandEatFood : Command
    {
        public CommandEatFood()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            Npc selfnpc = OwnerThing as Npc;
            if (selfnpc == null || selfnpc.Needs.GetNeedLevel(g_emNeedType.Food) < 2)
            {
                return false;
            }
            return base.CouldBeFind(npc);
        }
    }
}
