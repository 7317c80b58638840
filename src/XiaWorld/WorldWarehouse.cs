using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// The school's stock: every item that has been found (added as it is found or put down) and
    /// every finished building, counted by name, label and tag. Item counts are read from the items
    /// themselves; m_mapItemsAtGround keeps, per item name, { held, wanted by the open bag requests }
    /// and raises g_emEvent.WarehouseItemChange (name) when it changes. Nothing of it is saved: the
    /// items, bags and buildings register again as they load.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WorldWarehouse
    {
        /// <summary>How many of an item there are against how many are needed.</summary>
        public class LableCountData
        {
            public string name;
            public int count;
            public int need;
        }

        /// <summary>The world whose stock this is.</summary>
        public World World { get; set; }
        HashSet<ItemThing> m_setItems = new HashSet<ItemThing>();
        HashSet<ThingsBag> m_setBags = new HashSet<ThingsBag>();

        /// <summary>Per item name: [0] how many are held, [1] how many the open bag requests still want.</summary>
        public Dictionary<string, int[]> m_mapItemsAtGround = new Dictionary<string, int[]>();
        Dictionary<string, int> m_mapBuildings = new Dictionary<string, int>();
        Dictionary<string, ThingDef> m_mapBuildingDefs = new Dictionary<string, ThingDef>();
        float m_fCheck;

        public WorldWarehouse()
        {
        }

        public WorldWarehouse(World world)
        {
            World = world;
        }

        /// <summary>How many items of food there are.</summary>
        public int FoodCount
        {
            get
            {
                int n = 0;
                foreach (ItemThing item in m_setItems)
                {
                    if (Live(item) && item.def.Item != null && item.def.Item.Food != null)
                    {
                        n += item.Count;
                    }
                }
                return n;
            }
        }

        public void AddItem(ItemThing item)
        {
            if (item != null)
            {
                m_setItems.Add(item);
                Refresh(item.def.Name);
            }
        }

        /// <summary>A bag with open requests, whose wants count as needed.</summary>
        public void AddBag(ThingsBag bag)
        {
            if (bag != null)
            {
                m_setBags.Add(bag);
            }
        }

        int Wanted(string name)
        {
            int n = 0;
            foreach (ThingsBag bag in m_setBags)
            {
                foreach (ThingsBag.GetingData data in bag.m_lisGetingList)
                {
                    if (data.name == name && data.locktool != null)
                    {
                        n += data.locktool.LockCount;
                    }
                }
            }
            return n;
        }

        /// <summary>Counts the name again; tells when held or wanted changed.</summary>
        void Refresh(string name)
        {
            int held = 0;
            foreach (ItemThing item in m_setItems)
            {
                if (Live(item) && item.def.Name == name)
                {
                    held += item.Count;
                }
            }
            int wanted = Wanted(name);
            int[] old;
            if (m_mapItemsAtGround.TryGetValue(name, out old) && old[0] == held && old[1] == wanted)
            {
                return;
            }
            if (held == 0 && wanted == 0)
            {
                m_mapItemsAtGround.Remove(name);
            }
            else
            {
                m_mapItemsAtGround[name] = new int[] { held, wanted };
            }
            if (EventMgr.Instance != null)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.WarehouseItemChange, null, name);
            }
        }

        /// <summary>A found item's count changed by add; the counts read the item, so only a stack gone to 0 is let go.</summary>
        public void ChangeItemCount(ItemThing item, int add)
        {
            if (item == null)
            {
                return;
            }
            if (item.Count <= 0)
            {
                m_setItems.Remove(item);
            }
            Refresh(item.def.Name);
        }

        /// <summary>
        /// Counted in the stock: a stack out of every bag. One in a bag (a build site's, a carrier's) is
        /// not, as after a load, where only the items put on the ground register again.
        /// </summary>
        static bool Live(ItemThing item)
        {
            return item != null && item.IsValid && item.Count > 0 && item.InWhoseBag == 0;
        }

        /// <summary>{ how many there are, how many the open requests want }, null when neither.</summary>
        public int[] GetItemData(string name)
        {
            int[] data;
            return m_mapItemsAtGround.TryGetValue(name, out data) ? data : null;
        }

        /// <summary>As GetItemData, summed over the items of that label.</summary>
        public int[] GetItemLableData(g_emItemLable lable)
        {
            int[] data = new int[2];
            foreach (KeyValuePair<string, int[]> pair in m_mapItemsAtGround)
            {
                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, pair.Key);
                if (def != null && def.Item != null && def.Item.Lable == lable)
                {
                    data[0] += pair.Value[0];
                    data[1] += pair.Value[1];
                }
            }
            return data;
        }

        public int GetItemCount(string name)
        {
            int[] data = GetItemData(name);
            return data == null ? 0 : data[0];
        }

        public int GetItemLableCount(g_emItemLable lable)
        {
            return GetItemLableData(lable)[0];
        }

        /// <summary>Each item name of those labels in stock, with how many there are and count needed.</summary>
        public List<LableCountData> GetLableCount(List<g_emItemLable> lables, int count)
        {
            Dictionary<string, LableCountData> map = new Dictionary<string, LableCountData>();
            List<LableCountData> list = new List<LableCountData>();
            if (lables == null)
            {
                return list;
            }
            foreach (ItemThing item in m_setItems)
            {
                if (!Live(item) || item.def.Item == null || !lables.Contains(item.def.Item.Lable))
                {
                    continue;
                }
                LableCountData data;
                if (!map.TryGetValue(item.def.Name, out data))
                {
                    data = new LableCountData { name = item.def.Name, need = count };
                    map[item.def.Name] = data;
                    list.Add(data);
                }
                data.count += item.Count;
            }
            return list;
        }

        /// <summary>Whether one item of those labels is in stock count times over.</summary>
        public bool CheckLableCount(List<g_emItemLable> lables, int count)
        {
            foreach (LableCountData data in GetLableCount(lables, count))
            {
                if (data.count >= count)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The materials the building can be made of (its StuffCategories); unless all, only those in
        /// stock for one building. Null when there is none.
        /// </summary>
        public List<ThingDef> FindMadeItemDefByThingDef(ThingDef building, bool all)
        {
            if (building == null || building.Building == null || building.Building.BeMade == null)
            {
                return null;
            }
            List<ThingDef> defs = new List<ThingDef>();
            int need = building.Building.BeMade.CostStuffCount;
            foreach (ThingDef stuff in ThingMgr.Instance.GetBuildingAllStuff(building.Name))
            {
                if (stuff == null)
                {
                    continue;
                }
                int count = need;
                if (stuff.Item != null && stuff.Item.BeMaterial != null && need > 0)
                {
                    count = stuff.Item.BeMaterial.GetCostCount(need);
                }
                if (all || GetItemCount(stuff.Name) >= count)
                {
                    defs.Add(stuff);
                }
            }
            return defs.Count > 0 ? defs : null;
        }

        public void AddNewBuilding(ThingDef def)
        {
            int n;
            m_mapBuildings.TryGetValue(def.Name, out n);
            m_mapBuildings[def.Name] = n + 1;
            m_mapBuildingDefs[def.Name] = def;
        }

        public void RemoveBuilding(ThingDef def)
        {
            int n;
            if (m_mapBuildings.TryGetValue(def.Name, out n))
            {
                if (n <= 1)
                {
                    m_mapBuildings.Remove(def.Name);
                }
                else
                {
                    m_mapBuildings[def.Name] = n - 1;
                }
            }
        }

        public int GetBuildingCount(string name)
        {
            int n;
            return m_mapBuildings.TryGetValue(name, out n) ? n : 0;
        }

        /// <summary>How many finished buildings have a def tag of that name.</summary>
        public int GetBuildingCountByTag(string tag)
        {
            int count = 0;
            foreach (KeyValuePair<string, int> pair in m_mapBuildings)
            {
                ThingDef def = m_mapBuildingDefs[pair.Key];
                if (def.Tags != null && def.Tags.Exists(t => t.Name == tag))
                {
                    count += pair.Value;
                }
            }
            return count;
        }

        /// <summary>Each second: lets go of the items and bags that are done with, and counts everything again.</summary>
        public void Step(float dt)
        {
            m_fCheck += dt;
            if (m_fCheck < 1f)
            {
                return;
            }
            m_fCheck = 0f;
            m_setItems.RemoveWhere(item => item == null || !item.IsValid || item.Count <= 0);
            m_setBags.RemoveWhere(bag => bag == null || bag.m_lisGetingList.Count == 0 || bag.Owner == null || !bag.Owner.IsValid);
            HashSet<string> names = new HashSet<string>(m_mapItemsAtGround.Keys);
            foreach (ItemThing item in m_setItems)
            {
                names.Add(item.def.Name);
            }
            foreach (ThingsBag bag in m_setBags)
            {
                foreach (ThingsBag.GetingData data in bag.m_lisGetingList)
                {
                    if (data.name != null)
                    {
                        names.Add(data.name);
                    }
                }
            }
            foreach (string name in names)
            {
                Refresh(name);
            }
        }

        /// <summary>The stock as text, one item a line, for the test panel.</summary>
        public string GetGroundDEBUG()
        {
            SortedDictionary<string, int[]> map = new SortedDictionary<string, int[]>();
            foreach (ItemThing item in m_setItems)
            {
                if (Live(item) && !map.ContainsKey(item.def.Name))
                {
                    map[item.def.Name] = GetItemData(item.def.Name) ?? new int[2];
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, int[]> pair in map)
            {
                sb.AppendFormat("{0}: {1} ({2})\n", pair.Key, pair.Value[0], pair.Value[1]);
            }
            foreach (KeyValuePair<string, int> pair in m_mapBuildings)
            {
                sb.AppendFormat("[{0}]: {1}\n", pair.Key, pair.Value);
            }
            return sb.ToString();
        }
    }
}
