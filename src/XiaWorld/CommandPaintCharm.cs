/*
 * Works an item into a charm. OnInit takes the item and the ID of a charm item, saves both IDs and
 * locks the item to this command. GridKey points at the item while it is known. OnFinished
 * releases the lock and, when the work was not done, removes the charm item by its ID. After a
 * load the item is looked up again from ItemId, and the command asks to be removed once it no
 * longer resolves.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandPaintCharm : Command
    {
        [JsonProperty]
        public int ItemId;


        [JsonProperty]
        public int CharmItemId;

        ItemThing item;

        public CommandPaintCharm()
        {

        }

        /// <summary>
        /// Falls back to the base key when item is null, for example after a load whose ID no
        /// longer resolves.
        /// </summary>
        public override int GridKey
        {
            get
            {
                if (item != null)
                    return item.Key;

                return base.GridKey;
            }
        }
        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            // objs[0] must be an ItemThing; otherwise item is null and reading item.ID throws.
            item = objs[0] as ItemThing;
            CharmItemId = (int)objs[1];
            ItemId = item.ID;
            item.Lock.Lock(this, 1);
        }

        public override void OnAfterLoad()
        {
            item = ThingMgr.Instance.FindThingByID(ItemId) as ItemThing;
        }

        protected override void OnFinished(bool did)
        {
            if (item != null)
            {
                item.Lock.UnLockAllByOwner(this);
            }


            // The removal runs whether or not the locked item still exists.
            if(!did)
            {

                //工作没做的情况就删除初制品
                var load = ThingMgr.Instance.FindThingByID(CharmItemId) as ItemThing;

                ThingMgr.Instance.RemoveThing(load);
            }
        }


        protected override bool CheckRemoveAble()
        {
            if (item == null)
                return true;

            return false;
        }


        protected override bool CouldBeFind(Npc npc)
        {

            // OwnerThing is cast to Npc and used before any other check, so the owner must be an
            // Npc.
            var performer = OwnerThing as Npc;
            if (performer.IsCorpse || performer.IsDeath)
                return false;

            bool v = base.CouldBeFind(npc);
            if (!v)
                return false;

            if (item == null)
                return false;

            // A CheckPath result of zero or less means no path to the item, so the command stays
            // hidden.
            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch, false, true) <= 0)
                return false;


            return true;
        }

    }

}
