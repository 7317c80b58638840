using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 吃饭: a person answers the EatFood order on himself with the nearest food he can reach on
    /// the map: he claims it, walks to it, picks one up and eats it. With no food in reach the job
    /// fails at once and the order waits for food or a feeder.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatFood : JobBase
    {
        [JsonProperty]
        private int ItemID;

        private ItemThing item;

        public JobEatFood()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            this.ItemID = 0;
            this.item = null;
        }

        protected override bool OnCheckFaildCondition()
        {
            return this.item != null && this.item.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            this.item = FindFood(this.Worker);
            if (this.item == null)
            {
                return null;
            }
            this.ItemID = this.item.ID;
            List<ToilBase> list = new List<ToilBase>();
            // Claims one first, so no one else takes it during the walk; the claim is let go just
            // before the pick-up, which needs it free.
            list.Add(new ToilLockThing(this.item, 1));
            list.Add(ToilGoto.GotoGrid(this.item.Key, g_emPathEndMode.Touch));
            list.Add(new ToilLockThing(this.item, 1, true));
            list.Add(new ToilPickUp(this.item, 1, 0));
            list.Add(new ToilIdle(3f, false, TFMgr.Get("进食"), "eat").SetFlag("Eat"));
            return list;
        }

        /// <summary>
        /// The nearest food on the worker's map that is free, found and not in the dark, whose food
        /// feeds (nutrition above 0).
        /// </summary>
        internal static ItemThing FindFood(Npc npc)
        {
            List<Thing> items = ThingMgr.Instance.GetThingList(g_emThingType.Item);
            if (items == null)
            {
                return null;
            }
            ItemThing best = null;
            float bestsqr = float.MaxValue;
            foreach (Thing t in items)
            {
                ItemThing it = t as ItemThing;
                if (it == null || !it.IsValid || it.IsHide || it.map != npc.map || it.Key <= 0
                    || it.Lock.FreeCount == 0 || !it.Actable || it.map.IsInDark(it.Key)
                    || it.def.Item.Food == null || it.def.Item.Food.Nutrition <= 0f || !it.EatAble())
                {
                    continue;
                }
                float sqr = (it.Pos - npc.Pos).sqrMagnitude;
                if (sqr < bestsqr && npc.map.CheckPath(npc, it.Key, g_emPathEndMode.Touch) > 0)
                {
                    best = it;
                    bestsqr = sqr;
                }
            }
            return best;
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
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Eat")
            {
                return;
            }
            ItemThing food = this.Worker.ItemInHand;
            if (food == null)
            {
                return;
            }
            string name = food.GetName();
            this.Worker.EatItem(food);
            // One is eaten; the rest stays in his hands.
            food.SubCount(1);
            this.Worker.AddMemery(string.Format(TFMgr.Get("吃了{0}"), name));
        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            this.item = ThingMgr.Instance.FindThingByID(this.ItemID) as ItemThing;
        }
    }
}
