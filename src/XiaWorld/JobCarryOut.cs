using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 搬出: carries items off the cells they lie on: a Carry order's stack that may just be moved
    /// out of the way (CommandCarry.MaybeCarryOut), or the items given as a list (those lying on a
    /// building's ground). Each goes to a free storage cell when there is one, else onto a free
    /// cell a few steps away.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCarryOut : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;

        [JsonProperty]
        private List<int> ItemIDs = new List<int>();
        /// <summary>Per item: the cell it is put down on.</summary>
        [JsonProperty]
        private List<int> DropKeys = new List<int>();
        /// <summary>Per item: the storage cell that takes it, 0 for plain ground.</summary>
        [JsonProperty]
        private List<int> SpaceIDs = new List<int>();

        public JobCarryOut()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            ItemIDs = new List<int>();
            DropKeys = new List<int>();
            SpaceIDs = new List<int>();
            List<ItemThing> items = objs.Length > 0 ? objs[0] as List<ItemThing> : null;
            if (items != null)
            {
                foreach (ItemThing it in items)
                {
                    ItemIDs.Add(it.ID);
                }
            }
        }

        protected override void OnPreStart(Npc npc)
        {
            if (ItemIDs.Count == 0 && CMD is CommandCarry && CMD.OwnerThing != null)
            {
                ItemIDs.Add(CMD.OwnerThing.ID);
            }
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            Map map = Worker.map;
            List<int> from = new List<int>();
            foreach (int id in ItemIDs)
            {
                Thing t = ThingMgr.Instance.FindThingByID(id);
                if (t != null)
                {
                    from.Add(t.Key);
                }
            }
            List<ToilBase> list = new List<ToilBase>();
            for (int i = 0; i < ItemIDs.Count; i++)
            {
                ItemThing it = ThingMgr.Instance.FindThingByID(ItemIDs[i]) as ItemThing;
                int c = it != null ? it.FreeCount : 0;
                if (CMD is CommandCarry)
                {
                    c = Mathf.Min(c, (CMD as CommandCarry).FreeCount);
                }
                int key = 0;
                SpaceThing space = null;
                if (it != null && it.IsValid && it.AtG && c > 0)
                {
                    space = AreaMgr.Instance.FindStorageSpace(it.Key, null, Worker, 10000, c, it);
                    if (space != null)
                    {
                        space.KeepFor(it);
                        c = Mathf.Min(c, space.Lock.FreeCount);
                        key = space.Key;
                    }
                    else
                    {
                        key = map.Terrain.FindTerrain(it.Key, (TerrainDef d, int node) => !from.Contains(node) && !DropKeys.Contains(node) && map.Things.GetItemAtGrid(node) == null, g_emPathEndMode.OnPos, 1, 10);
                    }
                }
                DropKeys.Add(key);
                SpaceIDs.Add(space != null ? space.ID : 0);
                if (key <= 0 || c <= 0)
                {
                    continue;
                }
                list.Add(new ToilLockThing(it, c, false));
                if (space != null)
                {
                    list.Add(new ToilLockThing(space, c, false));
                }
                list.Add(ToilGoto.GotoThing(it));
                list.Add(new ToilLockThing(it, c, true));
                list.Add(new ToilPickUp(it, c, 1));
                list.Add(ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos).SetFlag("Drop" + i));
                if (space != null)
                {
                    list.Add(new ToilLockThing(space, c, true));
                }
            }
            Ready = list.Count > 0;
            return Ready ? list : null;
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!Ready)
            {
                return false;
            }
            return ItemIDs.Count > 0;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state != g_emJobToilState.Succeeded || toil.Flag == null || !toil.Flag.StartsWith("Drop"))
            {
                return;
            }
            int i = int.Parse(toil.Flag.Substring(4));
            ItemThing item = Worker.PutDownItem();
            if (item == null)
            {
                return;
            }
            // The order counts what was carried first, so a stack put down off the way gets a
            // fresh order to storage; a part split off the stack was taken off it already.
            if (CMD is CommandCarry && CMD.OwnerThing == item)
            {
                (CMD as CommandCarry).FinishCount(item.Count);
            }
            SpaceThing space = i < SpaceIDs.Count ? ThingMgr.Instance.FindThingByID(SpaceIDs[i]) as SpaceThing : null;
            if (space != null && space.IsValid)
            {
                space.Lock.UnLockAllByOwner(Worker);
                space.PutInThing(item);
            }
            else
            {
                // Off the way it still waits for a storage cell.
                Worker.map.DropItem(item, Worker.Key, false, true);
            }
        }
    }
}
