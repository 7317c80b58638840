using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Marks on a shelf the item that is to be put on it; the order points at the item until the
    /// item is in the shelf's bag or gone. Removing it cancels the placing.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBagCarryItem : Command
    {
        [JsonProperty]
        public int ItemID;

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
        }

        protected override bool CheckRemoveAble()
        {
            ItemThing item = Item;
            if (item == null || !item.IsValid)
            {
                return true;
            }
            return OwnerThing.Bag != null && OwnerThing.Bag.ItemInBag(item);
        }

        /// <summary>
        /// Nobody takes this order: the carrying is done through the bag's requests.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            return false;
        }
    }
}
