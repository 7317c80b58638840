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
            if (!base.CouldBeFind(npc))
            {
                return false;
            }
            // For one who feeds him (JobFeedHim): the food found for the worker lies on the map
            // (WorkParam2 0), WorkParam1 is the item.
            ItemThing food = JobEatFood.FindFood(npc);
            if (food == null)
            {
                return false;
            }
            WorkParam1 = food;
            WorkParam2 = 0;
            return true;
        }
    }
}
