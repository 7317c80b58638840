using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 服用 practice food: a person whose practice need runs low answers the PracticeFood order on
    /// himself with the food its search found (WorkParam1; WorkParam2 is 1 when it is in his bag,
    /// 0 when it lies on the map): he takes one, walking to it if it lies out, and eats it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatPracticeFood : JobEatItem
    {
        [JsonProperty]
        private int ItemID;

        public JobEatPracticeFood()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            ItemID = 0;
        }

        protected override void OnPreStart(Npc npc)
        {
            ItemThing item = CMD != null ? CMD.WorkParam1 as ItemThing : null;
            ItemID = item != null ? item.ID : 0;
        }

        protected override ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID(ItemID) as ItemThing; }
        }

        /// <summary>The practice need keeps its order; it is taken again when the need runs low.</summary>
        protected override bool EndsTheOrder
        {
            get { return false; }
        }
    }
}
