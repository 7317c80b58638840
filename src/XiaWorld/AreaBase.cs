namespace XiaWorld
{
    using System.Collections.Generic;
    using UnityEngine;
    using action = global::System.Action<AreaBase, int>;
    using removeevent = global::System.Action<AreaBase, int, bool>;

    /// <summary>
    /// Base for a zone of map cells. m_lisGrids is the saved cell list and m_gridcheck mirrors it
    /// for lookups. When SpaceName is set, m_lisSpace holds one SpaceThing per cell and
    /// m_lisFreeSpace holds the subset with free capacity.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public abstract class AreaBase : SaveLoad.SLClassDataAddion<SaveLoad.SL_AreaBase>
    {
        [Newtonsoft.Json.JsonProperty] public int ID { get; private set; }
        [Newtonsoft.Json.JsonProperty] public string Name { get; protected set; }
        [Newtonsoft.Json.JsonProperty] public List<int> m_lisGrids = new List<int>();
        public List<SpaceThing> m_lisSpace = new List<SpaceThing>();
        public List<SpaceThing> m_lisFreeSpace = new List<SpaceThing>();
        [Newtonsoft.Json.JsonProperty] public AreaTypeDef def { get; private set; }
        /// <summary>
        /// 区域会自动创建这个物体，这个区域每添加一个格子，就赠送这个物体
        /// </summary>
        [Newtonsoft.Json.JsonProperty] public string SpaceName{ get; private set; }
        public Color ShowColor = Color.clear;

        HashSet<int> m_gridcheck = null;
        public bool gridShowChange { get; private set; }
        public bool show { get; private set; }
        ThingHUD hud;
        protected bool HasHUD=  false;
        public bool foreaching = false;
        public System.Action<AreaBase, int> EventAddGrid;
        public System.Action<AreaBase, int, bool> EventRemoveGrid;

        Dictionary<int, int> ForeachAdd = new Dictionary<int, int>();
        protected virtual int TiledID
        {
            get
            {
                return 0;
            }
        }
        public Map map
        {
            get
            {
                return World.Instance.map;
            }
        }
        public AreaBase()
        {

        }
        public AreaBase(string spacename)
        {
            this.SpaceName = spacename;
        }

        public bool NeedUpdate { get; protected set; }
        public Vector3 Center { get; private set; }

        public void ChangeName(string n)
        {
            Name = n;
            EventMgr.Instance.EventTrigger(g_emEvent.AreaUpdate, null, this);
        }
        public override SaveLoad.SL_AreaBase GetSaveData()
        {
            NeedUpdate = true;
            SaveLoad.SL_AreaBase data = new SaveLoad.SL_AreaBase();
            for (int i = 0; i < m_lisSpace.Count; i++)
            {
                data.SpaceList.Add(m_lisSpace[i].ID);
            }
            return data;
        }
        List<int> loadTempAreas;
        public override void LoadSaveData(SaveLoad.SL_AreaBase data)
        {
            loadTempAreas = data.SpaceList;
        }
        /// <summary>
        /// Only space IDs are saved, so the SpaceThings are looked up again here. IDs that no
        /// longer resolve are logged and skipped. Index is set from the list count, so it stays
        /// equal to the list position.
        /// </summary>
        public void AfterLoad()
        {
            if (loadTempAreas != null)
            {
                foreach (var id in loadTempAreas)
                {
                    var space = ThingMgr.Instance.FindThingByID(id) as SpaceThing;
                    if (space != null)
                    {
                        space.Index = m_lisSpace.Count;
                        m_lisSpace.Add(space);
                        if (space.Lock.FreeCount > 0)
                        {
                            m_lisFreeSpace.Add(space);
                        }
                    }
                    else
                    {
                        KLog.Err("{1} spacething is null {0}", id, Name);
                    }
                }
            }
            loadTempAreas = null;
            for (int i = 0; i < m_lisGrids.Count; i++)
            {
                Draw(m_lisGrids[i]);
            }
            if (HasHUD)
            {
                if (m_lisGrids.Count > 0)
                    hud = Wnd_GameMain.Instance.CreateThingHUD(null, this);
            }
            // AddGrid skips MakeCenter while the world is loading, so the centre is computed once
            // here after all cells are in.
            MakeCenter();
            OnAfterLoad();
        }
        public void AfterLoad2()
        {
            OnAfterLoad2();
        }
        protected virtual void OnAfterLoad() { }
        protected virtual void OnAfterLoad2() { }

        public void NpcEnterArea(Npc npc, int key)
        {
            EventMgr.Instance.EventTrigger(g_emEvent.NpcEnterArea, npc, key, ID);
            OnNpcEnterArea(npc, key);
        }
        public void NpcLeaveArea(Npc npc, int key)
        {
            EventMgr.Instance.EventTrigger(g_emEvent.NpcLeaveArea, npc, key, ID);
            OnNpcLeaveArea(npc, key);
        }
        protected virtual void OnNpcEnterArea(Npc npc, int key)
        {

        }
        protected virtual void OnNpcLeaveArea(Npc npc, int key)
        {

        }
        /// <summary>
        /// Used after loading. ID and def keep their deserialized values; only the handlers are
        /// rebound.
        /// </summary>
        public void LoadInit(action addevent, removeevent removeevent)
        {
            this.EventAddGrid = addevent;
            this.EventRemoveGrid = removeevent;
            OnInit(def);
        }
        public void Init(AreaTypeDef _def, int id, action addevent, removeevent removeevent)
        {
            this.EventAddGrid = addevent;
            this.EventRemoveGrid = removeevent;
            def = _def;
            ID = id;
            OnInit(def);
        }
        protected virtual void OnInit(AreaTypeDef def)
        {

        }
        public void SpaceFull(SpaceThing t)
        {
            m_lisFreeSpace.Remove(t);
        }
        public void SpaceFree(SpaceThing t)
        {
            // This check keeps a space from being listed twice when it is freed repeatedly.
            if (!m_lisFreeSpace.Contains(t))
            {
                m_lisFreeSpace.Add(t);
            }
        }
        /// <summary>
        /// Built lazily from m_lisGrids, so a list filled by deserialization is picked up on first
        /// use. After that, every change must update both collections.
        /// </summary>
        void CreateGridCheck()
        {
            if (m_gridcheck == null)
            {
                m_gridcheck = new HashSet<int>(m_lisGrids);
            }
        }
        public void AddGrid(int key)
        {
            // When CheckArea reports an area for this cell, a single-type def (IsSingle > 0)
            // refuses the cell, as does this same area.
            var otherarea = AreaMgr.Instance.CheckArea(key,def.Name);
            if (otherarea != null)
            {
                if(def.IsSingle >0 || otherarea == this)
                    return;
            }
            CreateGridCheck();
            // While foreaching is set, adds and removes are not applied. They are counted per key
            // in ForeachAdd, so an add and a remove of the same key cancel out. DoForeachAdd must
            // run once the loop ends.
            if (m_gridcheck.Contains(key)) return;
            if (foreaching)
            {
                if (ForeachAdd.ContainsKey(key))
                    ForeachAdd[key]++;
                else
                    ForeachAdd[key] = 1;
                return;
            }
            if (!string.IsNullOrEmpty(SpaceName))
            {
                var t = ThingMgr.Instance.AddSpaceThing(0, SpaceName, this.map);
                // Index is taken before Add, so it equals the thing's position in m_lisSpace.
                t.Index = m_lisSpace.Count;
                t.InitArea(this);
                t.SetPostion(key);
                m_lisSpace.Add(t);
                m_lisFreeSpace.Add(t);
            }
            m_lisGrids.Add(key);
            m_gridcheck.Add(key);
            OnAddGird(key);
            if (EventAddGrid != null)
                EventAddGrid(this, key);
            Draw(key);
            if (!WorldMgr.Instance.IsLoading)
            {
                MakeCenter();
            }
            if (HasHUD)
            {
                if (m_lisGrids.Count == 1 && hud == null)
                    hud = Wnd_GameMain.Instance.CreateThingHUD(null, this);
            }
        }
        public void AddGrid(int x, int y)
        {
            int key = GridMgr.Inst.P2Key(x, y);
            AddGrid(key);
        }
        public virtual void OnRemove()
        {

        }
        /// <summary>
        /// Applies the net count for each key: a positive count adds the cell once and a negative
        /// one removes it once. Keys that netted to zero are simply dropped.
        /// </summary>
        public void DoForeachAdd()
        {
            foreach (var key in ForeachAdd)
            {
                if (key.Value > 0)
                {
                    AddGrid(key.Key);
                }
                else if(key.Value <0)
                {
                    RemoveGrid(key.Key);
                }
            }
            ForeachAdd.Clear();
        }
        public void RemoveGrid(int key)
        {
            CreateGridCheck();
            // A key that is only queued as a pending add is not yet in m_gridcheck, so this
            // returns early and does not decrement its count.
            if (!m_gridcheck.Contains(key)) return;
            if (foreaching)
            {
                if (ForeachAdd.ContainsKey(key))
                    ForeachAdd[key]--;
                else
                    ForeachAdd[key] = -1;
                return;
            }
            m_lisGrids.Remove(key);
            m_gridcheck.Remove(key);
            OnRemoveGird(key);
            if (!string.IsNullOrEmpty(SpaceName))
            {
                SpaceThing f = m_lisSpace.Find(t => t.Key == key);
                if (f != null)
                {
                    ThingMgr.Instance.RemoveThing(f);
                    int idx = m_lisSpace.IndexOf(f);
                    m_lisSpace.Remove(f);
                    m_lisFreeSpace.Remove(f);
                    for (int i = idx; i < m_lisSpace.Count; i++)
                        m_lisSpace[i].Index = i;
                }
            }
            if (EventRemoveGrid != null)
                EventRemoveGrid(this, key, m_lisGrids.Count == 0);
            Draw(key, true);
            if (!WorldMgr.Instance.IsLoading)
            {
                MakeCenter();
            }
            if (HasHUD)
            {
                if (m_lisGrids.Count == 0 && hud !=null)
                {
                    Wnd_GameMain.Instance.RemoveHUD(hud);
                    hud = null;
                }
            }
        }
        public void RemoveGrid(SpaceThing spacething)
        {
            if (spacething == null) return;
            RemoveGrid(spacething.Key);
        }
        public void RemoveAllGrid()
        {
            // This is a copy because RemoveGrid edits m_lisGrids while it is being walked.
            List<int> all = new List<int>(m_lisGrids);
            for (int i = 0; i < all.Count; i++)
            {
                RemoveGrid(all[i]);
            }
        }
        void MakeCenter()
        {
            Vector3 center = Vector3.zero;
            for (int i = 0; i < m_lisGrids.Count; i++)
            {
                int key = m_lisGrids[i];
                center += GridMgr.Inst.Grid2Pos(key);
            }
            Center = center / m_lisGrids.Count;
        }
        public bool GridInArea(int key)
        {
            CreateGridCheck();
            return m_gridcheck.Contains(key);
        }
        public void ThingEnter(int key, Thing thing)
        {
            // The generic hook always runs first. Thing types not listed below get only that hook.
            OnThingEnter(key, thing);
            if (thing.ThingType == g_emThingType.Building)
            {
                OnBuildingEnter(key, thing as BuildingThing);
            }
            else if (thing.ThingType == g_emThingType.Item)
            {
                OnItemEnter(key, thing as ItemThing);
            }
            else if (thing.ThingType == g_emThingType.Npc)
            {
                OnNpcEnter(key, thing as Npc);
            }
            else if(thing.ThingType == g_emThingType.Plant)
            {
                OnPlantEnter(key, thing as PlantThing);
            }
        }
        public void ThingLeave(int key, Thing thing)
        {
            OnThingLeave(key, thing);
            if (thing.ThingType == g_emThingType.Building)
            {
                OnBuildingLeave(key, thing as BuildingThing);
            }
            else if (thing.ThingType == g_emThingType.Item)
            {
                OnItemLeave(key, thing as ItemThing);
            }
            else if (thing.ThingType == g_emThingType.Npc)
            {
                OnNpcLeave(key, thing as Npc);
            }
            else if (thing.ThingType == g_emThingType.Plant)
            {
                OnPlantLeave(key, thing as PlantThing);
            }
        }
        void Draw(int key, bool clean = false)
        {
            // A TiledID of 0 means the zone draws no tile. Cleaning writes tile 0 to the cell.
            if (TiledID == 0)
                return;
            if (clean)
                MapRender.Instance.SetTileData(g_emTileMapType.Area, key, 0, 0, g_emThingDir.Down);
            else
                MapRender.Instance.SetTileData(g_emTileMapType.Area, key, 0, TiledID, g_emThingDir.Down);
        }

        public virtual void Show(bool show,bool clean=true)
        {
            if (clean)
            {
                // This clears the whole SelectUI layer, including highlights from other areas.
                MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            }
            if (show)
            {
                // Redraws when going from hidden to shown, when cells changed since the last
                // draw, or when the layer was just cleaned.
                if (!this.show || gridShowChange || clean)
                {
                    for (int i = 0; i < m_lisGrids.Count; i++)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.SelectUI, m_lisGrids[i], 0, 260, g_emThingDir.Down);
                        MapRender.Instance.SetTileColor(g_emTileMapType.SelectUI, m_lisGrids[i], 0, Color.green);
                    }
                    gridShowChange = false;
                }
            }
            this.show = show;
        }
        public int RandomGridWableAble(Npc npc)
        {
            // Steps the enumerator rnd times (at least once) to pick a random starting cell, then
            // tries every cell once and wraps to the start. With 4 cells and rnd 3 the order is 3,
            // 4, 1, 2. Returns 0 if no cell is reachable. m_lisGrids must not change during the
            // walk.
            var enu = m_lisGrids.GetEnumerator();
            int rnd = World.RandomRange(1, m_lisGrids.Count + 1);
            for (int i = 0; i < rnd; i++)
            {
                enu.MoveNext();
            }
            for (int i = 0; i < m_lisGrids.Count; i++)
            {
                int targetkey = enu.Current;
                if (npc.map.CheckPath(npc, targetkey, g_emPathEndMode.OnPos) > 0)
                {
                    return targetkey;
                }
                if (!enu.MoveNext())
                {
                    enu = m_lisGrids.GetEnumerator();
                    enu.MoveNext();
                }
            }
            return 0;
        }
        public int RandomGrid()
        {
            return m_lisGrids[World.RandomRange(0, m_lisGrids.Count)];
        }
        public virtual void Step(float dt)
        {

        }
        public virtual void SpaceStep(float dt, SpaceThing t)
        {

        }
        /// <summary>
        /// Sets the flag that makes Show redraw. Overrides should call base.
        /// </summary>
        protected virtual void OnAddGird(int key)
        {
            gridShowChange = true;
        }
        protected virtual void OnRemoveGird(int key)
        {
            gridShowChange = true;
        }
        protected virtual void OnThingEnter(int key, Thing thing)
        {

        }
        protected virtual void OnThingLeave(int key, Thing thing)
        {

        }
        protected virtual void OnPlantEnter(int key, PlantThing thing) 
        { 
        }
        protected virtual void OnPlantLeave(int key, PlantThing thing) 
        {
        }
        protected virtual void OnNpcEnter(int key, Npc thing)
        {

        }
        protected virtual void OnNpcLeave(int key, Npc thing)
        {

        }
        protected virtual void OnBuildingEnter(int key, BuildingThing thing)
        {

        }
        protected virtual void OnBuildingLeave(int key, BuildingThing thing)
        {

        }
        protected virtual void OnItemEnter(int key, ItemThing thing)
        {

        }
        protected virtual void OnItemLeave(int key, ItemThing thing)
        {

        }
    }
}
