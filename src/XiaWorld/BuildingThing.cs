/*
 * Models a building placed on the map and carries it from placement through construction to a
 * working state, and then to removal or death. When it is put on the ground, it either finishes at
 * once or moves to WaitMats and asks its bag for materials. Bag change events then move it to
 * WaitBuild and queue a Build command. Repeated Build calls use up the bag, add work and end in
 * BuildFinish, which applies floor, roof or terrain effects, inherits the materials and sets
 * Working. Work-space grids next to the footprint are tracked by grid key and locked by NPCs or by
 * blocking things. While Working, each step runs the produce and drive machines and recomputes
 * fengshui.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Opt-in JSON means only members marked JsonProperty are written. Owners, Helper,
    /// ProduceMachine, View and AreaWorkSpace are not, so they are rebuilt after load from SL data,
    /// OnInit and placement.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class BuildingThing : Thing
    {

        /// <summary>
        /// Several checks compare states by order: Working up to but not including Destroied counts
        /// as a finished building. The relative order of the enum values is therefore relied on.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public g_emBuildingState BuildingState { get; private set; }
        /// <summary>
        /// Set in Build to accumulated work divided by the required work, and reset to 0 on every
        /// OnInit and after a failed build.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public float BuildPercentage { get; protected set; }

        /// <summary>
        /// Created in OnInit only for a fresh building whose def has a Drive. On load, the
        /// deserialized instance is re-initialised instead.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public BuildingDrive DriveMachine { get; private set; }


        /// <summary>
        /// Def base value plus the main material's bonus, computed in OnInheritFromStuff.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public float PracticeEffectiveness { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public float RestEffectiveness { get; private set; }

        /// <summary>
        /// Counts work spaces locked by NPCs. It rises and falls only in LockWorkSpace and FixBed,
        /// and CheckWorkSpace compares it with def MaxWorker.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int WorkerCount { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public string ExDesc;
        [Newtonsoft.Json.JsonProperty]
        public float Incense;
        [Newtonsoft.Json.JsonProperty]
        public g_emDamageSource DieSource;

        /// <summary>
        /// A nonzero value stops OnAddHp from queuing repairs, and OnDestroy removes the thing with
        /// this ID.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int BodyNpcID;
        [Newtonsoft.Json.JsonProperty]
        public string BrokenSave;

        /// <summary>
        /// A value of 0 means the current build attempt has not yet used its materials. Build sets
        /// it to 0.001 after using them, so that step runs once per attempt.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private float m_fBuildWorkValue;
        /// <summary>
        /// Sum of LingV times LingNumberRate over the items used in Build, handed to
        /// InheritDataFromMade in BuildFinish.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private float m_fBuildTempLing;
        /// <summary>
        /// Name and count of each CostItems stack used in Build. It is cleared on a failed build
        /// and set to null after BuildFinish inherits it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private List<ItemGroup> m_lisBuildTempCost = new List<ItemGroup>();

        [Newtonsoft.Json.JsonProperty]
        public g_emBuildingPermission Permission { get; set; }
        /// <summary>
        /// ID of the building this one is waiting to receive, set by WaitMoveHere.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int MoveFrom { get; set; }

        /// <summary>
        /// Saved only as NPC IDs in OnGetSaveData and resolved back to NPCs in OnAfterLoad.
        /// </summary>
        public List<Npc> Owners { get; protected set; }
        public BuildingHelperBase Helper { get; private set; }
        public BuildingProduce ProduceMachine { get; private set; }

        public BuildingView View { get; private set; }

        /// <summary>
        /// Sets up only the owner list. The map constructor also resolves the material and starts
        /// FengShuiValue at 1.
        /// </summary>
        public BuildingThing()
        {
            Owners = new List<Npc>();
        }

        /// <summary>
        /// An empty or null stuff name leaves StuffDef unset, so name prefixes and material rates
        /// fall back to plain def values later.
        /// </summary>
        public BuildingThing(Map _map, string stuff = null, g_emThingDir _dir = g_emThingDir.Down) : base(g_emThingType.Building, _map, _dir)
        {
            if (!string.IsNullOrEmpty(stuff))
            {
                StuffDef = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
            }
            Owners = new List<Npc>();
            // 1 matches the neutral result that CalculateFengshui returns when no fengshui
            // applies.
            FengShuiValue = 1f;
        }

        /// <summary>
        /// One entry per work grid. Only the IDs are serialized; both properties are JsonIgnore and
        /// look the thing up through ThingMgr on every read. An ID of 0 means empty, and an ID
        /// whose thing no longer exists reads as null.
        /// </summary>
        public class BuildingWorkSpace
        {
            /// <summary>
            /// Position of this grid in ColliderData.Workspaces. It is matched against WorkOffset
            /// entries, and the building's own dictionary keys are grid keys, not this value.
            /// </summary>
            public int Index;
            [Newtonsoft.Json.JsonIgnore]
            public Thing ThingLock
            {
                get
                {
                    if (LockID > 0)
                    {
                        return ThingMgr.Instance.FindThingByID(LockID);
                    }
                    return null;
                }
                set
                {
                    if (value == null)
                    {
                        LockID = 0;
                    }
                    else
                    {
                        LockID = value.ID;
                    }
                }
            }
            public int LockID;
            [Newtonsoft.Json.JsonIgnore]
            public Thing Chair
            {
                get
                {
                    if (ChairID > 0)
                    {
                        return ThingMgr.Instance.FindThingByID(ChairID);
                    }
                    return null;
                }
                set
                {
                    if (value == null)
                    {
                        ChairID = 0;
                    }
                    else
                    {
                        ChairID = value.ID;
                    }
                }
            }
            public int ChairID;
        }

        /// <summary>
        /// Keyed by grid key. It is serialized, and InitWorkSpace only adds entries when not
        /// loading, so on load the saved entries are kept as they are.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private Dictionary<int, BuildingWorkSpace> m_mapWorkSpace = new Dictionary<int, BuildingWorkSpace>();

        /// <summary>
        /// Area that covers every work grid. It is created for the first grid and extended with
        /// AddGrid afterwards. RemoveWorkSpace empties it but keeps the object for reuse.
        /// </summary>
        public AreaBuildingWorkSpace AreaWorkSpace { get; private set; }

        public bool IsVirtualBuilding { get; private set; }

        /// <summary>
        /// Average element power over the footprint, refreshed each step while the building is
        /// Working.
        /// </summary>
        public float FengShuiValue { get; private set; }
        /// <summary>
        /// Returns None when the def disables fengshui; otherwise GameDefine maps the numeric value
        /// to a rank.
        /// </summary>
        public g_emFengshuiRank FengShui
        {
            get
            {
                if (def.Building.NoFengshui > 0)
                {
                    return g_emFengshuiRank.None;
                }
                return GameDefine.GetBuildingFengshui(FengShuiValue);
            }
        }


        /// <summary>
        /// Uses the sprite's world position when a view exists, so effects follow the drawn
        /// building; otherwise it falls back to the logical grid position.
        /// </summary>
        public override Vector3 ViewPos
        {
            get
            {
                if (View == null || View.Spr == null)
                {
                    return Pos;
                }
                return View.Spr.transform.position;
            }
        }

        /// <summary>
        /// A new SL_Building is built on each save, and the helper and produce machine each write
        /// their own part into it.
        /// </summary>
        protected override void OnGetSaveData(SL_Thing rs)
        {

            rs.Building = new SL_Building();
            var data = rs.Building;

            if (Helper != null)
            {
                Helper.OnGetSaveData(data);
            }
            if (ProduceMachine != null)
            {
                ProduceMachine.OnGetSaveData(data);
            }
            // Owners stays null in the save when there are none; OnAfterLoad checks for that null.
            if (Owners.Count > 0)
            {
                data.Owners = new List<int>();
                foreach (var item in Owners)
                {
                    data.Owners.Add(item.ID);
                }
            }
        }

        /// <summary>
        /// True once InitWorkSpace or loading has registered at least one work grid.
        /// </summary>
        public bool IsWorkBuilding()
        {
            return m_mapWorkSpace.Count > 0;
        }

        /// <summary>
        /// Only the helper and produce parts are restored here; owner IDs are resolved later in
        /// OnAfterLoad.
        /// </summary>
        protected override void OnLoadSaveData(SL_Thing rs)
        {
            var data = rs.Building;
            if (Helper != null)
            {
                Helper.OnLoadSaveData(data);
            }
            if (ProduceMachine != null)
            {
                ProduceMachine.OnLoadSaveData(data);
            }
        }
        protected override void OnAfterLoad(SL_Thing data)
        {
            // IDs that no longer resolve to an Npc are skipped, so the loaded owner list can be
            // shorter than the saved one.
            if (data.Building.Owners != null)
            {
                foreach (var item in data.Building.Owners)
                {
                    var npc = ThingMgr.Instance.FindThingByID(item) as Npc;
                    if (npc != null)
                    {
                        Owners.Add(ThingMgr.Instance.FindThingByID(item) as Npc);
                    }
                }
            }
            // OnInit subscribes to bag changes only for fresh buildings, so loaded ones subscribe
            // here.
            Bag.EventOnItemChange += OnBagItemChange;
            if (ProduceMachine != null)
            {
                ProduceMachine.OnAfterLoad(data.Building);
            }
            if (AtG)
            {
                // Finished buildings run BuildFinish again to restore map registration, the life
                // area, rooms and the warehouse. Any other state at or beyond WaitingMats shows
                // the construction animation instead.
                if (BuildingState >= g_emBuildingState.Working && BuildingState < g_emBuildingState.Destroied)
                {
                    BuildFinish();
                }
                else if (BuildingState >= g_emBuildingState.WaitingMats)
                {
                    View.CreateBuildAni();
                }
                if (DriveMachine != null)
                {
                    DriveMachine.AfterLoad();
                }
                if (Helper != null)
                {
                    Helper.OnAfterLoad(data.Building);
                }
                if (View != null)
                {
                    View.ChangeState(BuildingState);
                }
                // The view's working display is started once if any work space is held by an NPC.
                foreach (var item in m_mapWorkSpace)
                {
                    //兼容1.0.4.8之前的
                    if (item.Value != null && item.Value.ThingLock != null && item.Value.ThingLock.ThingType == g_emThingType.Npc)
                    {
                        if (View != null)
                        {
                            View.OnWorkBegin();
                        }
                        break;
                    }
                }

                ShowRoof();
            }
        }

        public bool HaveFreeOwner()
        {
            // An OwnerCount of 0 means there is no limit. AddOwner follows the same rule.
            return def.Building.OwnerCount == 0 || Owners.Count < def.Building.OwnerCount;
        }

        /// <summary>
        /// Adds nothing when the def limit is positive and already reached. Duplicates are not
        /// checked, so adding the same NPC twice takes two slots.
        /// </summary>
        public void AddOwner(Npc npc)
        {
            if (def.Building.OwnerCount > 0 && Owners.Count >= def.Building.OwnerCount)
            {
                return;
            }
            Owners.Add(npc);

        }

        /// <summary>
        /// List.Remove drops only the first matching entry.
        /// </summary>
        public void RemoveOwner(Npc npc)
        {
            Owners.Remove(npc);
        }

        public bool CheckOwner(Npc npc)
        {
            return Owners.Contains(npc);
        }

        /// <summary>
        /// A fresh building (load false) gets its material-prefixed name, the WaitMats state and an
        /// empty bag subscribed to change events. Helper, produce machine and fight body setup run
        /// in both cases.
        /// </summary>
        public override void OnInit(ThingDef def, bool load = false)
        {
            if (!load)
            {
                if (StuffDef != null)
                {
                    m_szName = StuffDef.Item.BeMaterial.NamePrefix + def.ThingName;
                }
                ChangeState(g_emBuildingState.WaitMats);
                Bag = new ThingsBag(this, 0);
                Bag.EventOnItemChange += OnBagItemChange;
            }

            if (!string.IsNullOrEmpty(def.Building.HelperClass))
            {
                // The helper type name is prefixed with the XiaWorld namespace and matched
                // case-insensitively; throwOnError is true, so an unknown class name throws here.
                var type = System.Type.GetType($"XiaWorld.{def.Building.HelperClass}", true, true);
                Helper = (BuildingHelperBase)System.Activator.CreateInstance(type);
                Helper.Init(this);
            }

            BuildPercentage = 0;
            if (def.Building.ProduceKind != g_emProduceKind.None)
            {
                ProduceMachine = new BuildingProduce(this, def.Building.Produces);
            }
            if (def.Building.Drive != null)
            {
                if (!load)
                {
                    DriveMachine = new BuildingDrive();
                }
                DriveMachine.Init(this);
            }
            IsVirtualBuilding = def.Building.IsVirtualBuilding > 0;

            // Fight bodies exist only for non-virtual buildings that allow fighting and are not
            // destroyed. A fresh game creates a new body, while loading reuses the deserialized
            // one and recreates it with an error log if it is missing.
            if (!IsVirtualBuilding && def.Building.NoFight <= 0 && BuildingState != g_emBuildingState.Destroied)
            {
                if (!WorldMgr.Instance.IsLoading)
                {
                    FightBody = new FightBody();
                    FightBody.Init(this, g_emFightBodyType.Building);
                    FightBody.SetCamp(Camp);
                }
                else
                {
                    if (FightBody == null)
                    {
                        KLog.Err($"FightBody disappear");
                        FightBody = new FightBody();
                        FightBody.SetCamp(Camp);
                    }
                    FightBody.Init(this, g_emFightBodyType.Building);
                }
            }

            // Only fresh buildings start at full Hp; loaded ones keep their saved value.
            if (!load)
            {
                Hp = MaxHp;
            }
        }


        /// <summary>
        /// Writes the state directly rather than through ChangeState, so the view and fight body
        /// are not updated. WaitMove, QuitWaitMove and WaitMoveHere do the same.
        /// </summary>
        public void StopWork()
        {
            BuildingState = g_emBuildingState.Stoped;
        }

        /// <summary>
        /// Inside a room the building's own fengshui entry is removed; changes are then reported to
        /// the room from OnStep.
        /// </summary>
        protected override void OnEnterRoom(AreaRoom room)
        {
            if (View != null)
            {
                View.RefushSpr();
            }
            SchoolMgr.Instance.RemoveUnitFengshui(ID);
        }

        /// <summary>
        /// Outside a room the building registers its own rank with SchoolMgr, unless the def
        /// disables fengshui.
        /// </summary>
        protected override void OnLeaveRoom()
        {
            if (View != null)
            {
                View.RefushSpr();
            }
            if (def.Building.NoFengshui <= 0)
            {
                SchoolMgr.Instance.SetUnitFengshui(ID, FengShui);
            }
        }

        /// <summary>
        /// A null material gives the plain def name and the def's base effectiveness values.
        /// </summary>
        protected override void OnInheritFromStuff(ThingDef stuff, int stuffcount, List<ItemGroup> costitem, bool makeart = true)
        {
            m_szName = (stuff != null ? stuff.Item.BeMaterial.NamePrefix : string.Empty) + def.ThingName;
            PracticeEffectiveness = def.Building.PracticeEffectiveness + (stuff != null ? stuff.Item.BeMaterial.PracticeEffectivenessWhenBeMain : 0f);
            RestEffectiveness = def.Building.RestEffectiveness + (stuff != null ? stuff.Item.BeMaterial.RestEffectivenessWhenBeMain : 0f);
        }

        /// <summary>
        /// With juststate true only the state changes, and the target is never read; otherwise a
        /// MoveBuilding command carrying the target's ID is queued.
        /// </summary>
        public void WaitMove(BuildingThing to, bool juststate = false)
        {
            BuildingState = g_emBuildingState.WaitMove;
            if (!juststate)
            {
                AddCommand("MoveBuilding", to.ID);
            }
        }

        /// <summary>
        /// Returns to Working whatever state the building was in before.
        /// </summary>
        public void QuitWaitMove()
        {
            BuildingState = g_emBuildingState.Working;
        }


        public void WaitMoveHere(BuildingThing from)
        {
            BuildingState = g_emBuildingState.WaitMoveHere;
            MoveFrom = from.ID;
        }

        /// <summary>
        /// The index is a work-grid key, not BuildingWorkSpace.Index. Keys of 0 or less are ignored
        /// before anything is locked.
        /// </summary>
        public void NpcJumpIn(Npc npc, int index)
        {
            if (index <= 0)
            {
                return;
            }
            LockWorkSpace(npc, index);
            if (Helper != null)
            {
                Helper.OnNpcJumpIn(npc);
            }

            if (m_mapWorkSpace[index].Chair != null)
            {
                Debug.Log(npc.ID + TFMgr.Get(" 坐了下来"));
            }
            if (View != null)
            {
                View.OnWorkBegin();
            }
        }

        /// <summary>
        /// Unlocks only if this NPC holds the space (see LockWorkSpace), but the helper and the
        /// view are notified in either case.
        /// </summary>
        public void NpcJumpOut(Npc npc, int index)
        {
            if (index <= 0)
            {
                return;
            }
            LockWorkSpace(npc, index, true);
            if (Helper != null)
            {
                Helper.OnNpcJumpOut(npc);
            }

            if (View != null)
            {
                View.OnWorkEnd();
            }
        }

        /// <summary>
        /// Each collider work offset is turned into a grid key relative to the building's Key.
        /// Outside loading, a positive key gets a new entry built by scanning the things already on
        /// that grid, and the area is extended on every pass, loading or not.
        /// </summary>
        private void InitWorkSpace()
        {
            //建筑工作格处理
            if (ColliderData.Workspaces.Count > 0)
            {
                for (int i = 0; i < ColliderData.Workspaces.Count; i++)
                {
                    var k = ColliderData.GetKey(Key, ColliderData.Workspaces[i]);
                    if (!WorldMgr.Instance.IsLoading)
                    {
                        if (k > 0)
                        {
                            BuildingWorkSpace w = new BuildingWorkSpace()
                            {
                                ThingLock = null
                            };
                            var tlist = map.Things.GetThingsAtGrid(k);
                            if (tlist != null)
                            {
                                for (int j = 0; j < tlist.Count; j++)
                                {
                                    var t = tlist[j];
                                    // A sitable building becomes the chair, not the blocker. Other
                                    // buildings other than this one, and high plants or mines,
                                    // lock the grid; if several match, the last one in the list
                                    // wins.
                                    if (t.ThingType == g_emThingType.Building
                                        && t.TagData.CheckTag("Sitable") > 0)
                                    {
                                        w.Chair = t;
                                    }
                                    else if ((t != this)//加载时已经放置的建筑,防止自己判断自己
                                        && (t.ThingType == g_emThingType.Building ||
                                        (t.ThingType == g_emThingType.Plant
                                        && (t.def.Plant.Kind == g_emPlantKind.HighPlant
                                        || t.def.Plant.Kind == g_emPlantKind.Mine)))
                                    )
                                    {
                                        w.ThingLock = t;
                                    }
                                }
                            }
                            w.Index = i;

                            // Dictionary.Add throws on an existing key; OnPickUp clears the map
                            // before the building can be placed again.
                            m_mapWorkSpace.Add(k, w);
                        }
                    }

                    if (AreaWorkSpace == null)
                    {
                        AreaWorkSpace = AreaMgr.Instance.CreateArea("BuildingWorkSpace", k, map) as AreaBuildingWorkSpace;
                        AreaWorkSpace.Building = this;
                    }
                    else
                    {
                        AreaWorkSpace.AddGrid(k);
                    }
                }
            }
        }

        /// <summary>
        /// Only the grids are removed; the area object stays and is extended again by the next
        /// InitWorkSpace.
        /// </summary>
        private void RemoveWorkSpace()
        {
            if (AreaWorkSpace != null)
            {
                AreaWorkSpace.RemoveAllGrid();
            }
        }

        /// <summary>
        /// Only locks held by NPCs are returned; blocking plants and buildings are left out.
        /// </summary>
        public List<Npc> NpcsInBuilding()
        {
            List<Npc> ret = new List<Npc>();
            foreach (var item in m_mapWorkSpace)
            {
                if (item.Value.ThingLock is Npc npc)
                    ret.Add(npc);
            }
            return ret;
        }

        /// <summary>
        /// Keys of 0 or less are ignored; any other key must already be registered.
        /// </summary>
        public void SetWorkSpaceChair(int key, Thing t)
        {
            if (key <= 0)
            {
                return;
            }
            m_mapWorkSpace[key].Chair = t;
        }

        /// <summary>
        /// A chair counts only while the thing it refers to is still valid.
        /// </summary>
        public bool WorkSpaceHaveChair(int index)
        {
            if (index <= 0)
            {
                return false;
            }
            return m_mapWorkSpace[index].Chair != null
                && m_mapWorkSpace[index].Chair.IsValid;
        }

        /// <summary>
        /// Releases spaces held by NPCs whose InBuilding is not this building, and decrements
        /// WorkerCount for each so the count still matches the NPC-held spaces.
        /// </summary>
        public void FixBed()
        {
            foreach (var space in m_mapWorkSpace)
            {
                var w = space.Value;
                if (w.ThingLock != null && w.ThingLock.ThingType == g_emThingType.Npc
                    && (w.ThingLock as Npc).InBuilding != this)
                {
                    w.ThingLock = null;
                    WorkerCount--;
                }
            }
        }

        /// <summary>
        /// False only when every space is blocked by a non-NPC thing. With two spaces, one blocked
        /// by a tree and one empty, the result is true.
        /// </summary>
        public bool CheckWorkSpaceOK()
        {
            if (m_mapWorkSpace == null || m_mapWorkSpace.Count == 0)
            {
                return true;
            }
            foreach (var item in m_mapWorkSpace)
            {
                var td = item.Value;
                if (td.ThingLock == null
                    || td.ThingLock.ThingType == g_emThingType.Npc)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the dictionary.
        /// </summary>
        public List<int> GetWorkSpaces()
        {
            List<int> keys = new List<int>();
            foreach (var item in m_mapWorkSpace)
            {
                keys.Add(item.Key);
            }
            return keys;
        }

        /// <summary>
        /// Returns -1 when the worker limit is reached (a MaxWorker of 0 means no limit) or no
        /// space is free. A free space with a chair is returned at once; with check true the first
        /// free space is returned. Otherwise each chairless free space is taken with chance 0.5,
        /// and the last free one seen is the fallback: with three such spaces A, B, C the chances
        /// are 0.5, 0.25 and 0.25.
        /// </summary>
        public int CheckWorkSpace(bool check = false)
        {
            int ret = -1;
            if (def.Building.MaxWorker > 0 && WorkerCount >= def.Building.MaxWorker)
            {
                return ret;
            }
            foreach (var item in m_mapWorkSpace)
            {
                var td = item.Value;
                if (td.ThingLock == null || !td.ThingLock.IsValid)
                {
                    ret = item.Key;
                    if (td.Chair != null)
                    {
                        return ret;
                    }
                    if (check || World.RandomRate(0.5f))
                    {
                        return ret;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Tile-based defs use the base highlight. Others paint the footprint green (or only Key
        /// when there is no obstacle list) and each work grid outside the footprint white when free
        /// or yellow when locked.
        /// </summary>
        public override void OnSelected(bool select = true)
        {
            if (View != null)
            {
                View.OnSelected(select);
            }
            if (def.TileID != 0)
            {
                base.OnSelected(select);
                return;
            }
            if (select)
            {
                Color occcolor = new Color(0, 1, 0, 0.5f);
                Color wokercolor = Color.yellow;
                Color buildcolor = new Color(1f, 1f, 1f, 0.5f);
                MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShow);
                var occ = GetObstacle();
                if (occ.Count > 0)
                {
                    foreach (var key in occ)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, key, 0, 2, g_emThingDir.Down, occcolor);
                    }
                }
                else
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, Key, 0, 2, g_emThingDir.Down, occcolor);
                }

                foreach (var item in m_mapWorkSpace)
                {
                    if (!occ.Contains(item.Key))
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, item.Key, 0, 3, g_emThingDir.Down, (item.Value.LockID == 0 ? buildcolor : wokercolor));
                    }
                }
            }
            else
            {
                MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShow);
            }
            IsSelected = select;
        }

        /// <summary>
        /// Starts at the grid's world position. The first WorkOffset entry matching this Index with
        /// either Dir All or the current Dir is added. An All entry is rotated about Z by the
        /// facing (Left -90, Right 90, Up 180), so an offset of (1,0,0) facing Up becomes (-1,0,0);
        /// a direction-specific entry is added unrotated.
        /// </summary>
        public Vector3 GetWorkSpacePos(int key)
        {

            var index = m_mapWorkSpace[key].Index;
            var ret = GridMgr.Inst.Grid2Pos(key);

            if (def.Collider.WorkOffset != null)
            {
                var off = def.Collider.WorkOffset.Find(data => data.Index == index && (data.Dir == g_emThingDir.All || data.Dir == Dir));
                if (off != null)
                {
                    float ang = 0;
                    if (off.Dir == g_emThingDir.All)
                    {
                        switch (Dir)
                        {
                            case g_emThingDir.Down:
                                break;
                            case g_emThingDir.Left:
                                ang = -90;
                                break;
                            case g_emThingDir.Right:
                                ang = 90;
                                break;
                            case g_emThingDir.Up:
                                ang = 180;
                                break;
                        }
                    }
                    ret += Quaternion.Euler(0, 0, ang) * new Vector3(off.X, off.Y, off.Z);
                }
            }
            return ret;
        }

        /// <summary>
        /// Unlike the position, the angle is adjusted for facing even for direction-specific
        /// entries, with the opposite signs: Left adds 90, Right subtracts 90 and Up adds 180. An
        /// Ang of 30 facing Left gives 120. It is 0 when no entry matches.
        /// </summary>
        public float GetWorkSpaceAng(int key)
        {

            var index = m_mapWorkSpace[key].Index;

            if (def.Collider.WorkOffset != null)
            {
                var off = def.Collider.WorkOffset.Find(data => data.Index == index && (data.Dir == g_emThingDir.All || data.Dir == Dir));
                if (off != null)
                {
                    float tmpAng = off.Ang;
                    switch (Dir)
                    {
                        case g_emThingDir.Down:
                            break;
                        case g_emThingDir.Left:
                            tmpAng += 90;
                            break;
                        case g_emThingDir.Right:
                            tmpAng += -90;
                            break;
                        case g_emThingDir.Up:
                            tmpAng += 180;
                            break;
                    }
                    return tmpAng;
                }
            }
            return 0;

        }

        /// <summary>
        /// Uses the same free test as CheckWorkSpace: nothing locked, or the locking thing is no
        /// longer valid. The key must exist.
        /// </summary>
        public bool CheckWorkSpaceVaild(int key)
        {
            return m_mapWorkSpace[key].ThingLock == null || !m_mapWorkSpace[key].ThingLock.IsValid;
        }

        /// <summary>
        /// Plants and buildings blocking a grid do not count as locks here; only NPCs do.
        /// </summary>
        public bool IsAnyWorkSpaceLock()
        {
            foreach (var item in m_mapWorkSpace)
            {
                var thing = item.Value.ThingLock;
                if (thing != null && thing.ThingType == g_emThingType.Npc)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the ID through ThingMgr and forwards to the Thing overload.
        /// </summary>
        public void LockWorkSpace(int id, int key, bool unlock = false)
        {
            Thing thing = ThingMgr.Instance.FindThingByID(id);
            LockWorkSpace(thing, key, unlock);
        }

        /// <summary>
        /// Does nothing on an invalid building or an unknown key. Unlocking requires t to be the
        /// current holder, and locking skips when t already holds the space. WorkerCount changes
        /// only when t is an NPC.
        /// </summary>
        public void LockWorkSpace(Thing t, int key, bool unlock = false)
        {
            if (!IsValid)
            {
                return;
            }
            if (!m_mapWorkSpace.ContainsKey(key))
            {
                return;
            }
            if (unlock)
            {
                if (m_mapWorkSpace[key].ThingLock == t)
                {
                    m_mapWorkSpace[key].ThingLock = null;
                    if (t.ThingType == g_emThingType.Npc)
                    {
                        WorkerCount--;
                    }
                }
            }
            else
            {
                if (m_mapWorkSpace[key].ThingLock != t)
                {
                    m_mapWorkSpace[key].ThingLock = t;
                    if (t.ThingType == g_emThingType.Npc)
                    {
                        WorkerCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped in state 0 and when destroyed. The main material's amount comes from
        /// GetCostCount applied to the def's CostStuffCount, and each non-null cost item is begged
        /// at its listed count; all of these are Build begs that OnBagItemChange waits on.
        /// </summary>
        public void AddMatNeed()
        {

            if (BuildingState == 0 || BuildingState == g_emBuildingState.Destroied)
            {
                return;
            }
            var make = def.Building.BeMade;
            if (StuffDef != null)
            {
                int count = StuffDef.Item.BeMaterial.GetCostCount(make.CostStuffCount);
                Bag.AddBegItem(StuffDef.Name, count, ThingsBag.emBegType.Build);
            }

            if (make.CostItems != null)
            {
                for (int i = 0; i < make.CostItems.Count; i++)
                {
                    var item = make.CostItems[i];
                    if (item == null)
                    {
                        continue;
                    }
                    Bag.AddBegItem(item.name, item.count, ThingsBag.emBegType.Build);
                }
            }
        }

        /// <summary>
        /// Refunds materials only for finished buildings with a positive RemovePriceFactor,
        /// rounding up: 10 stuff at factor 0.5 drops 5, and 3 items at 0.5 drop 2. The building is
        /// removed in every case.
        /// </summary>
        public void DoDismantle()
        {
            if (BuildingState >= g_emBuildingState.Working && BuildingState < g_emBuildingState.Destroied && def.Building.RemovePriceFactor > 0)
            {
                var memake = def.Building.BeMade;
                if (StuffDef != null)
                {
                    var count = StuffDef.Item.BeMaterial.GetCostCount(memake.CostStuffCount);
                    map.DropOriginalItems(StuffDef.Name, Mathf.CeilToInt(count * def.Building.RemovePriceFactor), Key);
                }
                if (memake.CostItems != null)
                {
                    for (int i = 0; i < memake.CostItems.Count; i++)
                    {
                        var item = memake.CostItems[i];
                        map.DropItems(item.name, null, Mathf.CeilToInt(item.count * def.Building.RemovePriceFactor), Key);
                    }
                }
            }
            ThingMgr.Instance.RemoveThing(this);
        }

        /// <summary>
        /// Both checks run on the same event, so a single change that meets every beg moves
        /// WaitMats through WaitingMats to WaitBuild and queues Build in one call.
        /// </summary>
        private void OnBagItemChange(ItemThing t, bool f)
        {
            if (BuildingState == g_emBuildingState.WaitMats)
            {
                ChangeState(g_emBuildingState.WaitingMats);
            }

            if (BuildingState == g_emBuildingState.WaitingMats && !Bag.AngBegExist)
            {
                ChangeState(g_emBuildingState.WaitBuild);
                AddCommand("Build");
            }

        }

        private void GetMatItemFinished(bool f)
        {
        }

        /// <summary>
        /// The view renders only while on the ground and not hidden; the helper renders in all
        /// cases.
        /// </summary>
        public override void Render(float dt)
        {
            if (View != null && AtG && !IsHide)
            {
                View.Render(dt);
            }
            if (Helper != null)
                Helper.OnRender(dt);
        }

        /// <summary>
        /// State changes are skipped while loading, since OnAfterLoad restores them. Building
        /// finishes at once for state 0, a def with no BeMade, QuickBuild (unless the building
        /// awaits a moved one), or a recipe with no cost and no work. A building in WaitMoveHere
        /// keeps its state. Work spaces are registered in every case.
        /// </summary>
        protected override void OnPutToGround()
        {

            if (!WorldMgr.Instance.IsLoading)
            {
                if (BuildingState != g_emBuildingState.Destroied)
                {
                    if (BuildingState == 0 || def.Building.BeMade == null
                    || (GameMain.Instance.QuickBuild && BuildingState != g_emBuildingState.WaitMoveHere)
                    || (def.Building.BeMade.CostStuffCount <= 0 && def.Building.BeMade.CostItems == null && def.Building.BeMade.WorkToMake == 0))
                    {
                        BuildFinish(true);
                    }
                    else if (BuildingState != g_emBuildingState.WaitMoveHere)
                    {
                        // With no materials to gather, the building goes straight to WaitBuild and
                        // queues the Build command.
                        if (def.Building.BeMade.CostStuffCount <= 0 && def.Building.BeMade.CostItems == null)
                        {
                            m_fBuildWorkValue = 0;
                            ChangeState(g_emBuildingState.WaitBuild);
                            AddCommand("Build");
                        }
                        else
                        {
                            m_fBuildWorkValue = 0;
                            // OnInit has usually set WaitMats already, in which case ChangeState
                            // returns early; AddMatNeed then requests the materials.
                            ChangeState(g_emBuildingState.WaitMats);
                            AddMatNeed();
                        }
                    }
                }
            }

            InitWorkSpace();
        }

        /// <summary>
        /// A virtual building that is not yet Working only clears its preview tiles: the roof tile
        /// (re-showing the roof of the building beneath) or the floor tile, which is refreshed when
        /// real floor terrain lies there.
        /// </summary>
        protected override void OnPickUp()
        {
            if (IsVirtualBuilding)
            {
                //虚拟建筑
                if (BuildingState != g_emBuildingState.Working)
                {
                    if (def.Building.IsRoof > 0)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, Key, 0, 0, g_emThingDir.Down);
                        var t = map.Things.GetThingAtGrid(Key, g_emThingType.Building);
                        if (t != null)
                        {
                            t.ShowRoof();
                        }
                    }
                    if (!string.IsNullOrEmpty(def.Building.FloorDefName))
                    {
                        var td = map.Terrain.GetTerrain(Key);
                        if (td.IsFloor < 0)
                        {
                            MapRender.Instance.SetTileData(g_emTileMapType.Floor, Key, 0, 0, g_emThingDir.Down);
                        }
                        else
                        {
                            map.Terrain.RefuseFloor(Key);
                        }
                    }
                }
                return;
            }

            if (Helper != null)
            {
                Helper.OnPickUp();
            }
            // Open material begs are dropped; bag contents are thrown on the ground only when the
            // def sets BagDrop.
            if (Bag != null)
            {
                Bag.RemoveBeg();
                if (def.Building.BagDrop > 0)
                {
                    Bag.DropAll();
                }
            }

            // Only finished buildings undo what BuildFinish did: room state, the life area, roofs
            // placed above and the standalone fengshui entry.
            if (BuildingState >= g_emBuildingState.Working && BuildingState < g_emBuildingState.Destroied)
            {
                if (def.Building.CanMakeRoom > 0)
                {
                    map.CheckRoom(Key, false);
                }
                RemoveLifeArea();
                //处理虚拟物体
                var vs = map.Things.GetVirtualBuildings(Key);
                if (vs != null)
                {
                    // Iterates over a copy so RemoveThing is not called while the map's own
                    // collection is being enumerated.
                    var copy = new BuildingThing[vs.Count];
                    vs.CopyTo(copy);
                    foreach (var item in copy)
                    {
                        if (item.def.Building.IsRoof > 0)
                        {
                            ThingMgr.Instance.RemoveThing(item);
                        }
                    }
                }
                if (AtRoom == null)
                {
                    SchoolMgr.Instance.RemoveUnitFengshui(ID);
                }
            }

            // Each NPC in a work space has its job interrupted with the BuildingPickUp reason and
            // is unlocked, which also lowers WorkerCount, before the map is cleared.
            List<Npc> npcs = new List<Npc>();
            List<int> indexlist = new List<int>();
            //对顺便有人的处理
            foreach (var space in m_mapWorkSpace)
            {
                if (space.Value.ThingLock != null && space.Value.ThingLock.ThingType == g_emThingType.Npc)
                {
                    npcs.Add(space.Value.ThingLock as Npc);

                    indexlist.Add(space.Key);
                }
            }
            for (int i = 0; i < npcs.Count; i++)
            {
                npcs[i].JobEngine.InterruptJob("BuildingPickUp");
                NpcJumpOut(npcs[i], indexlist[i]);
            }
            m_mapWorkSpace.Clear();


            RemoveWorkSpace();
            // Mirrors AddNewBuilding in BuildFinish: the warehouse entry is removed for finished
            // buildings and for state None.
            if ((BuildingState >= g_emBuildingState.Working && BuildingState < g_emBuildingState.Destroied) || BuildingState == g_emBuildingState.None)
            {
                world.Warehouse.RemoveBuilding(def);
            }

            if (View != null)
            {
                View.PickUp();
            }
        }

        /// <summary>
        /// Virtual buildings count as working only when the def keeps them; others count when
        /// finished or waiting to move.
        /// </summary>
        public override bool CheckWorkingAfterPutdown()
        {
            if (IsVirtualBuilding)
            {
                return def.Building.DontRemoveVirtual > 0;
            }
            return (BuildingState >= g_emBuildingState.Working && BuildingState < g_emBuildingState.Destroied) || BuildingState == g_emBuildingState.WaitMove;
        }

        /// <summary>
        /// True only while on the ground and exactly in Working state.
        /// </summary>
        public bool CanWork()
        {
            return AtG && BuildingState == g_emBuildingState.Working;
        }

        /// <summary>
        /// Setting the same state again is a no-op, so the view is not refreshed. Entering
        /// Destroied also takes the fight body out of FightMgr.
        /// </summary>
        public void ChangeState(g_emBuildingState state)
        {
            if (BuildingState == state)
            {
                return;
            }
            BuildingState = state;
            if (state == g_emBuildingState.Destroied && FightBody != null)
            {
                FightMgr.Instance.RemoveFightBody(FightBody);
                FightBody = null;
            }
            if (View != null)
            {
                View.ChangeState(state);
            }
        }


        //建造物品
        public bool Build(float WorkEfficiency, float dt, float sucess = 1)
        {

            // Runs once per build attempt. It sets StuffCount, finds the stuff and cost items in
            // the bag, sums their Ling and records the cost stacks, then empties the whole bag
            // with DelAll. A cost item that is not found is logged and skipped.
            if (m_fBuildWorkValue == 0)
            {
                m_fBuildTempLing = 0;
                var d = def.Building.BeMade;
                //计算灵气
                int tmpCount = 0;
                if (d.CostStuffCount > 0 && d.StuffCategories != null && d.StuffCategories.Count > 0)
                {
                    int count = StuffDef.Item.BeMaterial.GetCostCount(d.CostStuffCount);
                    StuffCount = count;
                    var l = Bag.FindItem(StuffDef.Name, count, out tmpCount);
                    GException.G_Assert(l != null);
                    for (int i = 0; i < l.Count; i++)
                    {
                        m_fBuildTempLing += l[i].LingV * l[i].def.Item.BeMaterial.LingNumberRate;
                    }
                }
                if (d.CostItems != null)
                {
                    for (int i = 0; i < d.CostItems.Count; i++)
                    {
                        var item = d.CostItems[i];
                        var list = Bag.FindItem(item.name, item.count, out tmpCount);
                        if (list == null)
                        {
                            KLog.Err($"items is null");
                            continue;
                        }

                        for (int j = 0; j < list.Count; j++)
                        {
                            m_fBuildTempLing += list[j].LingV * list[j].def.Item.BeMaterial.LingNumberRate;
                            m_lisBuildTempCost.Add(new ItemGroup()
                            {
                                Name = list[j].def.Name,
                                Count = list[j].Count
                            });
                        }
                    }
                }
                Bag.DelAll();
                m_fBuildWorkValue = 0.001f;
            }

            // Required work scales with the material: WorkToMake 100 at rate 1.5 needs 150. With
            // efficiency 2 and dt 0.5 each call adds 1, so 150 calls are needed.
            var maxwork = def.Building.BeMade.WorkToMake * (StuffDef != null ? StuffDef.Item.BeMaterial.WorktoBuildRate : 1f);
            m_fBuildWorkValue += (WorkEfficiency * dt);
            BuildPercentage = m_fBuildWorkValue / maxwork;
            if (BuildPercentage >= 1)
            {
                // Completion rolls against sucess (default 1). On failure, progress and recorded
                // costs are reset, the state returns to WaitMats and materials are begged again;
                // those already used are not returned to the bag.
                if (World.RandomRate(sucess))
                {
                    BuildFinish();
                }
                else
                {
                    KLog.Log(KLogLevel.Log, "Build Faild!");
                    BuildPercentage = 0;
                    m_fBuildWorkValue = 0;
                    if (m_lisBuildTempCost != null)
                    {
                        m_lisBuildTempCost.Clear();
                    }
                    ChangeState(g_emBuildingState.WaitMats);
                    if (View != null)
                    {
                        View.BuildFailed();
                    }
                    AddMatNeed();
                }
                // True means the attempt ended this call, whether it succeeded or failed.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only damage to a player building below max Hp with no body NPC queues a repair, and only
        /// if none is already queued.
        /// </summary>
        protected override void OnAddHp(float value)
        {
            if (value < 0 && Hp < MaxHp && IsPlayerThing && BodyNpcID == 0)
            {
                AddCommandIfNotExist("FixBuilding");
            }
        }

        /// <summary>
        /// putdown is true when called from OnPutToGround for an instant build. Floor and roof defs
        /// use StuffDef.Name, so they need a material.
        /// </summary>
        public void BuildFinish(bool putdown = false)
        {

            if (!string.IsNullOrEmpty(def.Building.FloorDefName))
            {
                map.Terrain.SetTerrain(Key, TerrainMgr.Instance.GetTerraniDef(def.Building.FloorDefName), true, StuffDef.Name, Dir);
            }

            // The roof is recorded on the building at this grid or, failing that, on the plant
            // there. The material is kept only when the recipe inherits the stuff tile.
            if (def.Building.IsRoof > 0)
            {
                //屋顶

                var t = map.Things.GetThingAtGrid(Key, g_emThingType.Building);
                if (t != null)
                {
                    t.RoofDef = def.Name;
                    if (def.Building.BeMade.InheritStuffTileID != 0)
                    {
                        t.RoofStuff = StuffDef.Name;
                    }
                    else
                    {
                        t.RoofStuff = null;
                    }
                    t.ShowRoof();
                }
                else
                {
                    t = map.Things.GetThingAtGrid(Key, g_emThingType.Plant);
                    if (t != null)
                    {
                        t.RoofDef = def.Name;
                        if (def.Building.BeMade.InheritStuffTileID != 0)
                        {
                            t.RoofStuff = StuffDef.Name;
                        }
                        else
                        {
                            t.RoofStuff = null;
                        }

                        t.ShowRoof();
                    }
                }
            }
            else if (!string.IsNullOrEmpty(def.Building.FillTarrain))
            {//地形填充
                map.Terrain.FullTerrain(Key, def.Building.FillTarrain);
            }
            else
            {
                // Ordinary buildings remove any plant standing on their footprint.
                var l = GetObstacle();
                if (l != null)
                {
                    foreach (var key in l)
                    {
                        var plant = map.Things.GetThingAtGrid(key, g_emThingType.Plant);
                        if (plant != null)
                        {
                            ThingMgr.Instance.RemoveThing(plant);
                        }
                    }
                }
            }


            // Virtual buildings become Working and are removed at once unless the def keeps them.
            // Under QuickBuild they also clear plants and items on their grid. Either way, the
            // rest of the method is skipped.
            if (IsVirtualBuilding)
            {
                ChangeState(g_emBuildingState.Working);
                //虚拟建筑
                if (def.Building.DontRemoveVirtual <= 0)
                {
                    ThingMgr.Instance.RemoveThing(this);
                    if (GameMain.Instance.QuickBuild)
                    {
                        var tlist = map.Things.GetThingsAtGrid(Key);

                        if (tlist != null)
                        {
                            var copy = new List<Thing>(tlist);
                            foreach (var t in copy)
                            {
                                if (t.ThingType == g_emThingType.Plant || t.ThingType == g_emThingType.Item)
                                {
                                    ThingMgr.Instance.RemoveThing(t);
                                }
                            }
                        }
                    }
                }
                else
                {
                    DoPreWorking();
                }

                return;
            }

            // Help panels are shown for a few def names, and the Well finishes a tutorial task in
            // the new-player mode; the numbers are IDs passed through unchanged.
            if (def.Name == "FengShui")
                UILogicMgr.Instance.ShowMiniHelp(9, true);
            else if (def.Name == "RefiningCushion")
                UILogicMgr.Instance.ShowMiniHelp(10, true);
            else if (def.Name == "DanStove")
                UILogicMgr.Instance.ShowMiniHelp(11, true);

            if (world.NewBee && def.Name == "Well")
                TeachMgr.Instance.FinishTask(4);

            if (def.Building.ProduceKind != g_emProduceKind.None)
            {
                UILogicMgr.Instance.ShowMiniHelp(18, true);
            }

            //放置队列中的物品
            if (!putdown)
            {
                map.Things.RemoveThing(this);
            }
            //继承材料
            if (!WorldMgr.Instance.IsLoading && BuildingState != g_emBuildingState.None)
            {
                int tmpcount = 0;
                if (StuffDef != null)
                {
                    tmpcount = StuffDef.Item.BeMaterial.GetCostCount(def.Building.BeMade.CostStuffCount);
                }
                InheritDataFromMade(StuffDef, tmpcount, m_fBuildTempLing, m_lisBuildTempCost);
                m_fBuildTempLing = 0;
                if (m_lisBuildTempCost != null)
                {
                    m_lisBuildTempCost.Clear();
                    m_lisBuildTempCost = null;
                }
            }

            DoPreWorking();


            // State 0 here comes from a building that was moved, so its machines refresh their
            // surroundings.
            if (BuildingState == 0)
            {
                if (ProduceMachine != null)
                {
                    ProduceMachine.UpdateAfterMove();
                }
                if (DriveMachine != null)
                {
                    DriveMachine.UpdateAfterMove();
                }
            }

            //放回
            if (!putdown || BuildingState != 0)
            {
                ChangeState(g_emBuildingState.Working);
                if (!map.Things.AddThing(this) && WorldMgr.Instance.IsLoading)
                {
                    PickUp();
                    return;
                }
            }
            else
            {
                ChangeState(g_emBuildingState.Working);
            }

            // Life area, room checks, room notification and the warehouse entry are undone by
            // OnPickUp for finished buildings.
            AddLifeArea();

            if (Helper != null)
            {
                Helper.OnPutDown();
            }

            if (!WorldMgr.Instance.IsLoading)
                map.CheckRoom(Key, true);
            var room = AreaMgr.Instance.CheckArea(Key, "Room") as AreaRoom;
            if (room != null)
            {
                room.OnBuildingFinished(Key, this);
            }
            world.Warehouse.AddNewBuilding(def);

            //清理地块
            if (!WorldMgr.Instance.IsLoading)
            {
                ClearArea();
            }
        }

        /// <summary>
        /// Removes the footprint grids from storage, plant and disciple-plant areas. Under
        /// QuickBuild it also removes plants and items there, iterating over a copy of each grid's
        /// list.
        /// </summary>
        private void ClearArea()
        {
            var l = GetObstacleKeys();
            foreach (var key in l)
            {
                var storage = AreaMgr.Instance.CheckArea(key, "Storage");
                if (storage != null)
                {
                    storage.RemoveGrid(key);
                }
                var plant = AreaMgr.Instance.CheckArea(key, "Plant");
                if (plant != null)
                {
                    plant.RemoveGrid(key);
                }
                plant = AreaMgr.Instance.CheckArea(key, "DisciplePlant");
                if (plant != null)
                {
                    plant.RemoveGrid(key);
                }
                if (GameMain.Instance.QuickBuild)
                {
                    var tlist = map.Things.GetThingsAtGrid(key);

                    if (tlist != null)
                    {
                        var copy = new List<Thing>(tlist);
                        foreach (var t in copy)
                        {
                            if (t.ThingType == g_emThingType.Plant || t.ThingType == g_emThingType.Item)
                            {
                                ThingMgr.Instance.RemoveThing(t);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every node within radius 5 of Key as life area; RemoveLifeArea clears the same
        /// radius.
        /// </summary>
        private void AddLifeArea()
        {

            GridMgr.Inst.DoAroundKey(Key, 5, (i, node) =>
            {
                map.AddLifeArea(node);
                return true;
            });
        }

        private void RemoveLifeArea()
        {

            GridMgr.Inst.DoAroundKey(Key, 5, (i, node) =>
            {
                map.RemoveLifeArea(node);
                return true;
            });
        }

        /// <summary>
        /// Returns 1 when the building is off the ground, has no element or opts out. Otherwise it
        /// averages element power over the last obstacle grids: powers 2, 4 and 6 give 4. With no
        /// obstacle grids, the power at Key is divided by Mathf.Max(1, 0) = 1.
        /// </summary>
        public float CalculateFengshui()
        {
            float f = 1;
            var elementkind = ElementKind;
            if (AtG && elementkind != g_emElementKind.None && def.Building.NoFengshui <= 0)
            {
                var fengshui = 0f;

                if (m_lisLastObstacle != null && m_lisLastObstacle.Count > 0)
                {
                    foreach (var item in m_lisLastObstacle)
                    {
                        fengshui += map.GetElementPower(item, elementkind);
                    }
                }
                else
                {

                    fengshui += map.GetElementPower(Key, elementkind);
                }

                f = fengshui / Mathf.Max(1, m_lisLastObstacle.Count * 1f);
            }

            return f;
        }

        /// <summary>
        /// The bag steps in every state, but machines and fengshui only while Working. A changed
        /// fengshui value is reported to the room, or to SchoolMgr when outside a room.
        /// </summary>
        protected override void OnStep(float dt)
        {
            if (Bag != null)
            {
                Bag.Step(dt);
            }
            if (BuildingState == g_emBuildingState.Working)
            {
                if (ProduceMachine != null)
                {
                    ProduceMachine.Step(dt);
                }
                if (DriveMachine != null)
                {
                    DriveMachine.Step(dt);
                }

                if (def.Building.NoFengshui <= 0)
                {
                    var last = FengShuiValue;
                    FengShuiValue = CalculateFengshui();
                    if (last != FengShuiValue)
                    {
                        if (AtRoom != null)
                        {
                            AtRoom.UpdateData(1);
                        }
                        else
                        {
                            SchoolMgr.Instance.SetUnitFengshui(ID, FengShui);
                        }
                    }
                }
            }

            if (Helper != null)
            {
                Helper.OnStep(dt);
            }
        }

        /// <summary>
        /// Nothing happens without a view; otherwise the view is rotated and repositioned through
        /// OnDraw.
        /// </summary>
        public override void OnRot(g_emThingDir dir)
        {
            if (View != null)
            {
                View.Rot(dir);
                OnDraw(false);
            }
        }

        /// <summary>
        /// Key is read before base.OnDeath and used afterwards. A non-virtual building with a
        /// material spawns a new building of the same def and material at that grid, tagged with
        /// the damage source.
        /// </summary>
        protected override void OnDeath(g_emDamageSource source)
        {
            var key = Key;
            base.OnDeath(source);
            if (def != null && def.Building.IsVirtualBuilding == 0 && StuffDef != null)
            {
                var b = ThingMgr.Instance.AddBuildingThing(0, def.Name, map, StuffDef.Name, Dir, Camp);
                b.DieSource = source;
                b.SetPostion(key);
            }

            // Harvest drops are placed at the remembered grid.
            if (def != null && def.Harvest != null && def.Harvest.DropItems != null)
            {
                map.DropItems(def.Harvest.DropItems, null, key, 1f);
            }
        }

        /// <summary>
        /// Outstanding begs and bag contents are discarded, and the thing named by BodyNpcID is
        /// removed.
        /// </summary>
        protected override void OnDestroy()
        {
            Bag.RemoveBeg();
            Bag.DelAll();
            if (BodyNpcID > 0)
            {
                var t = ThingMgr.Instance.FindThingByID(BodyNpcID);
                if (t != null)
                {
                    ThingMgr.Instance.RemoveThing(t);
                }
                BodyNpcID = 0;
            }
        }

        /// <summary>
        /// The view is created on the first draw with a grid key. The def prefab is used when it is
        /// set and its path exists; otherwise the template is used. Every draw then moves the view
        /// to Pos.
        /// </summary>
        public override void OnDraw(bool frist)
        {
            if (Key > 0 && View == null)
            {
                string path = "Building/BuildingTemplate";
                if (!string.IsNullOrEmpty(def.Building.Perfab) && ResourceLoader.Inst.CheckPath(def.Building.Perfab))
                {
                    path = def.Building.Perfab;
                }
                GameObject go = ResourceLoader.Inst.NewGameObject(path);
                View = go.GetComponent<BuildingView>();
                View.Init(this);
                View.Enter();
                View.ChangeState(BuildingState);
            }
            if (View != null)
            {
                Vector3 pos = Pos;
                View.SetPostion(pos);
            }

            if (Helper != null)
            {
                Helper.OnDraw(frist);
            }
        }

        public override void OnShowRoof(bool v)
        {
            if (View != null)
            {
                View.OnShowRoof(v);
            }
        }

        /// <summary>
        /// The view is released only while the building has a grid key; the next OnDraw creates a
        /// new one.
        /// </summary>
        public override void OnClearDraw()
        {
            if (Key > 0 && View != null)
            {
                View.Leave();
                View = null;
            }
        }

        /// <summary>
        /// Adds the building state to the base debug text.
        /// </summary>
        public override string GetDebugLog()
        {
            return base.GetDebugLog() + string.Format("\nState:{0}", BuildingState);
        }
    }
}
