using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 服用 practice food: a person whose practice need runs low answers the PracticeFood order on
    /// himself with the food its search found (WorkParam1; WorkParam2 is 1 when it is in his bag,
    /// 0 when it lies on the map): he takes one, walking to it if it lies out, and eats it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatPracticeFood : JobBase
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

        protected override bool OnCheckFaildCondition()
        {
            ItemThing item = ThingMgr.Instance.FindThingByID(ItemID) as ItemThing;
            return item != null && (item.IsValid || Worker.ItemInHand == item);
        }

        protected override List<ToilBase> GetToilList()
        {
            ItemThing item = ThingMgr.Instance.FindThingByID(ItemID) as ItemThing;
            if (item == null || !item.IsValid)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            if (item.AtG)
            {
                list.Add(new ToilLockThing(item, 1));
                list.Add(ToilGoto.GotoGrid(item.Key, g_emPathEndMode.Touch));
                list.Add(new ToilLockThing(item, 1, true));
            }
            list.Add(new ToilPickUp(item, 1, 0));
            list.Add(new ToilIdle(3f, false, TFMgr.Get("服用"), "eat").SetFlag("Eat"));
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Eat")
            {
                return;
            }
            ItemThing item = Worker.ItemInHand;
            if (item == null)
            {
                return;
            }
            string name = item.GetName();
            Worker.EatItem(item);
            item.SubCount(1);
            Worker.AddMemery(string.Format(TFMgr.Get("服用了{0}"), name));
        }
    }
}
