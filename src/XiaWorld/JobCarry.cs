using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Carries an item stack (the Carry order's owner) to a free storage cell, or to the thing the
    /// order names (PutCarry, ZhenCarry): lock the stack, walk to it, pick it up, walk to the
    /// cell and put it in. Each unit put away counts toward the order.
    /// For a bag's beg order (BagBegItem, its geting data given) the nearest stack of the wanted
    /// item is brought to the order's owner and put in its bag, as many as are still wanted.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCarry : JobBase
    {
        /// <summary>
        /// How far (in cells) from the stack a storage cell is looked for.
        /// </summary>
        private const int SeachR = 10000;

        [JsonProperty]
        private int SpaceID;

        private CommandCarry cs;
        /// <summary>The stack being brought to a bag that begs for it.</summary>
        [JsonProperty]
        private int BegItemID;

        public JobCarry()
        {
        }

        protected override void OnPreStart(Npc npc)
        {
            base.OnPreStart(npc);
            cs = CMD as CommandCarry;
            SpaceID = 0;
            BegItemID = 0;
        }

        /// <summary>
        /// A job that found nothing to carry (SpaceID still 0) ends at once.
        /// </summary>
        protected override bool OnCheckFaildCondition()
        {
            return SpaceID > 0;
        }

        protected override void OnAfterLoad(SL_Job data)
        {
            base.OnAfterLoad(data);
            cs = CMD as CommandCarry;
        }

        protected override List<ToilBase> GetToilList()
        {
            if (CMD is CommandBagBegItem)
            {
                return GetBegToilList(CMD as CommandBagBegItem);
            }
            if (cs == null)
            {
                return null;
            }
            ItemThing it = cs.OwnerThing as ItemThing;
            if (it == null || !it.IsValid || !it.AtG)
            {
                return null;
            }
            int c = Mathf.Min(cs.FreeCount, it.FreeCount);
            if (c <= 0)
            {
                return null;
            }
            Thing target;
            if (cs.TargetID > 0)
            {
                target = ThingMgr.Instance.FindThingByID(cs.TargetID);
            }
            else
            {
                SpaceThing space = AreaMgr.Instance.FindStorageSpace(it.Key, null, Worker, SeachR, c, it);
                if (space == null)
                {
                    return null;
                }
                space.KeepFor(it);
                c = Mathf.Min(c, space.Lock.FreeCount);
                target = space;
            }
            if (target == null || !target.IsValid || c <= 0)
            {
                return null;
            }
            SpaceID = target.ID;
            List<ToilBase> tlist = new List<ToilBase>();
            tlist.Add(new ToilLockThing(it, c, false));
            tlist.Add(new ToilLockThing(target, c, false));
            tlist.Add(ToilGoto.GotoThing(it));
            tlist.Add(new ToilLockThing(it, c, true));
            tlist.Add(new ToilPickUp(it, c, 1));
            tlist.Add(ToilGoto.GotoThing(target, target is SpaceThing ? g_emPathEndMode.OnPos : g_emPathEndMode.Touch).SetFlag("Reach"));
            tlist.Add(new ToilLockThing(target, c, true));
            return tlist;
        }

        /// <summary>
        /// The nearest free stack of the begged item, as many as the bag still wants: lock, walk,
        /// pick up, walk to the owner ("Reach" puts it in the bag).
        /// </summary>
        private List<ToilBase> GetBegToilList(CommandBagBegItem beg)
        {
            ThingsBag.GetingData data = beg.getdata;
            Thing owner = beg.OwnerThing;
            if (data == null || string.IsNullOrEmpty(data.name) || owner == null || !owner.IsValid || owner.Bag == null)
            {
                return null;
            }
            int want = data.locktool != null ? data.locktool.LockCount : data.count;
            if (want <= 0)
            {
                return null;
            }
            ItemThing it = Worker.map.Things.FindItem(Worker, SeachR, data.name, 0, true, null, 0, 9999, (ItemThing i) => i.AtG);
            if (it == null)
            {
                return null;
            }
            int c = Mathf.Min(want, it.FreeCount);
            if (c <= 0)
            {
                return null;
            }
            SpaceID = owner.ID;
            BegItemID = it.ID;
            List<ToilBase> tlist = new List<ToilBase>();
            tlist.Add(new ToilLockThing(it, c, false));
            tlist.Add(ToilGoto.GotoThing(it));
            tlist.Add(new ToilLockThing(it, c, true));
            tlist.Add(new ToilPickUp(it, c, 1));
            tlist.Add(ToilGoto.GotoThing(owner, g_emPathEndMode.Touch).SetFlag("Reach"));
            return tlist;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            base.OnToilFinish(toil, state);
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Reach")
            {
                return;
            }
            Npc worker = toil.GetActor();
            ItemThing item = worker.PutDownItem();
            if (item == null)
            {
                return;
            }
            int count = item.Count;
            // A part split off the stack was taken off the order already (ItemThing.Split).
            bool whole = cs != null && cs.OwnerThing == item;
            Thing target = ThingMgr.Instance.FindThingByID(SpaceID);
            if (CMD is CommandBagBegItem && target != null && target.IsValid && target.Bag != null)
            {
                // The bag counts the item off its request and ends the order when all are in.
                target.Bag.AddItem(item);
                return;
            }
            if (target is SpaceThing && target.IsValid)
            {
                // The carrier's reservation gives way to the stack it brings.
                target.Lock.UnLockAllByOwner(worker);
                (target as SpaceThing).PutInThing(item);
            }
            else
            {
                // A named thing takes the item on the ground beside it.
                worker.map.DropItem(item, worker.Key, false, false);
            }
            if (whole)
            {
                cs.FinishCount(count);
            }
        }

        public override string GetDesc()
        {
            ItemThing it = CMD != null ? (CMD is CommandBagBegItem ? ThingMgr.Instance.FindThingByID(BegItemID) : CMD.OwnerThing) as ItemThing : null;
            return it != null ? string.Format(TFMgr.Get("搬运:{0}"), it.GetName()) : base.GetDesc();
        }
    }
}
