/*
 * Holds a storage area's item filter and sends items that fail it to be carried away.
 * CheckItemVaild tests an item against the serialized filter fields: element, excluded labels,
 * rate window, the FS-only flag and a quality band. CleanExcludeItems walks the area's spaces and
 * adds a Carry command to each valid item that fails the filter, or to every valid item when asked
 * to. The grid hooks keep the map's life-area set in step with the area's tiles, and the building
 * hooks move spaces out of and back into the free-space list. OnAfterLoad re-registers every grid
 * and moves any enum-typed label list into the int list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AreaStorage : AreaBase
    {
        /// <summary>
        /// Only read in OnAfterLoad, which copies its values into ExcludeItemLable and then sets it
        /// to null.
        /// </summary>
        [JsonProperty]
        public List<g_emItemLable> ExcludeItemLables;

        /// <summary>
        /// x is an exclusive lower bound and y an inclusive upper bound on thing.Rate, so the
        /// default (0, 12) accepts rates from just above 0 through 12.
        /// </summary>
        [JsonProperty]
        public Vector2 IncludeItemRate = new Vector2(0f, 12f);

        /// <summary>
        /// Indexed directly by (int)thing.ElementKind; each of the six slots is true by default, so
        /// every element is accepted.
        /// </summary>
        [JsonProperty]
        public bool[] IncludeElement = new bool[6]
        {
        true,
        true,
        true,
        true,
        true,
        true
        };

        /// <summary>
        /// Excluded item labels stored as ints and matched against (int)thing.def.Item.Lable;
        /// OnInit adds 29 for a newly created area.
        /// </summary>
        [JsonProperty]
        public List<int> ExcludeItemLable = new List<int>();

        [JsonProperty]
        public int Priority;

        [JsonProperty]
        public bool onlyFSItem;

        /// <summary>
        /// One flag per quality band, as CheckItemVaild reads it: [0] for quality -1, [1] below
        /// 0.3, [2] below 0.6, [3] below 0.9, [4] for 0.9 and above.
        /// </summary>
        [JsonProperty]
        public bool[] IncludeItemQ = new bool[5]
        {
        true,
        true,
        true,
        true,
        true
        };

        protected override int TiledID => -34;

        public AreaStorage()
            : base("StorageSpace")
        {
        }

        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(base.Name))
            {
                base.Name = TFMgr.Get("仓库");
            }
            base.HasHUD = true;
            // The defaults are applied only when the area is not being loaded, so a loaded area
            // keeps its saved labels and priority and does not get a second 29.
            if (!WorldMgr.Instance.IsLoading)
            {
                ExcludeItemLable.Add(29);
                Priority = 1;
            }
        }

        /// <summary>
        /// Skips spaces with no valid thing. With all=false, items that pass CheckItemVaild stay
        /// put; with all=true, every valid item gets a Carry command. AddCommandIfNotExist prevents
        /// a second Carry on the same thing.
        /// </summary>
        public void CleanExcludeItems(bool all = false)
        {
            for (int i = 0; i < m_lisSpace.Count; i++)
            {
                SpaceThing spaceThing = m_lisSpace[i];
                if (spaceThing.CurThing == null || !spaceThing.CurThing.IsValid)
                {
                    continue;
                }
                if (!all && CheckItemVaild(spaceThing.CurThing as ItemThing))
                {
                    continue;
                }
                Command command = spaceThing.CurThing.AddCommandIfNotExist("Carry");
                if (command != null)
                {
                    command.ClearCreateTime();
                }
            }
        }

        /// <summary>
        /// A null item fails. Example with the defaults: an item of rate 12 passes the rate test
        /// because 12 &gt; 12 is false, and rate 0 fails because 0 &lt;= 0. A passing item with
        /// quality 0.45 then returns IncludeItemQ[2].
        /// </summary>
        public bool CheckItemVaild(ItemThing thing)
        {
            if (thing == null || !IncludeElement[(int)thing.ElementKind] || ExcludeItemLable.Contains((int)thing.def.Item.Lable) || thing.Rate <= IncludeItemRate.x || thing.Rate > IncludeItemRate.y)
            {
                return false;
            }
            // With onlyFSItem set, only items whose FSItemState is above 0 are kept.
            if (onlyFSItem && thing.FSItemState <= 0)
            {
                return false;
            }
            float quality = thing.GetQuality();
            if (quality == -1f)
            {
                return IncludeItemQ[0];
            }
            if (quality < 0.3f)
            {
                return IncludeItemQ[1];
            }
            if (quality < 0.6f)
            {
                return IncludeItemQ[2];
            }
            if (quality < 0.9f)
            {
                return IncludeItemQ[3];
            }
            return IncludeItemQ[4];
        }

        /// <summary>
        /// Grids restored from the save are registered again through OnAddGird, so the map's
        /// life-area set matches the loaded tiles.
        /// </summary>
        protected override void OnAfterLoad()
        {
            foreach (int lisGrid in m_lisGrids)
            {
                OnAddGird(lisGrid);
            }
            if (ExcludeItemLables != null)
            {
                ExcludeItemLable = new List<int>();
                foreach (g_emItemLable excludeItemLable in ExcludeItemLables)
                {
                    ExcludeItemLable.Add((int)excludeItemLable);
                }
                ExcludeItemLables = null;
            }
            // Arrays that are missing from the save are rebuilt as all-true, so CheckItemVaild can
            // index them.
            if (IncludeItemQ == null)
            {
                IncludeItemQ = new bool[5]
                {
                    true,
                    true,
                    true,
                    true,
                    true
                };
            }
            if (IncludeElement == null)
            {
                IncludeElement = new bool[6]
                {
                    true,
                    true,
                    true,
                    true,
                    true,
                    true
                };
            }
        }

        /// <summary>
        /// After the tile leaves the area, any valid thing on that space is queued to be carried
        /// and unlinked from the space, so it is no longer held as stored here.
        /// </summary>
        protected override void OnRemoveGird(int key)
        {
            map.RemoveLifeArea(key);
            SpaceThing spaceThing = m_lisSpace.Find((SpaceThing t) => t.Key == key);
            if (spaceThing != null && spaceThing.CurThing != null && spaceThing.CurThing.IsValid)
            {
                spaceThing.CurThing.AddCommandIfNotExist("Carry");
                spaceThing.CurThing.SpaceThing = null;
            }
        }

        protected override void OnAddGird(int key)
        {
            map.AddLifeArea(key);
        }

        /// <summary>
        /// A building on the tile takes that space out of the free list. OnBuildingLeave puts it
        /// back.
        /// </summary>
        protected override void OnBuildingEnter(int key, BuildingThing thing)
        {
            SpaceThing item = m_lisSpace.Find((SpaceThing t) => t.Key == key);
            m_lisFreeSpace.Remove(item);
        }

        protected override void OnBuildingLeave(int key, BuildingThing thing)
        {
            SpaceThing item = m_lisSpace.Find((SpaceThing t) => t.Key == key);
            m_lisFreeSpace.Add(item);
        }
    }
}
