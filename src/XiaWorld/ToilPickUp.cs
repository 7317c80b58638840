using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Takes count of an item into the worker's hand (0: the whole free stack), from the ground or
    /// from the worker's bag. With from set to 1 the item must still lie on the ground. With
    /// dropold set what was in hand is dropped instead of bagged; with tobag set the picked item
    /// goes on into the bag.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilPickUp : ToilBase
    {
        [JsonProperty]
        private int ItemID;
        [JsonProperty]
        private int Count;
        [JsonProperty]
        private int From;
        [JsonProperty]
        private bool DropOld;
        [JsonProperty]
        private bool ToBag;

        private ItemThing m_Item;

        public ToilPickUp()
        {
        }

        public ToilPickUp(ItemThing item, int count = 0, int from = 0, bool dropold = false, bool tobag = false)
        {
            m_Item = item;
            ItemID = item != null ? item.ID : 0;
            Count = count;
            From = from;
            DropOld = dropold;
            ToBag = tobag;
        }

        public ItemThing Item
        {
            get
            {
                return m_Item;
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            m_Item = ThingMgr.Instance.FindThingByID(ItemID) as ItemThing;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            unit.IsFinished = true;
            m_bDid = false;
            if (m_Item == null || !m_Item.IsValid || (From == 1 && !m_Item.AtG))
            {
                return;
            }
            int free = m_Item.FreeCount;
            if (free <= 0)
            {
                return;
            }
            int count = Count <= 0 || Count > free ? free : Count;
            ItemThing take = m_Item;
            if (count < m_Item.Count)
            {
                take = m_Item.Split(count, true);
            }
            if (take == null)
            {
                return;
            }
            npc.PickItem(take, DropOld);
            if (ToBag)
            {
                npc.MoveItemInHand2Bag();
            }
            m_Item = take;
            ItemID = take.ID;
            m_bDid = true;
        }

        public override string GetDesc()
        {
            return m_Item != null ? string.Format(TFMgr.Get("拿起:{0}"), m_Item.GetName()) : TFMgr.Get("拿起");
        }
    }
}
