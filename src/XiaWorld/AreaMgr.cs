/*
 * Owns every area and indexes them by id and by map grid. m_cAreaGrids maps each grid key to area
 * def names and the areas of each def covering it. It is filled and emptied through the
 * _AreaAddGrid and _AreaRemoveGrid callbacks given to each area in Init or LoadInit. A removal
 * flagged empty also drops the area from the list and id map and calls OnRemove. Thing and npc
 * grid events are routed from here to the areas on the key, and Step ticks only areas with
 * NeedUpdate. Init loads type defs, PreRun must build the grid managers before areas are created
 * or loaded, and loading finishes with AfterLoad then AfterLoad2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XiaWorld.SaveLoad;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class AreaMgr : IManagerModule
    {
        /// <summary>
        /// Def name currently highlighted by ShowAllArea, or null when nothing is shown.
        /// </summary>
        public string Showing;

        public static AreaMgr Instance { get; private set; }

        private List<AreaBase> m_lisAreas = new List<AreaBase>();
        private Dictionary<int, AreaBase> m_Id2Areas = new Dictionary<int, AreaBase>();
        /// <summary>
        /// Per grid key, maps each area def name to the areas of that def on the key.
        /// </summary>
        private GridManagerEx<Dictionary<string, List<AreaBase>>> m_cAreaGrids;
        /// <summary>
        /// Per grid key, the areas that registered a thing on that key as a wall through
        /// RegiestWall.
        /// </summary>
        private GridManager<List<AreaBase>> m_RoomWall;

        /// <summary>
        /// Next id for a new area. It is saved and restored, so new ids do not collide with loaded
        /// ones.
        /// </summary>
        private int MID = 1000000;

        public override bool PreInit
        {
            get
            {
                return true;
            }
        }

        public override string Desc => TFMgr.Get("区域数据");

        public override void Init()
        {
            Instance = this;

            // Defs are parsed once into the static map and read again only when ReloadSettings is
            // on.
            if (m_mapAreaTypes == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapAreaTypes = new Dictionary<string, AreaTypeDef>();
                ModsMgr.Instance.LoadXmlDefs<AreaTypeDefs>("Settings/AreaTypeDef", delegate (AreaTypeDefs defs, string flag) {
                    foreach (var def in defs.types)
                    {
                        // A def with no AreaType falls back to its Name, and CheckType compares
                        // against this value.
                        if (string.IsNullOrEmpty(def.AreaType))
                            def.AreaType = def.Name;

                        // A later def with the same Name overwrites an earlier one.
                        m_mapAreaTypes[def.Name] = def;
                    }
                }, "*.xml", null);

                KLog.Log(KLogLevel.Load, "Load AreaType Count:" + m_mapAreaTypes.Count);
            }
        }

        /// <summary>
        /// 检查区域，如果条件一成立则退出
        /// </summary>
        /// <param name="Con"></param>
        /// <returns></returns>
        public bool CheckArea(Func<AreaBase, bool> Con)
        {
            // Returns true at the first area Con accepts, so Con may run on fewer areas than
            // exist.
            foreach (var item in m_lisAreas)
            {
                if (Con(item))
                    return true;
            }

            return false;
        }

        public int GetAreaCount(Func<AreaBase, bool> Con)
        {
            int count = 0;
            foreach (var item in m_lisAreas)
            {
                if (Con(item))
                    count++;
            }

            return count;
        }

        public override void PreRun()
        {
            // Created fresh here, so any area created or loaded before PreRun would have no index
            // to register its grids in.
            m_cAreaGrids = new GridManagerEx<Dictionary<string, List<AreaBase>>>();
            m_RoomWall = new GridManager<List<AreaBase>>();
        }

        public SL_Areas GetSaveData()
        {
            var data = new SL_Areas();
            foreach (var item in this.m_lisAreas)
            {
                // Life and BuildingWorkSpace areas are left out of the save.
                if (item.def.Name == "Life" || item.def.Name== "BuildingWorkSpace")
                {
                    continue;
                }
                data.Areas.Add(item);
            }
            data.MID = this.MID;
            return data;
        }

        public void LoadSaveData(SL_Areas tdata)
        {
            // Restoring MID keeps newly created areas from reusing saved ids.
            this.MID = tdata.MID;
            foreach (var item in tdata.Areas)
            {
                m_lisAreas.Add(item);
                m_Id2Areas[item.ID] = item;
                item.LoadInit(_AreaAddGrid, _AreaRemoveGrid);
                // The saved grids are put into the grid index directly by this loop.
                foreach (var key in item.m_lisGrids)
                {
                    _AreaAddGrid(item, key);
                }
            }
        }

        public void AfterLoad()
        {
            // Iterates over a copy, because an area's AfterLoad can remove grids, as AreaLingPlant
            // does when its plant is gone. Removing grids can change m_lisAreas during the loop.
            var items = new AreaBase[m_lisAreas.Count];
            m_lisAreas.CopyTo(items);
            foreach (var item in items)
            {
                item.AfterLoad();
            }
        }

        public void AfterLoad2()
        {
            foreach (var item in m_lisAreas)
            {
                item.AfterLoad2();
            }
        }


        public AreaBase CreateArea(string typename, int key, Map map)
        {
            if (!map.KeyVaild(key))
                return null;

            // Unknown names fall back to the Lost def. If the key already holds a single-type area
            // with the same AreaType, no area is created and the method returns null.
            var def = GetDef(typename);

            //检查单独的区
            if (this.CheckType(key, def.AreaType))
                return null;

            // The class is looked up in the XiaWorld namespace, ignoring case, and an unknown
            // class name throws instead of returning null.
            var type = Type.GetType("XiaWorld." + def.Class, true, true);
            var res = Activator.CreateInstance(type) as AreaBase;
            // MID++ hands out the current id and then advances it.
            res.Init(def, MID++, _AreaAddGrid, _AreaRemoveGrid);

            m_lisAreas.Add(res);
            m_Id2Areas[res.ID] = res;

            res.AddGrid(key);

            return res;
        }

        private static Dictionary<string, AreaTypeDef> m_mapAreaTypes = null;

        public AreaTypeDef GetDef(string name)
        {
            AreaTypeDef def;

            // A missing name logs an error and uses Lost, which must exist or the dictionary
            // indexer throws.
            if (!m_mapAreaTypes.TryGetValue(name, out def))
            {
                KLog.Err("cant find area def:" + name);
                def = m_mapAreaTypes["Lost"];
            }

            // Inheritance is resolved once per def. The parent is resolved recursively, or
            // AreaTypeDef._Base is used when Parent is empty, and _Init is set on the result.
            if (!def._Init)
            {
                AreaTypeDef parent = AreaTypeDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    parent = GetDef(def.Parent);
                }
                def = GameUlt.InheritClass(def, parent);
                def._Init = true;
            }

            return def;
        }

        public AreaBase CreateOrAddArea(string typename, int key, Map map)
        {
            if (!map.KeyVaild(key))
                return null;

            // When the key already has an area of this def, that area is given the key through
            // AddGrid instead of a new area being made.
            var area = this.CheckArea(key, typename);
            if (area == null)
            {
                area = this.CreateArea(typename, key, map);
                return area;
            }

            area.AddGrid(key);

            return area;
        }

        public bool CheckType(int key, string type)
        {
            // Only defs with IsSingle set can block a key, and only when a non-empty list of them
            // sits there with the same AreaType. For example, two single defs that share an
            // AreaType exclude each other on one grid.
            var nodes = m_cAreaGrids.GetGridData(key);
            if (nodes != null)
            {
                foreach (var item in nodes)
                {
                    if (item.Value != null && item.Value.Count > 0)
                    {
                        var def = GetDef(item.Key);
                        if (def.IsSingle > 0 && def.AreaType == type)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        void _AreaAddGrid(AreaBase area, int key)
        {
            var nodes = m_cAreaGrids.GetGridData(key);
            // The first area on an empty key creates that key's dictionary.
            if (nodes == null)
            {
                nodes = new Dictionary<string, List<AreaBase>>();
                nodes[area.def.Name] = new List<AreaBase>();
                m_cAreaGrids.SetGridData(key, nodes);
            }

            // A single def already present on the key keeps its existing area, and the new one is
            // not added.
            if (nodes.ContainsKey(area.def.Name) && nodes[area.def.Name].Count > 0)
            {
                if (area.def.IsSingle > 0)
                    return;
            }
            else if (!nodes.ContainsKey(area.def.Name))
            {
                nodes[area.def.Name] = new List<AreaBase>();
            }

            nodes[area.def.Name].Add(area);
        }

        void _AreaRemoveGrid(AreaBase area, int key, bool empty)
        {
            var nodes = m_cAreaGrids.GetGridData(key);
            if (nodes == null)
            {
                GException.G_LogProcessError(false, $"key:{key}-{GridMgr.Inst.GridCount}");
            }
            else
            {
                GException.G_Assert(nodes.ContainsKey(area.def.Name));
                // For single defs the whole entry for the name is dropped; for other defs only
                // this area is removed from the list.
                if (area.def.IsSingle > 0)
                {
                    nodes.Remove(area.def.Name);
                }
                else
                {
                    nodes[area.def.Name].Remove(area);
                }
            }

            // When empty is true, the area leaves the list and the id map, then gets OnRemove.
            if (empty)
            {
                m_lisAreas.Remove(area);
                m_Id2Areas.Remove(area.ID);
                area.OnRemove();
            }
        }

        public void RegiestWall(AreaBase area, List<Thing> things, bool remove = false)
        {
            // Adds or removes the area as an owner of each thing's key. Adding gives a building
            // GrassRoof when it has no roof, and always gives a plant CaveRoof. Removing clears
            // the PlantBuildingRoof tile. Both paths then ask the thing to redraw its roof.
            for (int i = 0; i < things.Count; i++)
            {
                var thing = things[i];
                var nodes = m_RoomWall.GetGridData(thing.Key);
                if (remove)
                {
                    if (nodes != null)
                        nodes.Remove(area);
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, thing.Key, 0, 0, g_emThingDir.Down);
                }
                else
                {
                    if (thing.def.Type == g_emThingType.Building)
                    {
                        if (string.IsNullOrEmpty(thing.RoofDef))
                            thing.RoofDef = "GrassRoof";
                    }
                    else if (thing.def.Type == g_emThingType.Plant)
                    {
                        thing.RoofDef = "CaveRoof";
                    }

                    if (nodes == null)
                    {
                        nodes = new List<AreaBase>();
                        m_RoomWall.SetGridData(thing.Key, nodes);
                    }
                    nodes.Add(area);
                }

                thing.ShowRoof();
            }
        }
        
        /// <summary>
        /// Reusable buffers for area ids on the old and new key, cleared at the start of each call.
        /// </summary>
        private List<int> Begin = new List<int>();
        private List<int> End = new List<int>();
        /// <summary>
        /// Compares the areas on the old key okey with those on the new key tkay. Areas only on the
        /// old key get NpcLeaveArea with okey, and areas only on the new key get NpcEnterArea with
        /// tkay. A key of 0 or below counts as no areas. For example, moving from a grid in areas 5
        /// and 7 to one in 7 and 9 leaves 5 and enters 9.
        /// </summary>
        public void UpdateNpcKey(Npc npc ,int okey, int tkay)
        {
            Begin.Clear();
            End.Clear();

            if (okey > 0)
            {
                var nodes = m_cAreaGrids.GetGridData(okey);
                if (nodes != null)
                {
                    foreach (var item in nodes)
                    {
                        foreach (var area in item.Value)
                        {
                            Begin.Add(area.ID);
                        }
                    }
                }
            }

            if (tkay > 0)
            {
                var nodes = m_cAreaGrids.GetGridData(tkay);
                if (nodes != null)
                {
                    foreach (var item in nodes)
                    {
                        foreach (var area in item.Value)
                        {
                            End.Add(area.ID);
                        }
                    }
                }
            }

            foreach (var area in Begin)
            {
                if (!End.Contains(area))
                {
                    // An id that no longer maps to an area still fires the NpcLeaveArea event with
                    // that id.
                    var ab = this.FindAreaByID(area);
                    if (ab != null)
                        ab.NpcLeaveArea(npc, okey);
                    else
                        EventMgr.Instance.EventTrigger(g_emEvent.NpcLeaveArea, npc, okey, area);
                }
            }

            foreach (var area in End)
            {
                if (!Begin.Contains(area))
                {
                    var ab = this.FindAreaByID(area);
                    if (ab != null)
                        ab.NpcEnterArea(npc, tkay);
                }
            }
        }

        public void ThingEnter(int key, Thing t)
        {
            var nodes = m_cAreaGrids.GetGridData(key);
            if (nodes != null)
            {
                foreach (var item in nodes)
                {
                    foreach (var area in item.Value)
                    {
                        // foreaching is set while the area handles the thing, and DoForeachAdd
                        // runs only after it is cleared again.
                        area.foreaching = true;
                        area.ThingEnter(key, t);
                        area.foreaching = false;
                        area.DoForeachAdd();
                    }
                }
            }
        }

        public void ThingLeave(int key, Thing t)
        {
            var nodes = m_cAreaGrids.GetGridData(key);
            if (nodes != null)
            {
                foreach (var item in nodes)
                {
                    foreach (var area in item.Value)
                    {
                        area.foreaching = true;
                        area.ThingLeave(key, t);
                        area.foreaching = false;
                        area.DoForeachAdd();
                    }
                }
            }

            var aab = m_RoomWall.GetGridData(key);
            if (aab != null)
            {
                // Walked from the end, which keeps the loop valid if an entry is removed during
                // OnWallLeave. Every entry is cast to AreaRoom.
                for (int i = aab.Count - 1; i >= 0; i--)
                {
                    (aab[i] as AreaRoom).OnWallLeave(t);
                }
            }
        }

        public AreaBase CheckArea(int key, string typename)
        {
            if (!GridMgr.Inst.KeyVaild(key))
                return null;

            var nodes = m_cAreaGrids.GetGridData(key);
            if (nodes == null)
            {
                return null;
            }

            List<AreaBase> area = null;
            // Returns null for an invalid key, a key with no areas, or an empty list; otherwise
            // returns the first area of that def name.
            if (!nodes.TryGetValue(typename, out area) || area.Count == 0)
                return null;

            return area[0];
        }

        public List<AreaBase> CheckAreas(int key, string typename)
        {
            if (!GridMgr.Inst.KeyVaild(key))
                return null;

            var nodes = m_cAreaGrids.GetGridData(key);
            if (nodes == null)
            {
                return null;
            }

            List<AreaBase> area = null;
            if (!nodes.TryGetValue(typename, out area) || area.Count == 0)
                return null;

            // Returns the live list from the index, not a copy, so callers that remove areas walk
            // it from the end, as RemoveArea does.
            return area;
        }

        public void RandomKillSchool()
        {
            List<AreaBase> removelist = new List<AreaBase>();
            foreach (var item in m_lisAreas)
            {
                // Areas whose def is storage or plant are collected first and stripped afterwards,
                // so removals cannot disturb the loop over m_lisAreas.
                if (item.def.IsStorage > 0 || item.def.IsPlant > 0)
                    removelist.Add(item);
            }

            foreach (var item in removelist)
            {
                item.RemoveAllGrid();
            }
        }

        public void RemoveArea(int key, string typename)
        {
            var areas = this.CheckAreas(key, typename);
            if (areas == null)
                return;

            for (int i = areas.Count - 1; i >= 0; i--)
            {
                areas[i].RemoveAllGrid();
            }
        }

        public AreaBase FindAreaByID(int id)
        {
            AreaBase node = null;
            m_Id2Areas.TryGetValue(id, out node);
            return node;
        }

        public int RandomAreaSpace(string type, Npc npc, bool walkable = false)
        {
            if (m_lisAreas.Count == 0)
                return 0;

            // Starts at a random index and wraps with Mathf.Repeat, so each area is tried once.
            // For example, 4 areas with start 2 are visited as 2, 3, 0, 1.
            var start = World.RandomRange(0, m_lisAreas.Count);

            for (int i = start; i < start + m_lisAreas.Count; i++)
            {
                int j = (int)Mathf.Repeat(i, m_lisAreas.Count);
                var ab = m_lisAreas[j];
                if (ab == null || ab.def.Name != type)
                    continue;

                List<int> GrossInArea = ab.m_lisGrids;
                // One random grid is picked from each matching area. With walkable set, a grid the
                // npc cannot reach moves the search on to the next area, not to another grid. The
                // method returns 0 when nothing fits.
                var d = GrossInArea[World.RandomRange(0, GrossInArea.Count)];

                if (!walkable)
                    return d;

                if (World.Instance.map.CheckPath(d, npc.Key, g_emPathEndMode.OnPos, false, true) != 0)
                {
                    return d;
                }

                continue;
            }

            return 0;
        }

        /// <summary>
        /// 找一个没有占用的仓储点
        /// </summary>
        /// <param name="okey"></param>
        /// <param name="type"></param>
        /// <param name="npc"></param>
        /// <param name="r"></param>
        /// <param name="count"></param>
        /// <param name="thing"></param>
        /// <param name="needsort">只求找到 需要距离优先则需要自己排序</param>
        /// <returns></returns>
        public SpaceThing FindStorageSpace(int okey, string type, Npc npc, int r, int count, ItemThing thing, bool needsort = true)
        {
            //关键是比如剑格子内可不叠加但是空格叠加，所以不应该用defCanStack==true来判断是否叠加
            bool ccss = true;
            if (!thing.CanStack)
                ccss = false;

            float dis_value = float.MaxValue;
            SpaceThing target_space = null;
            var def = thing.def;
            for (int t = 0; t < m_lisAreas.Count; t++)
            {
                var area = m_lisAreas[t] as AreaStorage;
                if (area == null || area.m_lisFreeSpace.Count == 0 || area.def.Name != "Storage")
                    continue;

                if (!area.CheckItemVaild(thing))
                    continue;

                var nodes = area.m_lisFreeSpace;
                for (int i = 0; i < nodes.Count; i++)
                {
                    var node = nodes[i];
                    // A space is skipped when it is invalid or has no free lock slots, or sits on
                    // the starting key. It is also skipped when locked to another def, or locked
                    // to any def while either the locked item or this item cannot stack.
                    if (node == null || !node.IsValid || node.Lock.FreeCount == 0 || node.Key == okey
                        || (def != null && node.LockThingDef != null && node.LockThingDef != def)
                        || (node.LockThingDef != null && (node.LockThingCantStack || !ccss)))
                        continue;


                    var disval = 0f;

                    if (needsort)
                    {
                        disval = GridMgr.Inst.Distance(okey, node.Key);

                        if (disval > r)
                            continue;

                        // The score adds straight distance, node.Index times 1000, and (2 -
                        // Priority) times 1000000. Priority therefore counts most, then index,
                        // then distance while distances stay under 1000. For example, distance 5,
                        // index 2 and priority 1 score 1002005.
                        disval += (node.Index) * 1000;
                        disval += (2 - area.Priority) * 1000000;

                        // Only a larger score is skipped, so among equal scores the last space
                        // found wins.
                        if (disval > dis_value)
                            continue;
                    }

                    //只有在请求提取物品的时候需要检查路径，找空间放物品不需要检查
                    if (npc != null && area.map.CheckPath(npc, node.Key, g_emPathEndMode.OnPos, true, true) == 0)
                        continue;

                    // Without needsort, the first space that passes the filters and the path check
                    // is returned, with no range limit.
                    if (!needsort)
                        return node;

                    dis_value = disval;
                    target_space = node;
                }
            }

            return target_space;
        }

        public override void Step(float dt)
        {
            for (int i = 0; i < this.m_lisAreas.Count; i++)
            {
                var item = this.m_lisAreas[i];
                // Only areas with NeedUpdate set are stepped on each call.
                if (!item.NeedUpdate)
                    continue;

                item.Step(dt);
            }
        }

        public override void Destroy()
        {
            Instance = null;
        }

        public void ShowAllArea(string type)
        {
            // All highlights are cleared first, and a null or empty type just turns highlighting
            // off.
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            if (string.IsNullOrEmpty(type))
            {
                Showing = null;
                return;
            }
            Showing = type;
            for (int i = 0; i < m_lisAreas.Count; i++)
            {
                var item = m_lisAreas[i];
                if (item.def.Name != type)
                    continue;

                // Each area keeps the random colour it was given on its first highlight.
                if (item.ShowColor == Color.clear)
                { 
                    item.ShowColor = UnityEngine.Random.ColorHSV();
                }

                for (int j = 0; j < item.m_lisGrids.Count; j++)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.SelectUI, item.m_lisGrids[j], 0, -1, g_emThingDir.Down);
                    MapRender.Instance.SetTileColor(g_emTileMapType.SelectUI, item.m_lisGrids[j], 0, item.ShowColor);
                }
            }
        }

    }
}
