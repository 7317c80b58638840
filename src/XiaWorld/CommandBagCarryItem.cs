using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Shows on a thing (a shelf) the item that its bag has asked for; the order points at the item
    /// until the item is in the bag, gone, or the request is over. Removing it cancels the request.
    /// Params: the item, the ID of the request's order.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBagCarryItem : Command
    {
        [JsonProperty]
        public int ItemID;
        [JsonProperty]
        public int BegID;

        public CommandBagCarryItem()
        {
        }

        public ItemThing Item
        {
            get
            {
                return ItemID > 0 ? ThingMgr.Instance.FindThingByID(ItemID) as ItemThing : null;
            }
        }

        /// <summary>
        /// Where the item lies, while it lies somewhere.
        /// </summary>
        public override int GridKey
        {
            get
            {
                ItemThing item = Item;
                if (item != null && item.AtG)
                {
                    return item.Key;
                }
                return base.GridKey;
            }
        }

        protected override void OnInit(params object[] objs)
        {
            Thing t = objs.Length > 0 ? objs[0] as Thing : null;
            ItemID = t != null ? t.ID : 0;
            BegID = objs.Length > 1 && objs[1] is int ? (int)objs[1] : 0;
        }

        protected override bool CheckRemoveAble()
        {
            ItemThing item = Item;
            if (item == null || !item.IsValid)
            {
                return true;
            }
            if (OwnerThing.Bag != null && OwnerThing.Bag.ItemInBag(item))
            {
                return true;
            }
            Command beg = BegID > 0 ? CommandMgr.Instance.FindCommandByID(BegID) : null;
            return BegID > 0 && (beg == null || !beg.IsValid());
        }

        protected override void OnFinished(bool did)
        {
            if (!did && BegID > 0 && OwnerThing != null && OwnerThing.Bag != null)
            {
                OwnerThing.Bag.RemoveBeg(ThingsBag.emBegType.None, BegID);
            }
        }

        /// <summary>
        /// Nobody takes this order: the item is brought by its own carry order.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            return false;
        }
    }
}
