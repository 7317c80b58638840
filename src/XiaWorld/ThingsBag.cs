using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// What a thing (a character or a building) carries, and what it has asked to be brought to it.
    /// Items in the bag are off the ground and know whose bag they are in; a request (AddBegItem)
    /// gives a "BagBegItem" order that workers fulfil by bringing items, and each item that comes
    /// in counts off the requests for it. Saved with its thing: the items by ID, the requests whole.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ThingsBag
    {
        /// <summary>What a request is for; workers' bag behaviours take the kinds of their work.</summary>
        public enum emBegType
        {
            None,
            Common,
            Build,
            MakeItem,
            Drive,
        }

        /// <summary>A request still open: so many of an item (by name, or by labels), for one kind of work.</summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class GetingData
        {
            [JsonProperty]
            public string name;
            [JsonProperty]
            public int count;
            [JsonProperty]
            public List<g_emItemLable> lables;
            [JsonProperty]
            public List<string> restricts;
            [JsonProperty]
            public emBegType type;
            /// <summary>How many are still wanted: its LockCount, held under the owner's ID.</summary>
            [JsonProperty]
            public LockTool locktool;
            [JsonProperty]
            public int cmdid;

            public CommandBagBegItem cmd
            {
                get { return cmdid > 0 && CommandMgr.Instance != null ? CommandMgr.Instance.FindCommandByID(cmdid) as CommandBagBegItem : null; }
            }
        }

        [JsonProperty]
        int m_nOwnerID;
        [JsonProperty]
        int m_nSize;
        [JsonProperty]
        List<int> m_lisItemIDs = new List<int>();

        [JsonProperty]
        public List<GetingData> m_lisGetingList = new List<GetingData>();

        public List<ItemThing> m_lisItems = new List<ItemThing>();

        /// <summary>Raised with the item and true when it comes in, false when it goes out.</summary>
        public event Action<ItemThing, bool> EventOnItemChange;

        public Thing Owner { get; private set; }

        int OwnerID
        {
            get { return Owner != null ? Owner.ID : m_nOwnerID; }
        }

        public ThingsBag()
        {
        }

        /// <summary>size 0: no limit on the number of stacks.</summary>
        public ThingsBag(Thing owner, int size)
        {
            Owner = owner;
            m_nOwnerID = owner != null ? owner.ID : 0;
            m_nSize = size;
        }

        /// <summary>Whether a request is still open.</summary>
        public bool AngBegExist
        {
            get { return m_lisGetingList.Count > 0; }
        }

        public bool ItemInBag(ItemThing item)
        {
            return item != null && m_lisItems.Contains(item);
        }

        public void AddItem(ItemThing item)
        {
            if (item == null || m_lisItems.Contains(item))
            {
                return;
            }
            if (item.AtG)
            {
                item.PickUp();
            }
            item.InWhoseBag = Owner != null ? Owner.ID : m_nOwnerID;
            m_lisItems.Add(item);
            CountOffRequests(item);
            if (EventOnItemChange != null)
            {
                EventOnItemChange(item, true);
            }
        }

        /// <summary>Makes count of the item and puts it in the bag.</summary>
        public ItemThing AddItem(string name, int count = 1)
        {
            ItemThing item = ThingMgr.Instance.AddItemThing(0, name, Owner != null ? Owner.map : World.Instance.map, count);
            AddItem(item);
            return item;
        }

        public void RemoveItem(ItemThing item)
        {
            if (item == null || !m_lisItems.Remove(item))
            {
                return;
            }
            item.InWhoseBag = 0;
            if (EventOnItemChange != null)
            {
                EventOnItemChange(item, false);
            }
        }

        /// <summary>Takes the item out and puts it on the ground at key (the owner's grid for 0).</summary>
        public void DropItem(ItemThing item, int key)
        {
            if (!ItemInBag(item))
            {
                return;
            }
            RemoveItem(item);
            Map map = Owner != null ? Owner.map : World.Instance.map;
            map.DropItem(item, key != 0 ? key : (Owner != null ? Owner.Key : 0));
        }

        public void DropAll()
        {
            foreach (ItemThing item in m_lisItems.ToArray())
            {
                DropItem(item, 0);
            }
        }

        /// <summary>Destroys everything in the bag.</summary>
        public void DelAll()
        {
            foreach (ItemThing item in m_lisItems.ToArray())
            {
                RemoveItem(item);
                ThingMgr.Instance.RemoveThing(item, false, false);
            }
        }

        static bool Match(ItemThing item, string name, string tag, int min, int max)
        {
            if (item == null || (!string.IsNullOrEmpty(name) && item.def.Name != name))
            {
                return false;
            }
            return string.IsNullOrEmpty(tag) || item.TagData.CheckTag(tag, min, max) > 0;
        }

        /// <summary>
        /// Stacks of the item that hold count in all (freeOnly: counting only what is not
        /// reserved); found is how many there are. Null when there are fewer than count.
        /// </summary>
        public List<ItemThing> FindItem(string name, int count, out int found, bool freeOnly = false)
        {
            return FindStacks(name, count, out found, freeOnly, null, 0, 9999);
        }

        List<ItemThing> FindStacks(string name, int count, out int found, bool freeOnly, string tag, int min, int max)
        {
            List<ItemThing> items = new List<ItemThing>();
            found = 0;
            foreach (ItemThing item in m_lisItems)
            {
                if (!Match(item, name, tag, min, max))
                {
                    continue;
                }
                int n = freeOnly ? item.FreeCount : item.Count;
                if (n <= 0)
                {
                    continue;
                }
                if (found < count)
                {
                    items.Add(item);
                }
                found += n;
            }
            return found >= count ? items : null;
        }

        /// <summary>
        /// The first stack of the item (and, when tag is given, with the tag at a level from min to
        /// max) that holds count (freeOnly: counting only what is not reserved); index is its
        /// place in the bag. Null and -1 when there is none.
        /// </summary>
        public ItemThing FindItem(string name, int count, out int index, bool freeOnly, string tag, int min = 0, int max = 9999)
        {
            for (index = 0; index < m_lisItems.Count; index++)
            {
                ItemThing item = m_lisItems[index];
                if (Match(item, name, tag, min, max) && (freeOnly ? item.FreeCount : item.Count) >= count)
                {
                    return item;
                }
            }
            index = -1;
            return null;
        }

        /// <summary>The first item with the tag (with sort: the one with the highest tag level) that con accepts.</summary>
        public ItemThing FindItemByTag(string tag, bool sort = false, int min = 0, int max = 9999, Func<ItemThing, bool> con = null)
        {
            ItemThing best = null;
            int bestLevel = 0;
            foreach (ItemThing item in m_lisItems)
            {
                int level = item.TagData.CheckTag(tag, min, max);
                if (level <= 0 || (con != null && !con(item)))
                {
                    continue;
                }
                if (!sort)
                {
                    return item;
                }
                if (best == null || level > bestLevel)
                {
                    best = item;
                    bestLevel = level;
                }
            }
            return best;
        }

        /// <summary>
        /// How many of the item the bag holds; with CheckResever, what is reserved is left out. The
        /// callers count items of every age (Year 0).
        /// </summary>
        public int GetItemCount(string name, string tag = null, int min = 0, int max = 9999, int Year = 0, bool CheckResever = true)
        {
            int count = 0;
            foreach (ItemThing item in m_lisItems)
            {
                if (Match(item, name, tag, min, max))
                {
                    count += CheckResever ? item.FreeCount : item.Count;
                }
            }
            return count;
        }

        public int GetItemCountByTag(string tag, int min = 0, int max = 9999, Func<ItemThing, bool> con = null)
        {
            int count = 0;
            foreach (ItemThing item in m_lisItems)
            {
                if (Match(item, null, tag, min, max) && (con == null || con(item)))
                {
                    count += item.Count;
                }
            }
            return count;
        }

        /// <summary>Uses up count of the item; returns false (using nothing) when the bag has fewer.</summary>
        public bool CostItem(string name, int count, string tag = null, int min = 0, int max = 9999)
        {
            int found;
            List<ItemThing> items = FindStacks(name, count, out found, false, tag, min, max);
            if (items == null)
            {
                return false;
            }
            foreach (ItemThing item in items)
            {
                if (count <= 0)
                {
                    break;
                }
                if (item.Count <= count)
                {
                    count -= item.Count;
                    RemoveItem(item);
                    ThingMgr.Instance.RemoveThing(item, false, false);
                }
                else
                {
                    item.SubCount(count);
                    count = 0;
                }
            }
            return true;
        }

        /// <summary>Asks for count of the named item, for work of that kind.</summary>
        public void AddBegItem(string name, int count, emBegType type)
        {
            if (count <= 0)
            {
                return;
            }
            int have = GetItemCount(name, null, 0, 9999, 0, false);
            GetingData data = new GetingData { name = name, count = count, type = type, locktool = new LockTool(count) };
            data.locktool.Lock(OwnerID, count);
            m_lisGetingList.Add(data);
            if (World.Instance != null && World.Instance.Warehouse != null)
            {
                World.Instance.Warehouse.AddBag(this);
            }
            Command cmd = Owner != null ? Owner.AddCommand("BagBegItem", name, count, type) : null;
            data.cmdid = cmd != null ? cmd.ID : 0;
            if (have > 0)
            {
                Fulfil(data, have);
            }
        }

        /// <summary>Asks for that very item to be brought in by an order of kind cmdName (PutCarry, ZhenCarry).</summary>
        public void AddBegItem(ItemThing item, int count, string cmdName)
        {
            if (item == null)
            {
                return;
            }
            GetingData data = new GetingData { count = count, type = emBegType.Common, lables = new List<g_emItemLable> { item.def.Item.Lable }, locktool = new LockTool(count) };
            data.locktool.Lock(OwnerID, count);
            m_lisGetingList.Add(data);
            Command cmd = Owner != null ? Owner.AddCommand("BagBegItem", item, count, cmdName) : null;
            data.cmdid = cmd != null ? cmd.ID : 0;
        }

        /// <summary>Drops the open requests of that kind (None: all), ending their orders.</summary>
        public void RemoveBeg(emBegType type = emBegType.None, int cmdid = 0)
        {
            foreach (GetingData data in m_lisGetingList.ToArray())
            {
                if ((type != emBegType.None && data.type != type) || (cmdid != 0 && data.cmdid != cmdid))
                {
                    continue;
                }
                m_lisGetingList.Remove(data);
                Command cmd = data.cmd;
                if (cmd != null)
                {
                    cmd.FinishCommand(true, false);
                }
            }
        }

        void CountOffRequests(ItemThing item)
        {
            foreach (GetingData data in m_lisGetingList.ToArray())
            {
                bool match = data.name != null ? data.name == item.def.Name
                    : data.cmd != null && data.cmd.WorkParam2 == item;
                if (match)
                {
                    Fulfil(data, item.Count);
                    return;
                }
            }
        }

        void Fulfil(GetingData data, int count)
        {
            data.locktool.UnLock(OwnerID, Math.Min(count, data.locktool.LockCount));
            if (data.locktool.LockCount > 0)
            {
                return;
            }
            m_lisGetingList.Remove(data);
            Command cmd = data.cmd;
            if (cmd != null)
            {
                cmd.FinishCommand(false, false);
            }
        }

        /// <summary>Requests whose order has gone are dropped.</summary>
        public void Step(float dt)
        {
            for (int i = m_lisGetingList.Count - 1; i >= 0; i--)
            {
                GetingData data = m_lisGetingList[i];
                if (data.cmdid > 0 && data.cmd == null)
                {
                    m_lisGetingList.RemoveAt(i);
                }
            }
        }

        [OnSerializing]
        void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            m_lisItemIDs.Clear();
            foreach (ItemThing item in m_lisItems)
            {
                m_lisItemIDs.Add(item.ID);
            }
        }

        /// <summary>After a load: the owner again, and the items from their IDs.</summary>
        public void AfterLoad(Thing owner)
        {
            Owner = owner;
            if (m_lisGetingList.Count > 0 && World.Instance != null && World.Instance.Warehouse != null)
            {
                World.Instance.Warehouse.AddBag(this);
            }
            m_nOwnerID = owner.ID;
            m_lisItems.Clear();
            foreach (int id in m_lisItemIDs)
            {
                ItemThing item = ThingMgr.Instance.FindThingByID(id) as ItemThing;
                if (item != null)
                {
                    item.InWhoseBag = owner.ID;
                    m_lisItems.Add(item);
                }
            }
        }
    }
}
