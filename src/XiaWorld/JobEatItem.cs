using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 服用: a person answers the EatItem order on himself (the player chose the item for him): he
    /// takes one of it from his bag, or walks to it on the ground and picks one up, and eats it.
    /// The order ends once it is eaten.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatItem : JobBase
    {
        public JobEatItem()
        {
        }

        protected virtual ItemThing Item
        {
            get
            {
                CommandEatItem cmd = CMD as CommandEatItem;
                return cmd != null ? ThingMgr.Instance.FindThingByID(cmd.ItemId) as ItemThing : null;
            }
        }

        /// <summary>Whether the order ends once the item is eaten.</summary>
        protected virtual bool EndsTheOrder
        {
            get { return true; }
        }

        protected override bool OnCheckFaildCondition()
        {
            ItemThing item = Item;
            return item != null && (item.IsValid || Worker.ItemInHand == item);
        }

        protected override List<ToilBase> GetToilList()
        {
            ItemThing item = Item;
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
            if (EndsTheOrder && CMD != null)
            {
                CMD.FinishCommand();
            }
        }
    }
}
