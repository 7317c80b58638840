/*
 * Refines one item of a given g_emItemLable kind. The item is locked at init and released on
 * finish, GridKey points at it, and the command asks for removal once it is gone. After a load the
 * item is looked up again from ItemId. CouldBeFind also searches for a Refining building and
 * writes its ID into WorkParam, so a successful check changes the command's state.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandRefiningFabao : Command
    {

        [JsonProperty]
        public int ItemId;


        [JsonProperty]
        public g_emItemLable kind;


        ItemThing item;

        public CommandRefiningFabao()
        {

        }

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
            // The argument order is kind first, then the item, unlike CommandPaintCharm, which
            // takes the item first.
            kind = (g_emItemLable)objs[0];
            item = objs[1] as ItemThing;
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
        }


        protected override bool CheckRemoveAble()
        {
            if (item == null)
                return true;

            return false;
        }

        protected override bool CouldBeFind(Npc npc)
        {

            // OwnerThing must be an Npc, because its fields are read before any null check.
            var performer = OwnerThing as Npc;
            if (performer.IsCorpse || performer.IsDeath)
                return false;

            bool v = base.CouldBeFind(npc);
            if (!v)
                return false;

            if (item == null)
                return false;

            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch, false, true) <= 0)
                return false;

            // Without a Refining building found from the seeking npc the command stays hidden.
            // When one is found, its ID replaces WorkParam on every successful check, so the most
            // recent check decides the stored building.
            BuildingThing workstation = npc.map.Things.FindBuilding(npc, 9999, "Refining", 0, true, false, 0, 9999, null, null, true);
            if (workstation == null)
                return false;

            WorkParam = workstation.ID;



            return true;
        }



    }
}
