using System;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// A bag's request for things to be brought to its owner (materials for a building, a cook's
    /// ingredients, an item for a shelf); the owner's bag keeps the request's entry (getdata, handed
    /// on to the carrying job) and ends the order when the things are in. Made in one of two forms:
    /// - (name, count, kind): so many of the named item, for work of that kind; workers' bag
    ///   behaviours take it. A positive WorkParam0 asks for water;
    /// - (item, count, carry order): that very item (WorkParam2). The item gets the carry order
    ///   (PutCarry, ZhenCarry) to bring it here, and the owner a BagCarryItem order that shows which
    ///   item it waits for; cancelling the request cancels the carrying.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBagBegItem : Command
    {
        [JsonProperty]
        public ThingsBag.emBegType BegType;
        /// <summary>
        /// The work kind the request serves: a workshop's own kind of work, else none.
        /// </summary>
        [JsonProperty]
        public g_emBehaviourWorkKind Workkind;
        [JsonProperty]
        private int ItemID;
        [JsonProperty]
        private int CarryID;

        public CommandBagBegItem()
        {
        }

        /// <summary>
        /// The bag's entry for this request.
        /// </summary>
        public ThingsBag.GetingData getdata
        {
            get
            {
                Thing owner = OwnerThing;
                if (owner == null || owner.Bag == null)
                {
                    return null;
                }
                return owner.Bag.m_lisGetingList.Find((ThingsBag.GetingData d) => d.cmdid == ID);
            }
        }

        protected override void OnInit(params object[] objs)
        {
            Workkind = g_emBehaviourWorkKind.None;
            BuildingThing building = OwnerThing as BuildingThing;
            if (building != null && GameDefine.ProdeceLinkWork.ContainsKey(building.def.Building.ProduceKind))
            {
                Workkind = GameDefine.ProdeceLinkWork[building.def.Building.ProduceKind];
            }
            ItemThing item = objs.Length > 0 ? objs[0] as ItemThing : null;
            if (item == null)
            {
                BegType = objs.Length > 2 && objs[2] is ThingsBag.emBegType ? (ThingsBag.emBegType)objs[2] : ThingsBag.emBegType.None;
                return;
            }
            BegType = ThingsBag.emBegType.Common;
            WorkParam2 = item;
            ItemID = item.ID;
            int count = objs.Length > 1 ? Convert.ToInt32(objs[1]) : 1;
            string carry = objs.Length > 2 ? objs[2] as string : null;
            Command c = item.AddCommand(string.IsNullOrEmpty(carry) ? "PutCarry" : carry, count, OwnerThing);
            CarryID = c != null ? c.ID : 0;
            OwnerThing.AddCommand("BagCarryItem", item, ID);
        }

        /// <summary>
        /// A wanted item is saved by its ID.
        /// </summary>
        public override void OnAfterLoad()
        {
            if (ItemID > 0)
            {
                WorkParam2 = ThingMgr.Instance.FindThingByID(ItemID);
            }
        }

        protected override void OnFinished(bool did)
        {
            if (did || CarryID <= 0)
            {
                return;
            }
            Command carry = CommandMgr.Instance.FindCommandByID(CarryID);
            if (carry != null)
            {
                carry.FinishCommand(true);
            }
        }

        /// <summary>
        /// A wanted item comes by its own carry order; the rest is for the bag behaviours.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            if (ItemID > 0 || !base.CouldBeFind(npc) || getdata == null || OwnerThing == npc)
            {
                return false;
            }
            return CheckTouchPath(npc, OwnerThing, g_emPathEndMode.Touch) > 0;
        }
    }
}
