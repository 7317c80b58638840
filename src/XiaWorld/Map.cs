/*
 * Holds the state of one square map of Size by Size cells and answers map queries: pathfinding and
 * reachability, temperature, light, beauty, element mix, item drops, NPC arrivals and room
 * detection. Two A* grids are kept side by side, a plain one and a fog one where unrevealed cells
 * start at cost 1001, each with a bool mirror and a touch cache that must change together when
 * costs change. A new map runs the Size constructor then Init; a loaded map runs LoadSaveData then
 * AfterLoad. Step advances the sub-systems each tick and releases queued arrivals, and Destroy
 * unregisters the event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FoW;
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{

    //一个地图（一片区域）
    [XLua.LuaCallCSharp]
    [JsonObject(MemberSerialization.OptIn)]
    public class Map : SLClassDataAddion<SL_Map>
    {
        /// <summary>
        /// Describes one queued arrival. Trigger is the World.TolSecond value at which Step
        /// releases it. Enemy selects the AddEnemyAtSide branch, which uses Race, Count, Level as
        /// power level, Rich, AtkTime and School; friendly entries go to AddJoiner with Race,
        /// Count, Level and FB.
        /// </summary>
        public class AddJoinerData
        {
            public float Trigger;
            public string Race;
            public int Count;
            public int Level;
            public bool Enemy;
            public g_emNpcRichLable Rich;
            public float AtkTime;
            /// <summary>
            /// Optional per-index additions: _AddJoiner adds each nonzero FB[i] to the joiner's
            /// base property whose enum value is i.
            /// </summary>
            public float[] FB;
            public int School;
        }


        /// <summary>
        /// Animals waiting to come back, recorded by AddAnimalCall. Step only ever reads and
        /// removes the last entry, so the newest record is served first.
        /// </summary>
        [JsonProperty]
        List<MapAnimalHideData> AnimalData = new List<MapAnimalHideData>();

        [JsonProperty]
        public TerrainData Terrain; //地形信息
        /// <summary>
        /// Has no JsonProperty under MemberSerialization.OptIn, so it is never saved by Json.NET;
        /// LoadSaveData and Init both build it empty at Size by Size.
        /// </summary>
        public ThingsData Things; //Map里所有的东西

        [JsonProperty]
        public LingMapData Ling; //灵气信息
        [JsonProperty]
        public string Seed;

        /// <summary>
        /// Map-wide values keyed by the int value of g_emMapProperty. A missing key reads as 0
        /// through GetMapProperty, and AddMapProperty creates it on first use.
        /// </summary>
        [JsonProperty]
        Dictionary<int, float> MapProperty = new Dictionary<int, float>();

        /// <summary>
        /// Key list that may hold duplicates; a key added twice is twice as likely to be drawn by
        /// GetRandomHotPoint, and RemoveHotFreePoint removes every copy.
        /// </summary>
        [JsonProperty]
        List<int> HotFreePoints = new List<int>();
        /// <summary>
        /// Queued arrivals released by Step once World.TolSecond reaches their Trigger. Serialized,
        /// so pending arrivals survive a save and load.
        /// </summary>
        [JsonProperty]
        List<AddJoinerData> DelayJoiners = new List<AddJoinerData>();
        /// <summary>
        /// Scratch list for Step: due entries are gathered here during the foreach over
        /// DelayJoiners and removed afterwards, because removing from a List while enumerating it
        /// throws InvalidOperationException.
        /// </summary>
        List<AddJoinerData> lisremove = new List<AddJoinerData>();
        public SpreadMapData Spread;

        /// <summary>
        /// Rolling window of the 25 most recent keys passed to AddWalkAbleCache.
        /// GetRandomWalkAbleKeyinLifeArea samples it, and GetWalkableAround uses a random entry as
        /// a reachability anchor.
        /// </summary>
        [JsonProperty]
        List<int> WalkAbleCache = new List<int>();

        /// <summary>
        /// Not serialized; LoadSaveData recreates it empty, which is why fertility bonuses are also
        /// tracked in FertilityAddtion and re-added in AfterLoad.
        /// </summary>
        public EffectMapData Effect;
        /// <summary>
        /// Running total per key of the fertility bonus added through AddFertilityAddtion, saved so
        /// AfterLoad can add it back into the rebuilt Effect data.
        /// </summary>
        [JsonProperty]
        Dictionary<int, float> FertilityAddtion = new Dictionary<int, float>();
        [JsonProperty]
        public SnowData Snow;

        /// <summary>
        /// Reference count per key of life-area claims; a key is in the life area while its count
        /// is present. Not serialized, so after a load it holds only what AddLifeArea calls
        /// rebuild.
        /// </summary>
        Dictionary<int, int> m_mapLifeAreaCount = new Dictionary<int, int>();
        /// <summary>
        /// Plain A* grid: every cell starts at cost 1 in _Init and follows the cost changes made by
        /// AddNodeWalkCost.
        /// </summary>
        private AStarUtils Astar;
        /// <summary>
        /// Mirror of FogAstar node walkability indexed by grid key, read by CheckDatakeyWalkAbleFog
        /// without touching the A* nodes.
        /// </summary>
        bool[] m_arrWalkableFog = new bool[0];
        /// <summary>
        /// Fog-aware A* grid. With fog active each cell starts at cost 1001 and OpenFogPathNode
        /// lowers it by 1000 once revealed; AddNodeWalkCost applies the same deltas here as to
        /// Astar, so a cell's two costs differ only by that surcharge.
        /// </summary>
        private AStarUtils FogAstar;
        /// <summary>
        /// Mirror of Astar node walkability indexed by grid key, written whenever a plain-grid cost
        /// changes.
        /// </summary>
        bool[] m_arrWalkable = new bool[0];

        /// <summary>
        /// Reachability caches PathFind consults in justtouch mode, one per grid; each is cleared
        /// whenever a cell's walkable flag flips in its grid.
        /// </summary>
        public MapTouchCache pathTouchFog;
        public MapTouchCache pathTouch;

        /// <summary>
        /// Per-map flag that is stored in SL_Map; the fog checks in this class read
        /// GameMain.Instance.NoFog, not this property.
        /// </summary>
        public bool NoFog { get; private set; }

        /// <summary>
        /// Start-area keys: Draw clears fog on them, RandomBronGrid samples them, and they serve as
        /// the activity scope until the life area holds at least as many cells. RandomBronGrid
        /// needs the list to be non-empty.
        /// </summary>
        [JsonProperty]
        public List<int> BornSpace = new List<int>();
        [JsonProperty]
        public int BornCenter = -1;

        public World World { get; set; }

        [JsonProperty]
        string BiomeName;

        public AreaBase LifeArea { get; private set; }


        /// <summary>
        /// Reference counts of map-wide NPC modifiers by name. The modifier reaches player NPCs
        /// when a name's count goes from 0 to 1 and is taken off when it returns to 0.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, int> GlobleModofier = new Dictionary<string, int>();


        /// <summary>
        /// Day number on which the firecracker event last ran; saved, so the event runs at most
        /// once per day even across a reload.
        /// </summary>
        [JsonProperty]
        public int WuLongDay = 0;

        /// <summary>
        /// Shortcut to the LQ grid inside Ling; Ling must already exist, from Init or
        /// deserialization, before this is read.
        /// </summary>
        public GridManagerEx<LingMapData.LQData> GDM
        {
            get
            {
                return Ling.m_cLQ;
            }
        }

        public Map()
        {
        }

        /// <summary>
        /// Builds a new map of s by s cells and its path grids; only _Init runs here, so Init must
        /// follow to create the data layers.
        /// </summary>
        public Map(int s)
        {
            Size = s;
            _Init();
        }
        [JsonProperty]
        public int Size { get; private set; }

        BiomeDef _Biomedef;

        /// <summary>
        /// Only BiomeName is serialized, so the def is looked up from BiomenMgr on first read and
        /// cached. Setting stores the name and drops the cache, so the next read looks it up again.
        /// </summary>
        public BiomeDef Biomedef
        {
            get
            {
                if (_Biomedef == null)
                {
                    _Biomedef = BiomenMgr.Instance.GetBiomenDef(BiomeName);
                }
                return _Biomedef;
            }
            set
            {
                BiomeName = value.Name;
                _Biomedef = null;
            }
        }

        /// <summary>
        /// Not serialized, so the count starts again from zero after a load.
        /// </summary>
        int FirecrackerCount;
        /// <summary>
        /// Adds c and starts the event when an increase makes the count exactly 9 at night and the
        /// event has not run today. Example: 7 plus 2 at night triggers; 8 plus 2 jumps past 9 and
        /// does not. During loading only WuLongDay is updated and the coroutine is not started.
        /// </summary>
        public void AddFirecrackerCount(int c)
        {
            FirecrackerCount += c;
            if (c > 0 && FirecrackerCount == 9 && World.IsNight() && WuLongDay < World.DayCount)
            {
                WuLongDay = World.DayCount;
                if (!WorldMgr.Instance.IsLoading)
                {
                    GameWatch.Instance.StartMonoCoroutine(BeginWulong());
                }
                
            }
        }

        /// <summary>
        /// Coroutine run through GameWatch: spawns one lead NPC at a random map edge, waits 10
        /// world frames, then spawns count more at the same key, one per fixed update. count is 4,
        /// or 11 minus the FengShui enum value when FengShui is not phase_none; an enum value of 3
        /// gives 8.
        /// </summary>
        IEnumerator BeginWulong()
        {
           int key = GetRandomSideKey((g_emThingDir)World.RandomRange(1, 5));
           Npc npc = ThingMgr.Instance.AddNpc("NY_Zhuyao", key, World.Instance.map, Fight.g_emFightCamp.Friend);
           npc.AddSimpleActionCommand(5f, "ksLRDL", TFMgr.Get("围观"));
            float saves = World.Instance.FrameCount + 10;
            yield return new WaitUntil(() => World.Instance.FrameCount >= saves);
            int count = 4;
            if(SchoolMgr.Instance.FengShui != FengShuiScore.phase_none)
            {
                count = 11 - (int)SchoolMgr.Instance.FengShui;
            }
            for(int i=0;i<count;i++)
            {
                ThingMgr.Instance.AddNpc("NY_Jingguai", key, World.Instance.map, Fight.g_emFightCamp.Friend);
                yield return new WaitForFixedUpdate();
            }

        }

        /// <summary>
        /// Only Spread state and NoFog go into SL_Map here; the [JsonProperty] members are written
        /// separately by Json.NET because the class opts in member by member.
        /// </summary>
        public override SL_Map GetSaveData()
        {
            SL_Map rsdata = new SL_Map();

            Spread.GetSaveData(rsdata);
            rsdata.NoFog = NoFog;
            return rsdata;
        }

        /// <summary>
        /// Invalid keys count as dark unless checkvaild is false. With fog globally disabled every
        /// valid cell is treated as visible; otherwise the fog renderer decides, so
        /// MapRender.Instance.Fog must exist.
        /// </summary>
        public bool IsInDark(int key,bool checkvaild = true)
        {
            if(checkvaild && !GridMgr.Inst.KeyVaild(key))
            {
                return true;
            }

            if (!GameMain.Instance.NoFog)
            {
                return MapRender.Instance.Fog.IsInDrak(key);
            }
            return false;

        }

        /// <summary>
        /// Only the first add of a name touches NPCs, and only the player's active wisdom NPCs at
        /// that moment; later adds just raise the count. NPCs arriving afterwards get the current
        /// set through ApplyGlobleModifier.
        /// </summary>
        public void AddGlobleModifier(string name)
        {
            if (GlobleModofier.ContainsKey(name))
            {
                GlobleModofier[name]++;
            }
            else
            {
                GlobleModofier[name] = 1;

                List<Npc> npc = Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
                foreach (var n in npc)
                {
                    n.AddModifier(name, 1f, false);
                }
            }
        }


        /// <summary>
        /// Unknown names are ignored. NPCs lose the modifier only when the count reaches zero, so
        /// each AddGlobleModifier needs exactly one matching call here.
        /// </summary>
        public void RemoveGlobleModifier(string name)
        {
            if(!GlobleModofier.ContainsKey(name))
            {
                return;
            }

            GlobleModofier[name]--;
            if(GlobleModofier[name] == 0)
            {
                GlobleModofier.Remove(name);
                List<Npc> npc = Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
                foreach (var n in npc)
                {
                    n.PropertyMgr.RemoveModifier(name, false);
                }
            }
        }

        /// <summary>
        /// Gives one NPC every modifier whose count is positive, covering NPCs that were not among
        /// the active player NPCs when the name was first added.
        /// </summary>
        public void ApplyGlobleModifier(Npc npc)
        {
            foreach(var m in GlobleModofier)
            {
                if (m.Value > 0)
                {
                    npc.AddModifier(m.Key, 1f, false);
                }
            }
            
        }



        /// <summary>
        /// Advances the calendar by World.RandomRange(3, 6) years and sets a random hour, lets
        /// Terrain, Things and later AreaMgr run their own RandomKillSchool, then places one
        /// Box_Corpse_OldMan1 and World.RandomRange(3, 7) Box_Corpse_OldMan2 plants on random
        /// start-area cells.
        /// </summary>
        public void RandomKillSchool()
        {
            World.Instance.YearCount += World.RandomRange(3, 6);
            World.Instance.SetDay(World.Instance.YearDayCount, World.RandomRange(1, 23), WorldMgr.Instance.curWorld.DayCount);
            Terrain.RandomKillSchool();
            Things.RandomKillSchool();
            int pkey = RandomBronGrid();
            // Any building and plant on the chosen cell are removed first so the corpse plant is
            // the only building or plant left there; AddPlantThing can still return null, which
            // the next check covers.
            Thing t = Things.GetThingAtGrid(pkey, g_emThingType.Building);
            if (t != null)
            {
                ThingMgr.Instance.RemoveThing(t, false);
            }
            t = Things.GetThingAtGrid(pkey, g_emThingType.Plant);
            if (t != null)
            {
                ThingMgr.Instance.RemoveThing(t, false);
            }

            var p = ThingMgr.Instance.AddPlantThing(pkey, "Box_Corpse_OldMan1",this);
            if (p != null)
            {
                // Both progress values are set to their full 100 and UpdateSize(true) refreshes
                // the plant's size after the change.
                p.GrowProgress = 100f;
                p.HarvestProgress = 100f;
                p.UpdateSize(true);
            }
            int randomcount = World.RandomRange(3, 7);
            //玩家宗门里的尸体
            for (int num=0;num< randomcount; num++)
            {

                pkey = RandomBronGrid();
                t = Things.GetThingAtGrid(pkey, g_emThingType.Building);
                if (t != null)
                {
                    ThingMgr.Instance.RemoveThing(t, false);
                }
                t = Things.GetThingAtGrid(pkey, g_emThingType.Plant);
                if (t != null)
                {
                    ThingMgr.Instance.RemoveThing(t, false);
                }

                p = ThingMgr.Instance.AddPlantThing(pkey, "Box_Corpse_OldMan2", this);
                if (p != null)
                {
                    p.GrowProgress = 100f;
                    p.HarvestProgress = 100f;
                    p.UpdateSize(true);
                }
            }

            AreaMgr.Instance.RandomKillSchool();

        }

        /// <summary>
        /// Opposite default to IsInDark: when fog is off, or the renderer or its fog component is
        /// missing, every key counts as lit.
        /// </summary>
        public bool IsInLight(int key)
        {
            if (!GameMain.Instance.NoFog && MapRender.Instance!=null
                && MapRender.Instance.Fog!=null)
            {
                return MapRender.Instance.Fog.IsInLight(key);
            }
            return true;
        }

        /// <summary>
        /// Adds fertility only to visible cells with positive fertility and caps each cell's total
        /// bonus at 0.5. Example: an existing bonus of 0.3 and f = 0.4 gives c = min(0.4, 0.2) =
        /// 0.2; once a cell reaches 0.5 further calls do nothing. A negative f is below the cap and
        /// is added as given.
        /// </summary>
        public void AddFertilityAddtion(int key,float f)
        {
            if (IsInDark(key)) return;
            if (GetFertility(key) > 0)
            {
                var addv = Effect.GetEffectData(key, g_emMapEffectKind.Fertility);
                if(addv == null || addv.addv<0.5f)
                {
                    float c = Mathf.Min(f, 0.5f - (addv != null ? addv.addv:0f));
                   Effect.AddEffect(key, g_emMapEffectKind.Fertility, c);
                    if (!FertilityAddtion.ContainsKey(key))
                    {
                        FertilityAddtion[key] = c;
                    }
                    else
                    {
                        FertilityAddtion[key] += c;
                    }
                }
            }
        }

        /// <summary>
        /// Appends a key and drops the oldest once more than 25 are held, keeping a first-in
        /// first-out window of 25; a null list is recreated first.
        /// </summary>
        public void AddWalkAbleCache(int key)
        {
            if (WalkAbleCache == null)
            {
                WalkAbleCache = new List<int>();
            }
            WalkAbleCache.Add(key);
            if (WalkAbleCache.Count > 25)
            {
                WalkAbleCache.RemoveAt(0);
            }
        }
        /// <summary>
        /// Prefers the recent walkable cache; only when it is empty does it fall back to
        /// GetActivityScope, which must then be non-empty or the index throws.
        /// </summary>
        public int GetRandomWalkAbleKeyinLifeArea()
        {
            if (WalkAbleCache != null && WalkAbleCache.Count > 0)
            {
                return WalkAbleCache[World.RandomRange(0, WalkAbleCache.Count)];
            }

            List<int> a = GetActivityScope();

            return a[World.RandomRange(0, a.Count)];
        }
        public int GetRandomInLifeArea()
        {
            List<int> a = GetActivityScope();

            return a[World.RandomRange(0, a.Count)];
        }

        /// <summary>
        /// Samples the activity scope, keeping only keys at least border cells from every edge, and
        /// returns 0 when none qualify. Example: Size 100 and border 10 keep x and y from 10 to 90
        /// inclusive.
        /// </summary>
        public int GetRandomInLifeAreaSafe(int border)
        {
            List<int> group = GetActivityScope();
            int x, y;
            List<int> rs = new List<int>();
            foreach (var v in group)
            {
                GridMgr.Inst.Key2P(v, out x, out y);
                if (x < border || x > Size - border || y > Size - border || y < border)
                {
                    continue;
                }
                rs.Add(v);
            }

            if (rs.Count > 0)
            {
                return rs[World.RandomRange(0, rs.Count)];
            }

            return 0;
        }

        /// <summary>
        /// Queues a friendly arrival delay seconds from now; Step later passes it to AddJoiner with
        /// eventid 0.
        /// </summary>
        public void AddDelayJoiner(string race, int count, int level, float delay, float[] fb = null)
        {
            DelayJoiners.Add(new AddJoinerData()
            {
                Count = count,
                Race = race,
                Level = level,
                Trigger = World.TolSecond + delay,
                FB = fb,
            });
        }

        /// <summary>
        /// Queues count attackers; when due, Step calls AddEnemyAtSide once per count, each with
        /// its own random edge, so they may come from different sides.
        /// </summary>
        public void AddDelayEnemy(string race, int count, int level, float delay, g_emNpcRichLable rich, float atktime, int school = 0)
        {

            DelayJoiners.Add(new AddJoinerData()
            {
                Count = count,
                Enemy = true,
                Race = race,
                Level = level,
                Trigger = World.TolSecond + delay,
                AtkTime = atktime,
                Rich = rich,
                School = school,
            });
        }

        /// <summary>
        /// Order matters: _Init needs the deserialized Size, Effect and Things are rebuilt empty
        /// because they are not serialized, and Spread is sized before its saved data is loaded
        /// into it. Terrain, Ling and Snow come from Json.NET and are finished in AfterLoad, which
        /// must run after this.
        /// </summary>
        public override void LoadSaveData(SL_Map data)
        {
            _Init();
            GlobleEvent.Instance.RegisterEvent(g_emGlobleEventType.Fog, OnOpenFog);
            Effect = new EffectMapData(Size, Size);
            Things = new ThingsData();
            Things.Init(Size, Size);
            MapRender.Instance.Init(Biomedef, Size);
            Spread = new SpreadMapData();
            Spread.Init(Size, Size); //数组初始化，因为新旧兼容和数组尺寸新增的情况，所以要先初始化，下面再load一边
            Spread.LoadSaveData(data);
            NoFog = data.NoFog;
            // The FogOfWar component follows the global GameMain flag, not the per-map NoFog just
            // read.
            MapCamera.Instance.gameObject.GetComponent<FogOfWar>().enabled = !GameMain.Instance.NoFog;
            // Json.NET can set a serialized member to null, so a missing dictionary is replaced
            // with an empty one.
            if(GlobleModofier == null)
            {

                GlobleModofier = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Marks this map fog-free for saving and re-syncs the camera's FogOfWar component with the
        /// global flag.
        /// </summary>
        public void SetNoFog()
        {
            NoFog = true;
            MapCamera.Instance.gameObject.GetComponent<FogOfWar>().enabled = !GameMain.Instance.NoFog;
        }

        public List<int> GetAroundKey(int key, int r)
        {
            return GridMgr.Inst.GetAroundGrid(key, r);
        }

        public bool CheckKeyVaild(int key)
        {
            return GridMgr.Inst.KeyVaild(key);
        }

        /// <summary>
        /// Records an animal to return later with its name, target key and the current TolSecond;
        /// Step respawns it once at least 8400 seconds have passed.
        /// </summary>
        public void AddAnimalCall(string name, int key)
        {
            AnimalData.Add(new MapAnimalHideData()
            {
                name = name,
                key = key,
                time = World.TolSecond,
            });
        }


        /// <summary>
        /// Throws if BornSpace is empty, since indexing an empty list is out of range.
        /// </summary>
        public int RandomBronGrid()
        {
            return BornSpace[World.RandomRange(0,BornSpace.Count)];
        }

        /// <summary>
        /// A zero change returns early without touching Effect.
        /// </summary>
        public void AddBeauty(int key,float value)
        {
            if(value == 0)
            {
                return;
            }
            Effect.AddEffectBase(key, g_emMapEffectKind.Beauty, value);
        }
        public float GetBaseBeauty(int key)
        {
            return Effect.GetEffectBase(key, g_emMapEffectKind.Beauty);
        }

        /// <summary>
        /// Uses the life-area grid list once it has at least as many cells as BornSpace, else
        /// BornSpace. The live list is returned, not a copy, so callers must not modify it.
        /// </summary>
        public List<int> GetActivityScope()
        {
            if(LifeArea != null && LifeArea.m_lisGrids!=null && LifeArea.m_lisGrids.Count >= BornSpace.Count)
            {
                return LifeArea.m_lisGrids;
            }
            return BornSpace;
        }

        /// <summary>
        /// Makes the same choice as GetActivityScope but checks life-area membership through
        /// m_mapLifeAreaCount instead of scanning the area's list.
        /// </summary>
        public bool IsInActivityScope(int key)
        {
            if (LifeArea != null && LifeArea.m_lisGrids != null && LifeArea.m_lisGrids.Count >= BornSpace.Count)
            {
                return m_mapLifeAreaCount.ContainsKey(key);
            }
            return BornSpace.Contains(key);
        }

        /// <summary>
        /// Builds both A* grids and walkable mirrors for the current Size and registers the
        /// SpreadChange handler that Destroy removes. Both the Size constructor and LoadSaveData
        /// call this, so Size must be set first.
        /// </summary>
        void _Init()
        {
            m_arrWalkableFog = new bool[Size * Size];
            m_arrWalkable = new bool[Size * Size];
            pathTouchFog = new MapTouchCache(Size, true);
            pathTouch = new MapTouchCache(Size, false);
            Astar = new AStarUtils(Size, Size, false);
            {
                for (int i = 0; i < Size; ++i)
                {
                    for (int j = 0; j < Size; ++j)
                    {
                        var unit = new AStarUnit();
                        unit.SetCost(1);
                        Astar.GetNode(i, j).AddUnit(unit);
                        // The mirror arrays are indexed by GridMgr keys, so GridMgr.P2Key must map
                        // every (i, j) here into 0 to Size*Size-1.
                        m_arrWalkable[GridMgr.Inst.P2Key(i, j)] = true;
                    }
                }
            }

            FogAstar = new AStarUtils(Size, Size, false);
            {
                for (int i = 0; i < Size; ++i)
                {
                    for (int j = 0; j < Size; ++j)
                    {
                        var unit = new AStarUnit();
                        // With fog active every fog-grid cell starts at 1001 and is unwalkable in
                        // the mirror; OpenFogPathNode later subtracts 1000 from a revealed cell,
                        // bringing an untouched one back to 1.
                        if (GameMain.Instance.NoFog)
                        {
                            unit.SetCost(1);
                            FogAstar.GetNode(i, j).AddUnit(unit);
                            m_arrWalkableFog[GridMgr.Inst.P2Key(i, j)] = true;
                        }
                        else
                        {
                            unit.SetCost(1001);
                            FogAstar.GetNode(i, j).AddUnit(unit);
                            m_arrWalkableFog[GridMgr.Inst.P2Key(i, j)] = false;
                        }
                    }
                }
            }

            EventMgr.Instance.RegisterEvent(g_emEvent.SpreadChange, OnSpreadChange);    // 注册火势变化事件

        }

        /// <summary>
        /// TryGetValue leaves v at 0 when the property was never set, so unset properties read as
        /// 0.
        /// </summary>
        public float GetMapProperty(g_emMapProperty name)
        {
            float v = 0;
            MapProperty.TryGetValue((int)name, out v);
            return v;
        }


        public void SetMapProperty(g_emMapProperty name,float v)
        {
            MapProperty[(int)name] = v;

        }
        /// <summary>
        /// Adds to an existing value or creates it, so a first add of 5 stores 5 and a second add
        /// of 5 stores 10.
        /// </summary>
        public void AddMapProperty(g_emMapProperty name, float v)
        {
            if (MapProperty.ContainsKey((int)name))
            {
                MapProperty[(int)name] += v;
            }
            else
            {
                MapProperty[(int)name] = v;
            }
        }
        public bool KeyVaild(int key)
        {
            return GridMgr.Inst.KeyVaild(key);
        }


        /// <summary>
        /// Handles the global Fog event by passing the first event argument to OpenFogPathNode as a
        /// key.
        /// </summary>
        void OnOpenFog(object[] objs)
        {
            int x = (int)objs[0];
            int y = (int)objs[1];
            OpenFogPathNode(x);
        }

        /// <summary>
        /// Creates every data layer for a fresh map at Size by Size and prepares the renderer; Draw
        /// reads Terrain, so this must run before it.
        /// </summary>
        public void Init(BiomeDef biomedef)
        {
            GlobleEvent.Instance.RegisterEvent(g_emGlobleEventType.Fog, OnOpenFog);
            
            Biomedef = biomedef;
            Effect = new EffectMapData(Size, Size);
            Terrain = new TerrainData();
            Terrain.Init(Size, Size);
            Things = new ThingsData();
            Things.Init(Size, Size);
            Ling = new LingMapData();
            Ling.Init(Size, Size);
            Snow = new SnowData();
            Snow.Init(Size, Size);
            Spread = new SpreadMapData();
            Spread.Init(Size, Size);
            MapRender.Instance.Init(Biomedef, Size);
        }


        /// <summary>
        /// Acts only on fire changes with a positive value inside the activity scope: queues an
        /// OutFire command at that key and posts a message through whichever message system is in
        /// use.
        /// </summary>
        void OnSpreadChange(Thing t, object[] objs)
        {
            g_emSpreadKind k = (g_emSpreadKind)objs[0];   //哪种变化
            int key = (int)objs[1];                       //变化位置
            int value = (int)objs[2];                     //变化值
            if (k == g_emSpreadKind.Fire)
            {
                if (value > 0 && IsInActivityScope(key))
                {
                    CommandMgr.Instance.AddSingleCMD("OutFire", key);
                    if (value >= 1)
                    {
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(34, null, null, key);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(8, null, null, -1, key, 0);
                        }

                    }
                }

            }
        }


        /// <summary>
        /// Counts claims per key so the same cell can be added by several sources. A key's first
        /// claim, when room is set and the game is not loading, lights the fog at that cell. The
        /// first call ever creates LifeArea from the key; every later call adds the key to it,
        /// whether or not the key was already counted.
        /// </summary>
        public void AddLifeArea(int key,bool room = false)
        {
            if (!m_mapLifeAreaCount.ContainsKey(key))
            {
                m_mapLifeAreaCount[key] = 1;

                if (room && !WorldMgr.Instance.IsLoading)
                {
                    int x, y;
                    GridMgr.Inst.Key2P(key, out x, out y);
                    MapRender.Instance.Fog.Lightfog(x, y);
                }
            }
            else
            {
                m_mapLifeAreaCount[key]++;
            }
            if (LifeArea == null)
            {
                LifeArea = AreaMgr.Instance.CreateArea(AreaDef.g_staArea_Life, key,this);
            }
            else
            {
                LifeArea.AddGrid(key);
            }

        }

        /// <summary>
        /// Must follow a matching AddLifeArea for the same key, since the dictionary indexer throws
        /// on an unknown key. Only when the count reaches zero is the grid removed from LifeArea
        /// and, for rooms, the fog unlit; unlike AddLifeArea this does not check IsLoading.
        /// </summary>
        public void RemoveLifeArea(int key,bool room = false)
        {
            m_mapLifeAreaCount[key]--;
            if (m_mapLifeAreaCount[key] == 0)
            {
                LifeArea.RemoveGrid(key);
                m_mapLifeAreaCount.Remove(key);

                if(room)
                {
                    int x, y;
                    GridMgr.Inst.Key2P(key, out x, out y);
                    MapRender.Instance.Fog.UnLightfog(x, y);
                }
            }
        }

        public void AfterInit()
        {
        }

        /// <summary>
        /// True for valid keys whose fog-grid cost is at most 101. Example with fog active: an
        /// unrevealed cell at 1001 fails, a revealed one at 1 passes. With fog globally off
        /// GetNodeWalkCost reads the plain grid instead.
        /// </summary>
        public bool CheckDropWater(int key)
        {
            if (!GridMgr.Inst.KeyVaild(key))
            {
                return false;
            }

            return GetNodeWalkCost(key, true) <= 101;
        }

        /// <summary>
        /// Finishes a load after LoadSaveData: re-adds saved fertility bonuses into the rebuilt
        /// Effect and, with fog globally off, adds cost-1 units to every fog-grid node and marks
        /// all cells walkable in the fog mirror. The fog touch cache is cleared because fog
        /// walkability may have changed.
        /// </summary>
        public void AfterLoad()
        {
            Snow.LoadInit(Size,Size);
            Terrain.AfterLoad();
            Ling.AfterLoad();
            if (FertilityAddtion != null)
            {
                foreach(var v in FertilityAddtion)
                {
                    Effect.AddEffect(v.Key, g_emMapEffectKind.Fertility, v.Value);
                }
            }
            if (GameMain.Instance.NoFog)
            {
                for (int i = 0; i < Size; ++i)
                {
                    for (int j = 0; j < Size; ++j)
                    {
                        var unit = new AStarUnit();
                        unit.SetCost(1);
                        FogAstar.GetNode(i, j).AddUnit(unit);
                        m_arrWalkableFog[GridMgr.Inst.P2Key(i, j)] = true;
                    }
                }
            }
            pathTouchFog.Clear();
        }
        /// <summary>
        /// Per-tick update: advances both touch caches, updates part of the LQ grid, steps snow and
        /// spread, may bring back one recorded animal, and releases due arrivals.
        /// </summary>
        public void Step(float dt)
        {
            if (pathTouch != null) pathTouch.Step(dt);
            if (pathTouchFog != null) pathTouchFog.Step(dt);
            // Amount passed to Ling.UpdateLQ, scaled with the grid size. Example: GridCount 40000
            // gives 40000 / 16 / 30 = 83.3, rounded up to 84.
            int c = Mathf.CeilToInt(GridMgr.Inst.GridCount / 16f / 30f);
            Ling.UpdateLQ(dt, c);
            Snow.Step(dt);
            Spread.Step(dt);
            // Roughly a 0.1% chance per tick outside winter, and only for the newest record once
            // 8400 seconds have passed since it was made. The first cell within 5 of a random edge
            // key that has a plain-grid path to the recorded key gets the NPC, whose BornGrid is
            // set to that key; the record is removed and returning false stops the scan so one
            // animal spawns.
            if(AnimalData.Count>0)
            {
                if (XiaWorld.World.RandomRate(0.001f) && World.Weather.GetSeason() != g_emSeason.Winter)
                {
                    MapAnimalHideData data = AnimalData.Last();
                    if (((XiaWorld.World.Instance.TolSecond - data.time))>(8400))
                    {
                        int sidekey = GetRandomSideKey((g_emThingDir)World.RandomRange(1, 5));

                        GridMgr.Inst.DoAroundKey(sidekey, 5, (index, key) =>
                         {
                             if (CheckPath(key, data.key, g_emPathEndMode.OnPos, false, false) > 0)
                             {

                                 Npc npc = ThingMgr.Instance.AddNpc(data.name, key, this, Fight.g_emFightCamp.Enemy);
                                 npc.BornGrid = data.key;
                                 AnimalData.RemoveAt(AnimalData.Count - 1);
                                 return false;
                             }
                             return true;
                         });
                    }
                }
            }

            // Friendly entries raise game event 10005 and go through AddJoiner; enemy entries
            // raise 10017 and call AddEnemyAtSide once per Count. Due entries are removed after
            // the loop.
            foreach (var v in DelayJoiners)
            {
                if (World.TolSecond >= v.Trigger)
                {
                    if (!v.Enemy)
                    {
                        GameEventMgr.Instance.TriggerEvent(10005);
                        AddJoiner(v.Race, v.Count, v.Level, 0, v.FB);
                    }
                    else
                    {
                        GameEventMgr.Instance.TriggerEvent(10017); //敌人来袭
                        for (int i = 0; i < v.Count; i++)
                        {
                            AddEnemyAtSide(v.Race, (g_emThingDir)World.RandomRange(1, 5), v.Level, v.Rich, 0, v.AtkTime, 0, v.School);
                        }
                    }

                    lisremove.Add(v);
                }
            }
            foreach (var v in lisremove)
            {
                DelayJoiners.Remove(v);
            }
            lisremove.Clear();
        }

        /// <summary>
        /// Configures the fog renderer for a Size by Size map with time taken from World.TolSecond
        /// and leaves it disabled, draws the terrain, then clears fog on every start-area cell.
        /// Example: Size 100 gives a mapOffset of 49.5 on both axes.
        /// </summary>
        public void Draw()
        {
            MapRender.Instance.Fog.bSendMessage = true;
            MapRender.Instance.Fog.mapSize = Size;
            MapRender.Instance.Fog.mapResolution = new FoW.Vector2i(Size, Size);
            MapRender.Instance.Fog.mapOffset = new Vector2(Size * 0.5f - 0.5f, Size * 0.5f - 0.5f);
            MapRender.Instance.Fog.Reinitialize();
            MapRender.Instance.Fog.FuncGetTime = () => { return World.TolSecond; };
            MapRender.Instance.Fog.FreezeTime = 1800;
            MapRender.Instance.Fog.enabled = false;
            MapRender.Instance.DrawTerrain(this, Terrain);

            int x;
            int y;
            foreach (var v in BornSpace)
            {
                GridMgr.Inst.Key2P(v, out x, out y);
                MapRender.Instance.Fog.Unfog(x, y);
            }
        }

        public void ClearDraw()
        {

        }

        public void Render(float dt)
        {

        }
        /// <summary>
        /// Undoes the two event registrations from _Init and from Init or LoadSaveData; without it
        /// the handlers stay registered to a map that is no longer used.
        /// </summary>
        public void Destroy()
        {
            Snow.Destroy();
            GlobleEvent.Instance.RemoveEvent(g_emGlobleEventType.Fog, OnOpenFog);
            EventMgr.Instance.RemoveEvent(g_emEvent.SpreadChange, OnSpreadChange);
        }

        public int GetFreeKey(int key, int r, bool noself = false)
        {
            return Things.GetFreeGird(key, r, noself);
        }

        /// <summary>
        /// Reveals one fog-grid cell for pathfinding. node.UserData marks cells already opened, so
        /// repeated Fog events never subtract 1000 twice. When lowering the cost flips walkability,
        /// the mirror is updated and the fog touch cache cleared; any exception is logged with the
        /// key instead of propagating.
        /// </summary>
        public void OpenFogPathNode(int key)
        {
            if (!GridMgr.Inst.KeyVaild(key))
            {
                return;
            }
            try
            {
                AStarNode node = FogAstar.GetNode(key);
                if (node.UserData)
                {
                    return;
                }
                node.UserData = true;
                IAStarUnit unit = node.GetUnit(0);
                bool before = node.walkable;
                unit.SetCost(unit.Cost - 1000);
                node.AddUnit(unit);
                m_arrWalkableFog[key] = node.walkable;
                if (node.walkable != before)
                {
                    pathTouchFog.Clear();
                }

            }
            catch (Exception e)
            {
                KLog.Err(key + "\n" + e.ToString());
            }

        }


        /// <summary>
        /// Reads the plain grid's cost unless isfog is set and fog is globally active, in which
        /// case the fog grid's cost is returned.
        /// </summary>
        public int GetNodeWalkCost(int key, bool isfog = false)
        {
            if (!isfog || GameMain.Instance.NoFog)
            {
                IAStarUnit unit = Astar.GetNode(key).GetUnit(0);
                return unit.Cost;
            }
            else if (isfog)
            {
                IAStarUnit unit = FogAstar.GetNode(key).GetUnit(0);
                return unit.Cost;
            }
            return 0;
        }

        /// <summary>
        /// Adds value to a cell's cost in both grids. Example with fog active and the cell
        /// unrevealed: +50 makes the plain cost 51 and the fog cost 1051, and revealing it later
        /// leaves 51 in both. A plain cost of 30 or more draws the stone obstacle tile, otherwise
        /// the tile is cleared; each touch cache is cleared only when its grid's walkable flag
        /// flips.
        /// </summary>
        public void AddNodeWalkCost(int key, int value)
        {
            AStarNode node = Astar.GetNode(key);
            bool before = node.walkable;
            IAStarUnit unit = node.GetUnit(0);
            unit.SetCost(unit.Cost + value);
            node.AddUnit(unit);
            m_arrWalkable[key] = node.walkable;

            if (node.walkable != before && pathTouch != null)
            {
                pathTouch.Clear();
            }

            if (unit.Cost>=30)
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PathObs, key, 0, (int)g_emTilePathObsKind.Stone, g_emThingDir.Down);
            }
            else
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PathObs, key, 0, (int)g_emTilePathObsKind.None, g_emThingDir.Down);                
            }


            AStarNode fnode = FogAstar.GetNode(key);
            bool fbefore = fnode.walkable;
            unit = fnode.GetUnit(0);
            unit.SetCost(unit.Cost + value);
            fnode.AddUnit(unit);
            m_arrWalkableFog[key] = fnode.walkable;
            if (fnode.walkable != fbefore && pathTouchFog != null)
            {
                pathTouchFog.Clear();
            }
        }


        /// <summary>
        /// Searches from the NPC's key and takes the FindGridPath branch when the NPC has
        /// FLAG_FREEPATH.
        /// </summary>
        public List<int> PathFind(Npc npc, int tkey, bool justtouch = false, bool fogpath = false, Func<int, int, bool> StopFun = null, bool floyd = false)
        {
            return PathFind(npc.Key, tkey, justtouch, fogpath, StopFun, floyd, npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FREEPATH)
            );
        }

        /// <summary>
        /// Returns null when no path exists. With justtouch and a cache present it only asks the
        /// touch cache and returns the shared pathtouhrs list as a non-null marker. Otherwise both
        /// ends must be walkable in the chosen grid; a full search uses FindGridPathEx plus Floyd
        /// smoothing when floyd is set and not loading, while free or justtouch searches use
        /// FindGridPath.
        /// </summary>
        public List<int> PathFind(int okey, int tkey, bool justtouch = false, bool fogpath = false, Func<int, int, bool> StopFun = null, bool floyd = false,bool free = false)
        {
            if (GameMain.Instance.NoFog)
            {
                fogpath = false;
            }
            if (justtouch)
            {
                if (fogpath && pathTouchFog!=null)
                {
                    if (pathTouchFog.CheckPathable(okey, tkey))
                    {
                        return pathtouhrs;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (!fogpath && pathTouch != null)
                {
                    if (pathTouch.CheckPathable(okey, tkey))
                    {
                        return pathtouhrs;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            AStarUtils astar = Astar;
            if (fogpath)
            {
                astar = FogAstar;
            }
            AStarNode node = astar.GetNode(okey);
            AStarNode tnode = astar.GetNode(tkey);
            if (node == null || tnode == null || !node.walkable || !tnode.walkable)
            {
                return null;
            }

            List<int> path = null;
            if (!free && !justtouch)
            {
                path = astar.FindGridPathEx(node, tnode, justtouch, StopFun);
                if (!justtouch && floyd && !WorldMgr.Instance.IsLoading)
                {
                    path = FloydFix.Floyd(path, astar);
                }
            }
            else
            {
                path = astar.FindGridPath(node, tnode, justtouch, StopFun);
            }

            return path;
        }

        /// <summary>
        /// Number of neighbour links of the cell in the plain grid, regardless of fog.
        /// </summary>
        public int CheckKeyLinkCount(int key)
        {
            AStarNode node = Astar.GetNode(key);
            return node.links.Count;
        }
        // 是否能到那个格子, 地图对格子的描述，见 AStarUtils
        public int CheckPath(Thing t, int tkey, g_emPathEndMode mode = g_emPathEndMode.OnPos, bool nearest = true, bool fogpath = true)
        {
            // NPCs go through the NPC overload so the flying and in-building cases apply; other
            // things search from their own key.
            if (t.ThingType == g_emThingType.Npc)
            {
                return CheckPath(t as Npc, tkey, mode, nearest, fogpath);
            }
            else
            {
                return CheckPath(t.Key, tkey, mode, nearest, fogpath);
            }

        }

        /// <summary>
        /// Returns 0 for no path, otherwise the reachable key. A flying NPC outside rooms skips
        /// pathing and only checks the target: an unwalkable target fails for OnPos and
        /// Immediately, and other modes get a walkable cell within 1 other than the target. An NPC
        /// inside a building searches from LastWalkable.
        /// </summary>
        public int CheckPath(Npc npc, int tkey, g_emPathEndMode mode = g_emPathEndMode.OnPos, bool nearest = true, bool fogpath = true)
        {
            if (tkey <= 0) return 0;
            if (GameMain.Instance.NoFog)
            {
                fogpath = false;
            }
            if (npc.CanFly && npc.AtRoom == null)
            {
                var n = CheckGridWalkAble(tkey, fogpath);
                if (!n)  
                {
                    if (mode == g_emPathEndMode.OnPos || mode ==g_emPathEndMode.Immediately)
                    {
                        return 0;
                    }
                    return npc.map.GetWalkableAround(tkey, 1, true);
                } 
                return tkey;
            }
            else
            {
                if(npc.InBuilding!=null)
                {

                    return CheckPath(npc.LastWalkable, tkey, mode, nearest, fogpath);
                }else
                {

                    return CheckPath(npc.Key, tkey, mode, nearest, fogpath);
                }

            }
        }


        /// <summary>
        /// Returns 0 on failure, okey when start and goal are the same, else the goal or the chosen
        /// touch cell. OnPos needs a walkable target node with at least one link that is reachable.
        /// Touch modes try the four direct neighbours, plus the target for Touch, then
        /// GetSideNeighbor; AroundTouchOnly goes straight to that second set. Any other mode
        /// returns 0.
        /// </summary>
        public int CheckPath(int okey, int tkey, g_emPathEndMode mode = g_emPathEndMode.OnPos, bool nearest = true, bool fogpath = true)
        {

            if (GameMain.Instance.NoFog)
            {
                fogpath = false;
            }
            if(!GridMgr.Inst.KeyVaild(tkey) || !GridMgr.Inst.KeyVaild(okey))
            {
                return 0;
            }
            if(okey == tkey)
            {
                return okey;
            }
            arounds.Clear();
            AStarUtils astar = Astar;
            if (fogpath)
            {
                astar = FogAstar;
            }
            if (mode == g_emPathEndMode.OnPos)  //原地
            {
                AStarNode tnode = astar.GetNode(tkey);
                if (tnode == null || tnode.links.Count == 0 || !tnode.walkable)
                {
                    return 0;
                }
                else
                {
                    List<int> path = PathFind(okey, tkey, true, fogpath);
                    if (path != null)
                    {
                        return tkey;
                    }
                }
                return 0;
            }
            else if (mode == g_emPathEndMode.Touch || mode == g_emPathEndMode.TouchOnly || mode == g_emPathEndMode.AroundTouchOnly)//接触
            {
                float mindis = float.MaxValue;
                int rs = 0;
                if (mode != g_emPathEndMode.AroundTouchOnly)
                {
                    arounds.AddRange(GridMgr.Inst.GetFourWay(tkey));
                    if(mode == g_emPathEndMode.Touch)
                    {
                        arounds.Add(tkey);
                    }
                    for (int i = 0; i < arounds.Count; ++i)
                    {
                        if (mode == g_emPathEndMode.TouchOnly && arounds[i] == tkey)
                        {
                            continue;
                        }
                        // Reachability goes through PathFind in justtouch mode, so the touch cache
                        // answers when it exists.
                        List<int> path = PathFind(okey, arounds[i], true, fogpath);
                        if (path != null)
                        {
                            // Without nearest, or when the candidate is the start cell itself, the
                            // first reachable candidate is returned immediately.
                            if (!nearest || arounds[i] == okey)
                            {
                               return arounds[i];
                            }

                            // Candidates are scored as squared distance plus plain-grid cost,
                            // times MoveLock + 1, and the lowest wins. Example: distance 4, cost 1
                            // and MoveLock 2 score (4 + 1) * 3 = 15.
                            var dis = GridMgr.Inst.sqrDistance(okey, arounds[i]);
                            dis += GetNodeWalkCost(arounds[i]);
                            dis *=(int)Effect.GetEffect(arounds[i], g_emMapEffectKind.MoveLock,0f) + 1;
                            if (dis < mindis)
                            {
                                rs = arounds[i];
                                mindis = dis;
                            }
                        }
                    }
                }
                // The side-neighbour set is searched only when no four-way candidate was
                // reachable; here the target itself is skipped for both TouchOnly and
                // AroundTouchOnly.
                if(rs == 0)
                {
                    arounds = GridMgr.Inst.GetSideNeighbor(tkey);
                    for (int i = 0; i < arounds.Count; ++i)
                    {
                        if ((mode == g_emPathEndMode.TouchOnly || mode == g_emPathEndMode.AroundTouchOnly) && arounds[i] == tkey)
                        {
                            continue;
                        }
                        List<int> path = PathFind(okey, arounds[i], true, fogpath);
                        if (path != null)
                        {
                            if (!nearest || arounds[i] == okey)
                            {
                                return arounds[i];
                            }

                            var dis = GridMgr.Inst.sqrDistance(okey, arounds[i]);
                            dis += GetNodeWalkCost(arounds[i]);
                            dis *= (int)Effect.GetEffect(arounds[i], g_emMapEffectKind.MoveLock,0f) + 1;
                            if (dis < mindis)
                            {
                                rs = arounds[i];
                                mindis = dis;
                            }
                        }
                    }
                }
                
                return rs;

            }
            return 0;
        }

        public bool CheckGridWalkAble(int key, bool fogpath = false)
        {
            if (GameMain.Instance.NoFog)
            {
                fogpath = false;
            }
            var astarUtils = Astar;
            if (fogpath)
            {
                astarUtils = FogAstar;
            }
            // A null node counts as not walkable.
            var gridNode = astarUtils.GetNode(key);
            if (gridNode == null)
            {
                return false;
            }
      
            return gridNode.walkable;
           
        }

        /// <summary>
        /// Plain array reads with no bounds check; keys must lie in 0 to Size*Size-1. The value is
        /// whatever the last cost change wrote into the mirror.
        /// </summary>
        public bool CheckDatakeyWalkAbleFog(int key)
        {
            return m_arrWalkableFog[key];
        }

        public bool CheckDatakeyWalkAble(int key)
        {
            return m_arrWalkable[key];
        }

        /// <summary>
        /// Finds a cell within 5 of tkey, other than tkey, that is walkable in the plain grid and
        /// reachable from okey. The first such cell with no MoveLock effect is returned at once;
        /// otherwise candidates are scored like CheckPath's touch modes and the lowest wins.
        /// Returns 0 if none qualify.
        /// </summary>
        public int GetWalkAbleTouchGrid(int okey,int tkey, bool fogfind = true)
        {
            float mindis = float.MaxValue;
            int rs = 0;

            GridMgr.Inst.DoAroundKey(tkey, 5, (index, key) => {
                if (key == tkey || !GridMgr.Inst.KeyVaild(key) || !CheckGridWalkAble(key, false))
                {
                    return true;
                }

                if (CheckPath(okey, key, g_emPathEndMode.OnPos, false, fogfind) <= 0)
                {
                    return true;
                }
                var dis = GridMgr.Inst.sqrDistance(okey, key);
                dis += GetNodeWalkCost(key);
                var t = Effect.GetEffect(key, g_emMapEffectKind.MoveLock,0f);
                if(t == 0)
                {
                    rs = key;
                    return false;
                }
                dis *= (int)t + 1;
                if (dis < mindis)
                {
                    rs = key;
                    mindis = dis;
                }
                return true;
            });
            return rs;
        }

        /// <summary>
        /// Collects cells from the DoAroundKey scan of okey whose callback index is at least begin,
        /// optionally only walkable ones, and returns one at random, or def when none qualify.
        /// Example: br = 1 gives begin = 3 * 3 - 1 = 8, so indices 0 to 7 are skipped, and r = 2 is
        /// widened to 3.
        /// </summary>
        public int GetRandomGrid(int okey,int r,int br = 0,bool walkable = false,int def = 0)
        {
            int begin = ((2*br + 1)*(2*br + 1))-1;
            if (r != 0) r += br;
            List<int> rss = new List<int>();
            GridMgr.Inst.DoAroundKey(okey, r, (i, node) => {
                if (i < begin) return true;
                if (!walkable || CheckGridWalkAble(node))
                {
                    rss.Add(node);
                }
                return true;
            });
            if (rss.Count == 0) return def;
            return rss[World.RandomRange(0,rss.Count)];
        }

        /// <summary>
        /// Returns okey itself when walkable and noself is false. Otherwise the first cell in scan
        /// order past the br core that passes Con, is walkable, and, when WalkAbleCache is
        /// non-empty, has a plain-grid path to a random cached key. Returns 0 when nothing
        /// qualifies.
        /// </summary>
        public int GetWalkableAround(int okey,int r = 3,bool noself = false,int br=0,Func<int,bool> Con = null)
        {
            if(!noself && CheckGridWalkAble(okey))
            {
                return okey;
            }

            int begin = ((2 * br + 1) * (2 * br + 1)) - 1;
            if (r != 0) r += br;

            int rs = 0;
            GridMgr.Inst.DoAroundKey(okey, r, (i, node) => {
                if (i < begin) return true;
                if (noself && node == okey) return true;
                if (Con != null && !Con(node)) return true;
                if (CheckGridWalkAble(node))
                {
                    if (WalkAbleCache == null || WalkAbleCache.Count == 0 || CheckPath(node, WalkAbleCache[World.RandomRange(0,WalkAbleCache.Count)], g_emPathEndMode.OnPos, false, false) >0)
                    {
                        rs = node;
                        return false;
                    }
                }
                return true;
            });

            return rs;
        }

        /// <summary>
        /// Base weather temperature plus the TempAddV property; a positive base is never pushed
        /// below 0. Example: base 5 and TempAddV -8 give 0, while base -2 gives -10.
        /// </summary>
        public float GetGlobleTemperature()
        {
            var v = World.Weather.GetBaseTemperature();
            bool plus = v > 0;
            v += GetMapProperty(g_emMapProperty.TempAddV);
            if (plus)
            {
                v = Mathf.Max(0, v);
            }
            return v;
        }

        /// <summary>
        /// Rooms return their own temperature. Elsewhere the Tempture effect applies over the
        /// weather base; water cells get +1.5 when DayHour is above 14 and below 23, and -1.5 when
        /// above 5 and up to 14 without a positive value crossing below 0. TempAddV then follows
        /// the same positive-floor rule and the result is floored at -273.
        /// </summary>
        public float GetTemperature(int key)
        {
            AreaRoom room = AreaMgr.Instance.CheckArea(key, AreaDef.g_staArea_room) as AreaRoom;
            if (room != null)
            {
                return room.Temperature;
            }
            var v = Effect.GetEffect(key, g_emMapEffectKind.Tempture, World.Weather.GetBaseTemperature());
            if (Terrain.GetTerrain(key).IsWater)
            {
                if (World.DayHour > 14 && World.DayHour < 23)
                {
                    v += 1.5f;
                }
                else if (World.DayHour < 23 && World.DayHour > 5)
                {
                    if (v > 0)
                    {
                        v = Mathf.Max(0, v - 1.5f);
                    }
                    else
                    {
                        v -= 1.5f;

                    }
                }
            }
            bool plus = v > 0;
            v += GetMapProperty(g_emMapProperty.TempAddV);
            if(plus)
            {
                v = Mathf.Max(0, v);
            }
            return  Mathf.Max(-273f,v);
        }

        /// <summary>
        /// Returns 0 when there are no hot points.
        /// </summary>
        public int GetRandomHotPoint()
        {
            if(HotFreePoints.Count == 0)
            {
                return 0;
            }

            return HotFreePoints[World.RandomRange(0, HotFreePoints.Count)];
        }

        public bool IsHotPoint(int key)
        {
            return HotFreePoints.Contains(key);
        }

        public void AddHotFreePoint(int key)
        {
            HotFreePoints.Add(key);
        }
        public void RemoveHotFreePoint(int key)
        {
            HotFreePoints.RemoveAll(v => v == key);
        }

        /// <summary>
        /// Scratch list for CheckPath, cleared at the start of each call.
        /// </summary>
        List<int> arounds = new List<int>();

        /// <summary>
        /// Spends a power budget, rolled from the GameDefine.mapPowerLevel2Data row for powerlevel
        /// (clamped to the table) or replaced by pp when positive. Each pick takes the highest
        /// level up to data[2] whose GetNpcGongPower fits the remaining budget, with a 30% chance
        /// to roll between data[2] - 2 and that level instead, and subtracts its cost. The loop
        /// ends when the budget falls below the cost of level data[2] - 2, floored at 0.
        /// </summary>
        public List<Npc> CallEnemies(string race, int powerlevel, g_emNpcRichLable lable,bool makerelation = true,int pp = 0)
        {

            powerlevel = Mathf.Clamp(powerlevel, 0, GameDefine.mapPowerLevel2Data.Count - 1);
            int[] data = GameDefine.mapPowerLevel2Data[powerlevel];

            int allpower = World.RandomRange(data[0], data[1]);
            if (pp > 0)
            {
                allpower = pp;
            }
            int leastLevel = Mathf.Max(0, data[2] - 2);
            List<Npc> rs = new List<Npc>();

            // A count drawn with RandomRange(1, data[3] + 1) limits how many NPCs of level 1 or
            // more get the extra treatment: a dan from data[4], a data[5] / 100 factor passed to
            // CallNpc, and, when data[6] > 0, a max-ling bonus of Age * data[6] with ling refilled
            // to 75–100% of max, scaled by FightDifficultCoefficient.
            int zhengjue = data[3];
            if (zhengjue > 0) zhengjue = World.RandomRange(1, zhengjue + 1);

            while (allpower >= GameDefine.GetNpcGongPower(leastLevel))
            {
                int level = data[2];
                while (GameDefine.GetNpcGongPower(level) > allpower)
                {
                    --level;
                }
                if (level > 0 && World.RandomRate(0.3f))
                {
                    level = World.RandomRange(leastLevel, level + 1);
                }
                allpower -= GameDefine.GetNpcGongPower(level);
                int dan = 0;
                bool isdis = false;
                if (zhengjue > 0)
                {
                    if (level >= 1)
                    {
                        --zhengjue;
                        if (data[4] > 0)
                        {
                            dan = World.RandomRange(1, data[4]);
                        }

                        isdis = true;
                    }
                }

                Npc npc = ThingMgr.Instance.CallNpc(race, lable, level, dan, isdis ? data[5] / 100.0f : 0f);
                npc.PropertyMgr.MoodData.RemoveMoodByGroup("BecomeDisciple");
                // Ages each NPC by a random amount up to two thirds of its remaining lifespan
                // minus one. Example: MaxAge 100 and Age 40 allow up to 59 / 3 * 2, about 39.3
                // years.
                if (npc.MaxAge - npc.Age - 1 > 0)
                {
                    npc.PropertyMgr.AddAge(World.RandomRange(0f, (npc.MaxAge - npc.Age - 1) / 3f*2));
                }

                if (level > 0 && data[6] > 0 && isdis)
                {
                    npc.PropertyMgr.ModifierProperty("NpcLingMaxValue", 0f, 0f, npc.Age * data[6]);
                    npc.AddLing(-npc.LingV); //清空灵气
                    npc.AddLing(npc.MaxLing * World.RandomRange(0.75f, 1f)* GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient);
                }
 
                rs.Add(npc);
            }

            // For wisdom races each NPC in the group has relations made with the rest through
            // MakeRelation by its index.
            if(makerelation && NpcMgr.Instance.GetRaceDef(race).RaceType == g_emNpcRaceType.Wisdom)
            {
                var a = rs.ToArray();
                for(int i=0;i< a.Length; i++)
                {
                    NpcRandomMechine.MakeRelation(i, a, false); 
                }
                
            }

            return rs;
        }
        /// <summary>
        /// Picks a key on one map edge at a random offset between 30% and 60% of the grid size
        /// along that edge. Example: size 200 gives offsets from 60 up to about 120, and Left
        /// yields the key at (0, offset). None picks a random side; a direction outside the four
        /// cases returns 0.
        /// </summary>
        public int GetRandomSideKey(g_emThingDir dir)
        {
            int orikey = 0;
            int offsetvalue = World.RandomRange((int)(GridMgr.Inst.Size * 0.3f), (int)(GridMgr.Inst.Size * 0.6f));
            if (dir == g_emThingDir.None)
            {
                dir = (g_emThingDir)World.RandomRange(1, 5);
            }
            switch (dir)
            {
                case g_emThingDir.Left:
                    orikey = GridMgr.Inst.P2Key(0, offsetvalue);
                    break;
                case g_emThingDir.Right:
                    orikey = GridMgr.Inst.P2Key(GridMgr.Inst.Size - 1, offsetvalue);
                    break;
                case g_emThingDir.Down:
                    orikey = GridMgr.Inst.P2Key(offsetvalue, 0);
                    break;
                case g_emThingDir.Up:
                    orikey = GridMgr.Inst.P2Key(offsetvalue, GridMgr.Inst.Size - 1);
                    break;
            }
            
            return orikey;
        }
        /// <summary>
        /// Spawns count wandering NPCs that wait for help, but only while the player has an active
        /// wisdom NPC. Each is equipped with a rich label rolled from 4 when helptype is 11, else
        /// from 0, placed near a random edge, starts JobWaitHelp with helptype, bnt and eventid,
        /// and has food, water and rest lowered.
        /// </summary>
        public void AddWalker(string race, int count, string bnt,int helptype = 1, int eventid = 0,string addparam = null,int glevel = 0,int school = 0)
        {
            List<Npc> pNpcs = Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            if (pNpcs == null || pNpcs.Count == 0) return;
            int npckey = pNpcs[0].Key;       
            for (int num = 0; num < count; num++)
            {
                Npc npc = null ;

                // At the rate from ThinkReincarnateRate(0.001f) the walker reuses a stored
                // reincarnation's sex and names; when the roll fails or no data is returned a
                // fresh random NPC is made.
                if(World.RandomRate(NpcMgr.Instance.ThinkReincarnateRate(0.001f)))
                {
                    ReincarnateData rdata = NpcMgr.Instance.RandomReincarnateData(true);
                    if(rdata!=null)
                    {
                        npc = NpcRandomMechine.RandomNpc(race, rdata.Sex, 0, null, rdata.LastName, rdata.FristName,true,school);
                    }
                }

                if (npc == null)
                {
                    npc = NpcRandomMechine.RandomNpc(race, g_emNpcSex.None, 0, null, school:school);
                }

                int orikey = GetRandomSideKey((g_emThingDir)World.RandomRange(1,5));
                ThingMgr.Instance.EquptNpc(npc, glevel, (g_emNpcRichLable)World.RandomRange(helptype == 11?4: 0, 5));

                npc.ChangeRank(g_emNpcRank.Joiner, true);
                int walkabkey = GetWalkableAround(orikey, 5);

                if (walkabkey > 0)
                {
                    NpcMgr.Instance.AddNpc(npc, walkabkey, this, Fight.g_emFightCamp.Friend);
                }
                
                npc.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobWaitHelp", null, helptype,bnt,eventid));
                npc.Needs.AddNeedValue(g_emNeedType.Food,  World.RandomRange(-40f, 0f));
                npc.Needs.AddNeedValue(g_emNeedType.Water, World.RandomRange(-20f, 0f));
                npc.Needs.AddNeedValue(g_emNeedType.Rest,  World.RandomRange(-50f, 0f));

                // The RandomDamage option applies World.RandomRange(1, 4) rounds of random damage
                // based on a random weapon's attack damage.
                if(addparam == "RandomDamage")
                {
                    var iname = ThingMgr.Instance.RandomItemDefname(g_emItemLable.Weapon);
                    ThingDef itemthingdef = ThingMgr.Instance.GetDef(g_emThingType.Item, iname);
                    if (itemthingdef != null)
                    {
                        int randomnum = World.RandomRange(1, 4);
                        for (int i = 0; i < randomnum; ++i)
                        {
                            GameDefine.RandomDamage(npc, itemthingdef.Item.Equip.AtkDamage,0.5f,itemthingdef.ThingName);
                        }
                    }
                }

                // A walker that found no walkable key was never added to the map and is removed; a
                // placed reincarnation is recorded as seen.
                if (!npc.AtG)
                {
                    ThingMgr.Instance.RemoveThing(npc,false);
                }else if(npc.Reaincarnate>0)
                {
                    World.AddReincarnateSee(npc.Reaincarnate);
                }
            }
        }

        /// <summary>
        /// Shared joiner creation: generates count NPCs, places each at getKey's key or, when that
        /// is invalid, near a random edge, equips them with a rich label bounded by level / 2
        /// clamped to 0..5, applies fb additions, then calls afterCreate with desc and eventid.
        /// Joiners that were not placed are removed at the end.
        /// </summary>
        void _AddJoiner(string race, int count, int level, string desc,int eventid = 0,float[] fb = null,Func<int> getKey = null, Action<Npc, string, int> afterCreate = null)
        {
            
            List<Npc> rs = NpcRandomMechine.RandomBestNpcs(race, count, level, NpcMgr.Instance.ThinkReincarnateRate(0.002f));
            
            foreach (var v in rs)
            {
                int orikey = 0;
                if (getKey != null)
                {
                    orikey = getKey();
                }
                if (!CheckKeyVaild(orikey))
                {
                    orikey = GetRandomSideKey((g_emThingDir)World.RandomRange(1, 5));
                }
                v.ChangeRank(g_emNpcRank.Joiner, true);
                ThingMgr.Instance.EquptNpc(v, 0, (g_emNpcRichLable)World.RandomRange(0,Mathf.Clamp(level / 2, 0, 5)),false);

  
                int walkabkey = GetWalkableAround(orikey,5);
                if (walkabkey > 0)
                {
                    NpcMgr.Instance.AddNpc(v, walkabkey, this, Fight.g_emFightCamp.Friend);
                }
  
                if (fb != null)
                {
                    for (int i = 0; i < fb.Length; ++i)
                    {
                        if (fb[i] != 0)
                        {
                            v.PropertyMgr.BaseData.AddAddion((g_emNpcBasePropertyType)i, fb[i]);
                        }
                    }
                }

                if (afterCreate != null)
                {
                    afterCreate(v, desc, eventid);
                }
            }

            // With a 5% chance, relations are made for the last new joiner against the active
            // player wisdom NPCs followed by all new joiners.
            if (World.RandomRate(0.05f))
            {
                var npc = Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
                List<Npc> makereaction = new List<Npc>(npc);
                makereaction.AddRange(rs);
                NpcRandomMechine.MakeRelation(makereaction.Count - 1, makereaction.ToArray(), false);
            }

            foreach (var v in rs)
            {
                if (!v.AtG)
                {
                    ThingMgr.Instance.RemoveThing(v,false);
                }
                else if (v.Reaincarnate > 0)
                {
                    World.AddReincarnateSee(v.Reaincarnate);
                }
            }
        }

        /// <summary>
        /// Friendly arrival whose wait-for-help jobs are created with help type 2.
        /// </summary>
        public void AddJoiner(string race, int count, int level, int eventid = 0, float[] fb = null)
        {
            _AddJoiner(race, count, level, TFMgr.Get("慕名而来"), eventid, fb,null, _NormalJoinerAfter);
        }

        void _NormalJoinerAfter(Npc npc,string desc,int eventid)
        {
            npc.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
            npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobWaitHelp", null, 2, desc, eventid));
        }

        /// <summary>
        /// Collects up to count cells within 50 of from's key holding no NPC and no building, hands
        /// them out one per joiner, and turns each joiner to face from. When the queue runs out
        /// GetKey returns 0, and _AddJoiner falls back to an edge key if 0 is not a valid key.
        /// </summary>
        public void GrabJoiner(Npc from, string race, int count, int level, float[] fb = null)
        {
            Queue<int> keys = new Queue<int>();
            GridMgr.Inst.DoAroundKey(from.Key, 50, (idx,k) => {

                if (Things.GetThingAtGrid(k, g_emThingType.Npc) != null)
                {
                    return true;
                }

                if (Things.GetThingAtGrid(k, g_emThingType.Building) != null)
                {
                    return true;
                }


                keys.Enqueue(k);
                if (keys.Count >= count)
                {
                    return false;
                }
                return true;
            });

            Func<int> GetKey = () =>
            {
                if(keys.Count>0)
                {
                    return keys.Dequeue();
                }

                return 0;
            };
          
            _AddJoiner(race, count, level, TFMgr.Get("劫掠而来"), 0, fb, GetKey, (Npc npc,string s,int i)=> {

                npc.Face2Pos(from.Key);
                _GrabJoinerAfter(npc, s, i);
            });
        }

        /// <summary>
        /// Same as _NormalJoinerAfter except the job is created with help type 12.
        /// </summary>
        void _GrabJoinerAfter(Npc npc, string desc, int eventid)
        {
            npc.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
            npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobWaitHelp", null, 12, desc, eventid));

        }

        //把所谓区域里的阻碍物都清除
        public bool ClearBuildingArea(string name,int key,g_emThingDir dir,bool check = false)
        {
            // In check mode reports whether building name fits at key and dir without removing
            // anything; otherwise clears the footprint. Returns false when a footprint cell is
            // invalid or already holds a valid building of the same name; in clear mode other
            // valid buildings and any plants on the footprint are removed and the loop continues
            // past those failures.
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, name);
            CollierData data = new CollierData();
            data.Init(def.Collider.GetGridsData(dir), def.Collider.GetOffset(dir));
            List<int> obs = data.GetObstacle(key);
            bool rs = true;
            foreach(var v in obs)
            {
                if(!GridMgr.Inst.KeyVaild(v))
                {
                    
                    rs = false;
                    if (check)
                    {
                        return rs;
                    }
                    
                    continue;
                }
                BuildingThing t = Things.GetThingAtGrid(v, g_emThingType.Building) as BuildingThing;
                if (t!=null && t.IsValid)
                {
                    if(t.def.Name == name)
                    {
                        rs = false;
                        if(check)
                        {
                            return rs;
                        }
                        
                        continue;
                    }
                    if (!check)
                    {
                        ThingMgr.Instance.RemoveThing(t, true);
                    }
                }
                Thing t2 = Things.GetThingAtGrid(v, g_emThingType.Plant);
                if(t2 != null && !check)
                {
                    ThingMgr.Instance.RemoveThing(t2, true);
                }
            }
            return rs;
        }

        /// <summary>
        /// Spawns an enemy group at a random point on the given edge, or a random edge for None,
        /// through AddEnemyAtKey with sign E.
        /// </summary>
        public bool AddEnemyAtSide(string race, g_emThingDir dir, int powerlevel, g_emNpcRichLable lable, float atkwait = 60, float atktime = 100,int pp = 0,int school = 0)
        {
            if (dir == g_emThingDir.None)
            {
                dir = (g_emThingDir)World.RandomRange(1, 5);
            }
            int orikey = GetRandomSideKey(dir);
            return AddEnemyAtKey(race, "E", orikey, powerlevel, lable, atkwait, atktime, pp,school:school);
        }


        /// <summary>
        /// Spawns a group with a budget of 1 at a random edge, bound to a random grid key instead
        /// of attacking, with a modifier lasting staytime and message id 51.
        /// </summary>
        public bool AddGodAnimal(string race, float staytime)
        {
            int orikey = GetRandomSideKey(g_emThingDir.None);
            return AddEnemyAtKey(race, "A", orikey, 0, g_emNpcRichLable.Normal, 0, 0, 1, World.RandomRange(1, GridMgr.Inst.GridCount),staytime,51);
        }


        /// <summary>
        /// Returns false unless the player has an active wisdom NPC and CallEnemies produced a
        /// group. NPCs are placed from the end of the list, one per cell within 50 of bkey that has
        /// a plain-grid path to the first player NPC, until all are placed. staykey 0 makes them
        /// auto-advancing attackers. Only the first placement posts the old-style message; unplaced
        /// NPCs are removed, and if any were placed a message chosen by sign is sent and true
        /// returned.
        /// </summary>
        public bool AddEnemyAtKey(string race,string sign, int bkey, int powerlevel, g_emNpcRichLable lable, float atkwait = 60, float atktime = 100, int pp = 0,int staykey = 0,float staytime = 0,int msgid = 41,int school = 0)
        {
            List<Npc> pNpcs = Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            if (pNpcs == null || pNpcs.Count == 0) return false;
            List<Npc> npcs = CallEnemies(race, powerlevel, lable,true, pp);
            if (npcs == null||npcs.Count == 0) return false;
            int npckey = pNpcs[0].Key;
            int count = npcs.Count;
            bool msg = false;
            GridMgr.Inst.DoAroundKey(bkey, 50, (index, key) => {

                if (CheckPath(key, npckey, g_emPathEndMode.OnPos, false, false) > 0)
                {
                    Npc npc = npcs[count - 1];
                    NpcMgr.Instance.AddNpc(npc, 0, this, Fight.g_emFightCamp.Enemy);
                    npc.FightBody.AutoNext = staykey == 0;
                    npc.FightBody.IsAttacker = staykey == 0;
                    npc.FightBody.AttackWait = atkwait;
                    npc.FightBody.AttackTime = atktime;
                    npc.BornGrid = staykey;
                    npc.EnemyType = Fight.g_emEnemyType.Attacker;
                    npc.SchoolID = school;
                    npc.TargetMode = 2;

                    // For a school, the title is the school name joined to the level title for the
                    // NPC's GongStateLevel, and its rank argument is that level minus 1 clamped to
                    // 0..4.
                    if(school > 0)
                    {
                        var sname = SchoolGlobleMgr.Instance.GetSchoolName(school);
                        int tid = npc.AddTitle(sname + GameDefine.NpcLevel2TitleName[(int)npc.PropertyMgr.Practice.GongStateLevel], 0, g_emNpcTitleType.Normal, Mathf.Clamp((int)npc.PropertyMgr.Practice.GongStateLevel - 1, 0, 4));
                        if(tid>0)
                        {
                            npc.SetTitle(tid);
                        }
                    }

                    npc.SetPostion(key, false, true);
                    if(staytime>0)
                    {
                        npc.AddModifier("SysGodMonsterModifier", 1f, false).Duration = staytime;
                    }
                    if(!msg)
                    {
                        msg = true;
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(msgid, npc, null, 0, true, false);
                        }
                    }
                    --count;                    
                }
                return count > 0;
            });
            var rs = false;
            List<Thing> okeys = new List<Thing>();

            foreach (var npc in npcs)
            {
                if (!npc.AtG)
                {
                    ThingMgr.Instance.RemoveThing(npc,false);
                }
                else
                {
                    rs = true;
                    okeys.Add(npc);
                }
            }
            if(rs)
            {
                switch(sign)
                {
                    case "A":
                        MessageMgr.Instance.AddMessage(12, okeys,null, -1 ,0,0);
                        break;
                    case "E":
                        MessageMgr.Instance.AddMessage(6, okeys, null, -1, 0,0);
                        break;
                }

                
            }
            return rs;
        }


        /// <summary>
        /// Ling effect applied over the base ling grid, plus the LingAddtionAddV property, floored
        /// at 0.
        /// </summary>
        public float GetLing(int key)
        {
            return Mathf.Max(0,Effect.GetEffect(key, g_emMapEffectKind.Ling, Ling.GetLing(key)) + GetMapProperty(g_emMapProperty.LingAddtionAddV));
        }

        /// <summary>
        /// Fertility effect over the terrain's base fertility, scaled by 1 + FertilityAddP and
        /// floored at 0. Example: 0.8 with FertilityAddP 0.25 gives 1.0; FertilityAddP below -1
        /// always gives 0.
        /// </summary>
        public float GetFertility(int key)
        {
            return Mathf.Max(0, Effect.GetEffect(key, g_emMapEffectKind.Fertility, Terrain.GetTerrain(key).Fertility) * (1f+ GetMapProperty(g_emMapProperty.FertilityAddP)));
        }
        public float GetLight(int key)
        {
            // Inside a room the weather light is halved before GetEffectMax combines it with light
            // effects at the key.
            AreaRoom room = AreaMgr.Instance.CheckArea(key, AreaDef.g_staArea_room) as AreaRoom;
            if(room!=null)
            {
                return Effect.GetEffectMax(key, g_emMapEffectKind.Light, World.Weather.GetLight() * 0.5f);
            }
            return Effect.GetEffectMax(key, g_emMapEffectKind.Light, World.Weather.GetLight());
        }

        //亮度不受光玉影响
        public float GetSunLight(int key)
        {
            // Unlike GetLight, uses weather light only, scaled by 0.6 inside a room.
            AreaRoom room = AreaMgr.Instance.CheckArea(key, AreaDef.g_staArea_room) as AreaRoom;
            if (room != null)
            {
                return World.Weather.GetLight() * 0.6f;
            }
            return World.Weather.GetLight();
        }


        /// <summary>
        /// Rooms report their stored BeautyValue. Outside, the base beauty of cells within 6 that
        /// are not in rooms is averaged and the Beauty effect applied over that average; a total of
        /// exactly 0 is left as 0, which also avoids dividing when no cell was counted.
        /// </summary>
        public float GetBeauty(int key,bool checkroom = true)
        {
            AreaRoom room = AreaMgr.Instance.CheckArea(key, AreaDef.g_staArea_room) as AreaRoom;
            if (room != null)
            {
                return room.BeautyValue;
            }
            float totalvalue = 0;
            int count = 0;
            GridMgr.Inst.DoAroundKey(key, 6, (i, node) =>
            {
                AreaBase ab = AreaMgr.Instance.CheckArea(node, AreaDef.g_staArea_room);
                if(ab!=null)
                {
                    return true;
                }
                totalvalue += GetBaseBeauty(node);
                count += 1;
                return true;
            });
            if (totalvalue != 0)
            {
                totalvalue /= count;
            }
            return Effect.GetEffect(key, g_emMapEffectKind.Beauty,totalvalue);
        }

        /// <summary>
        /// Allocating wrapper; the ref overload expects an array of at least 7.
        /// </summary>
        public float[] GetElement(int key)
        {
            float[] rs = new float[7];
            GetElement(key, ref rs);
            return rs;
        }

        /// <summary>
        /// Scratch buffer reused by GetElementProportion on every call.
        /// </summary>
        float[] GetElementTemp = new float[7];
        /// <summary>
        /// Index 0 is always 0, 1 to 5 are the five element effects plus their map properties, and
        /// 6 is the part they share. The minimum of the five moves into index 6, then Chaos is
        /// added there. Example: 3, 5, 4, 6, 2 give a minimum of 2, leaving 1, 3, 2, 4, 0 and index
        /// 6 = 2 + Chaos.
        /// </summary>
        public void GetElement(int key, ref float[] rs)
        {
            rs[0] = 0;

            rs[1] = Effect.GetEffect(key, g_emMapEffectKind.Jin) + GetMapProperty(g_emMapProperty.JinAddP);
            rs[2] = Effect.GetEffect(key, g_emMapEffectKind.Mu) + GetMapProperty(g_emMapProperty.MuAddP);
            rs[3] = Effect.GetEffect(key, g_emMapEffectKind.Shui) + GetMapProperty(g_emMapProperty.ShuiAddP);
            rs[4] = Effect.GetEffect(key, g_emMapEffectKind.Huo) + GetMapProperty(g_emMapProperty.HuoAddP);
            rs[5] = Effect.GetEffect(key, g_emMapEffectKind.Tu) + GetMapProperty(g_emMapProperty.TuAddP);
            rs[6] = Mathf.Min(new float[] {
                rs[1],
                rs[2],
                rs[3],
                rs[4],
                rs[5] });
            for (int i = 1; i <= 5; ++i)
            {
                rs[i] -= rs[6];
            }
            rs[6] += Effect.GetEffect(key, g_emMapEffectKind.Chaos);

          
        }


        public float[] GetElementProportion(int key)
        {
            float[] rs = new float[7];
            GetElementProportion(key, ref rs);
            return rs;
        }
  
        /// <summary>
        /// Turns GetElement's split into shares: each element's share is its remainder plus the
        /// common part over the sum of all six slots, and index 6 is the common part's share.
        /// Example: remainders 1, 3, 2, 4, 0 with common 2 total 12, so element 1 gets (1 + 2) / 12
        /// = 0.25. A total of 0 gives all zeros.
        /// </summary>
        public void GetElementProportion(int key,ref float[] rs)
        {
            GetElement(key, ref GetElementTemp);
            float total = GetElementTemp[6] + GetElementTemp[1] + GetElementTemp[2] + GetElementTemp[3] + GetElementTemp[4] + GetElementTemp[5];

            if (total == 0)
            {
                for (int i = 0; i < rs.Length; i++)
                {
                    rs[i] = 0;
                }
                return;
            }

            for (int i = 0; i < rs.Length; ++i)
            {
                float t = GetElementTemp[i];
                if (i >= 1 && i <= 5)
                {
                    t += GetElementTemp[6];
                }
                rs[i] = t / total;
            }
        }

        /// <summary>
        /// Scratch buffer reused by GetElementPower on every call.
        /// </summary>
        float[] GetPowerTemp = new float[7];
        /// <summary>
        /// Returns 1 for no element. Otherwise it reads the shares, sums slots 1 to 6, and for
        /// Chaos returns the common share over that sum. For the five elements it adds its own
        /// share, the common share and twice the share at ReverseElementBornMap, minus twice the
        /// share at ReverseElementContraryMap, all over the sum; the result can be negative.
        /// </summary>
        public float GetElementPower(int key, g_emElementKind kind)
        {
            if (kind == g_emElementKind.None)
            {
                return 1f;
            }
            GetElementProportion(key, ref GetPowerTemp);
            float total = GetPowerTemp[6] + GetPowerTemp[1] + GetPowerTemp[2] + GetPowerTemp[3] + GetPowerTemp[4] + GetPowerTemp[5];
            if (total == 0)
            {
                return 0f;
            }
            if (kind == g_emElementKind.Chaos)
            {
                return GetPowerTemp[6] / total;
            }

            float value = GetPowerTemp[(int)kind] + GetPowerTemp[6] + 2 * GetPowerTemp[(int)GameDefine.ReverseElementBornMap[(int)kind]] - 2 * GetPowerTemp[(int)GameDefine.ReverseElementContraryMap[(int)kind]];
            return value / total;
        }


        /// <summary>
        /// A cell accepts a drop only if walkable and free of buildings and mine plants. A storage
        /// space must have room for count and, when locked to a def, match it and not be a
        /// dispersed drop; a locked space holding nothing rejects, and an occupied space whose item
        /// cannot stack rejects.
        /// </summary>
        bool GirdCanDrop(int node,int count,ThingDef t,bool dispersed = false)
        {
            if (!CheckGridWalkAble(node))
            {
                return false;
            }
            var tb = Things.GetThingAtGrid(node, g_emThingType.Building);
            if (tb != null)
            {
                return false;
            }
            var tp = Things.GetThingAtGrid(node, g_emThingType.Plant);
            if (tp != null && tp.def.Plant.Kind == g_emPlantKind.Mine)
            {
                return false;
            }

            var space = Things.GetThingAtGrid(node, g_emThingType.Space) as SpaceThing;
            if (space != null && space.ParentArea.def.IsStorage > 0)
            {
                if (space.Lock.FreeCount < count || (space.LockThingDef != null && (space.LockThingDef != t || dispersed)))
                {
                    return false;
                }
            }
            if(space!=null)
            {
                if (space.LockThingDef != null && space.CurThing == null)
                {
                    return false;
                }
            }
            

            if(space!=null && space.CurThing!=null && space.CurThing.ThingType == g_emThingType.Item)
            {
                ItemThing it = space.CurThing as ItemThing;
                if(it.CanStack == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// mode 0 rolls each entry on its own through ItemGroupFromDropdata; any other mode picks
        /// one entry by weighted Rate among those passing ThingDef, Condition and checkDrop, and
        /// calls onDrop for it. ling is split across groups by Max(1, def.Rate) * count. Example:
        /// weights 1 * 3 and 2 * 1 split ling 10 into 6 and 4.
        /// </summary>
        public List<ItemThing> DropItemsEx(List<DropItemData> dropdatas, Thing thing, int key, float countfix = 1f, bool befound = false, bool needcarry = true, float ling = 0, int mode = 0, bool needclick = false, bool dispersed = false,Action<DropItemData> onDrop = null,Func<DropItemData,bool> checkDrop = null)
        {
            //处理掉落内容
            List<ItemThing> tis = null;
            int totalpercent = 0;

            List<ItemGroup> gs = new List<ItemGroup>();
            if (mode == 0) //多掉落，一个一个概率
            {
                for (int i = 0; i < dropdatas.Count; ++i)
                {
                    var d = dropdatas[i];
                    if(checkDrop !=null && !checkDrop(d))
                    {
                        continue;
                    }
                    var ga = ItemGroupFromDropdata(d, thing, countfix);
                    if (ga != null)
                    {
                        var def = ThingMgr.Instance.GetDef(g_emThingType.Item, ga.Name);
                        int cmpp = Mathf.Max(1, def.Rate);
                        totalpercent += cmpp * ga.Count;
                        gs.Add(ga);
                    }

                }

            }
            else
            {
                float mrate = 0;

                for (int i = 0; i < dropdatas.Count; ++i)
                {
                    var d = dropdatas[i];
                    if (string.IsNullOrEmpty(d.ThingDef))
                    {
                        continue;
                    }
                    if (d.Condition != null && thing != null && !World.CheckActionCondition(d.Condition, thing))
                    {
                        continue;
                    }
                    if (checkDrop != null && !checkDrop(d))
                    {
                        continue;
                    }
                    mrate += dropdatas[i].Rate;
                }

                // Cumulative pick: the first entry whose running Rate sum reaches the roll wins.
                // Example: rates 0.2, 0.5, 0.3 and a roll of 0.6 choose the second.
                var rate = World.RandomRange(0, mrate);
                float oprate = 0;
                for (int i = 0; i < dropdatas.Count; ++i)
                {
                    var d = dropdatas[i];
                    if (string.IsNullOrEmpty(d.ThingDef))
                    {
                        continue;
                    }
                    if (d.Condition != null && thing != null && !World.CheckActionCondition(d.Condition, thing))
                    {
                        continue;
                    }
                    if (checkDrop != null && !checkDrop(d))
                    {
                        continue;
                    }
                    oprate += d.Rate;
                    if (oprate >= rate)
                    {
                        ItemGroup ga = new ItemGroup()
                        {
                            Name = d.ThingDef,
                            Count = Mathf.CeilToInt(d.Count * countfix),
                            Stuff = d.Stuff,
                        };
                        var def = ThingMgr.Instance.GetDef(g_emThingType.Item, ga.Name);
                        totalpercent += Mathf.Max(1, def.Rate) * ga.Count;
                        gs.Add(ga);
                        if(onDrop!=null)
                        {
                            onDrop(d);
                        }

                        break;
                    }
                }
            }

            foreach (var v in gs)
            {
                var idef = ThingMgr.Instance.GetDef(g_emThingType.Item, v.Name);
                int cmpp = Mathf.Max(1, idef.Rate);
               tis = DropItems(v.Name, v.Stuff, v.Count, key, befound, needcarry, ling * ((cmpp * v.Count) / (float)totalpercent), -1, needclick, dispersed);

            }

            return tis;
        }
        public List<ItemThing> DropItems(List<DropItemData> dropdatas, Thing thing, int key, float countfix = 1f, bool befound = false, bool needcarry = true, float ling = 0, int mode = 0, bool needclick = false, bool dispersed = false)
        {
            return DropItemsEx(dropdatas, thing, key, countfix, befound, needcarry, ling, mode, needclick, dispersed);
        }

        /// <summary>
        /// Null for a missing def name, a failed Condition, a failed Rate roll against a 0..1
        /// value, or a count that rounds up to 0. Example: Count 3 with countfix 0.5 gives
        /// ceil(1.5) = 2.
        /// </summary>
        public ItemGroup ItemGroupFromDropdata(DropItemData dropdata, Thing thing, float countfix = 1f)
        {

            //处理掉落内容
            if (string.IsNullOrEmpty(dropdata.ThingDef))
            {
                return null;
            }
            if(dropdata.Condition !=null && thing != null && !World.CheckActionCondition(dropdata.Condition,thing))
            {
                return null;
            }
            if (World.RandomRange(0, 1f) > dropdata.Rate)
            {
                return null;
            }
            int count = Mathf.CeilToInt(dropdata.Count * countfix);
            if (count == 0)
            {
                return null;
            }
            return new ItemGroup()
            {
                Name = dropdata.ThingDef,
                Stuff = dropdata.Stuff,
                Count = count
            };
        }

        /// <summary>
        /// Items without stuff categories go to DropOriginalItems. Otherwise each stack of up to
        /// MaxStack becomes one random item of the given stuff dropped through DropItem, with ling
        /// shared per unit. Example: 25 with MaxStack 10 recurses into stacks of 10, 10 and 5.
        /// </summary>
        public List<ItemThing> DropItems(string itemname,string stuff,int count, int key, bool beFound = false, bool needcarry = true, float ling = 0,float addq = -1,bool needclick = false, bool dispersed = false)
        {
            if(count == 0)
            {
                return null;
            }
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, itemname);

            if (def.Item.BeMade == null || def.Item.BeMade.StuffCategories == null)
            {
                return DropOriginalItems(itemname, count, key, beFound, needcarry, ling,needclick,dispersed);
            }

            float eling = ling / count;
            List<ItemThing> rs = new List<ItemThing>();
            int maxc = Mathf.Min(count, def.MaxStack);
            if (count <= maxc)
            {

                

                ItemThing i = ItemRandomMachine.RandomItem(def.Name, stuff,0,12,addq);
                i.AddLing(eling*count);
                i.ChangeCount(count);
                DropItem(i, key, beFound, needcarry,false,needclick,dispersed:dispersed);
                rs.Add(i);
            }
            else
            {
                while (count > 0)
                {
                    int ccount = Mathf.Min(maxc, count);
                    var ts = DropItems(itemname, stuff, ccount, key, beFound, needcarry, eling * ccount,addq,needclick,dispersed);
                    rs.AddRange(ts);
                    count -= ccount;
                }
            }

            return rs;
        }

        /// <summary>
        /// A key of 0 or less creates stacks at key 0 without placing them. Otherwise cells within
        /// 50 of key are scanned: a cell with the same item tops that stack up to MaxStack unless
        /// dispersed, an empty droppable cell gets a new stack, and scanning stops once count is
        /// used up. Ling is added per unit, plus the def's LingNum per unit when merging.
        /// </summary>
        public List<ItemThing> DropOriginalItems(string itemname, int count, int key, bool beFound = false, bool needcarry = true, float ling = 0,bool needclick = false, bool dispersed = false)
        {
            if (count == 0)
            {
                return null;
            }
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, itemname);
            List<ItemThing> rs = new List<ItemThing>();
            float eling = ling / count;
            if (key <= 0)
            {
                while (count > 0)
                {
                    int maxc = Mathf.Min(count, def.MaxStack);
                    ItemThing i = ThingMgr.Instance.AddItemThing(0, def.Name, this, maxc, false);
                    i.AddLing(eling * maxc);
                    if (beFound)
                    {
                        i.FoundMe();
                    }
                    if (needcarry)
                    {
                        i.AddCommandIfNotExist("Carry");
                    }
                    count -= maxc;
                    if(needclick)
                    {
                        i.NeedClick = true;
                    }
                    rs.Add(i);
                }
            }
            else
            {

                GridMgr.Inst.DoAroundKey(key, 50, (i, node) =>
                {
                    if (!GirdCanDrop(node, count,def))
                    {
                        return true;
                    }
                    var ti = Things.GetItemAtGrid(node);
                    if (ti != null)
                    {
                        if (ti.def != def||dispersed)
                        {
                            return true;
                        }
                        if (ti.Count >= def.MaxStack)
                        {
                            return true;
                        }
                        // Example: MaxStack 50 with 35 already there and 30 to drop moves 15 onto
                        // this stack, leaving 15 for later cells.
                        int newc = def.MaxStack - ti.Count;
                        newc = Mathf.Min(newc, count);
                        ti.ChangeCount(ti.Count + newc);
                        ti.AddLing(eling*newc);
                        if(def.Ling!=null)
                        {
                            ti.AddLing(def.Ling.LingNum*newc);
                           
                        }
                        count -= newc;
                        if (beFound)
                        {
                            ti.FoundMe();
                        }
                        if (needcarry)
                        {
                            var c = ti.CheckCommandSingle("Carry", false);
                            if (c is CommandCarry)
                            {
                                (c as CommandCarry).AddCount(newc);
                            }
                            else
                            {
                                ti.AddCommandIfNotExist("Carry");
                            }
                        }
                        rs.Add(ti);
                        
                    }
                    else
                    {                       
                        int maxc = Mathf.Min(count, def.MaxStack);
                        ItemThing newitem = ThingMgr.Instance.AddItemThing(node, def.Name,this, maxc, needclick);
                        newitem.AddLing(eling * maxc);
                        if (beFound)
                        {
                            newitem.FoundMe();
                        }
                        if (needcarry)
                        {
                            newitem.AddCommandIfNotExist("Carry");
                        }                        
                        count -= maxc;
                        rs.Add(newitem);
                    }
                    if (count <= 0)
                    {
                        return false;
                    }
                    return true;
                });

            }
            return rs;
        }

        /// <summary>
        /// Places an item that is not yet on the map at the first droppable cell around key holding
        /// no item, or at key itself when none is found. A count of 0 or less is logged and the
        /// item removed.
        /// </summary>
        public void DropItem(ItemThing item, int key, bool beFound = false, bool needcarry = true,bool noself = false, bool needclick = false,float carrywait = 0, bool dispersed = false)
        {
            if (item == null)
            {
                return;
            }
            if (item.AtG)
            {
                return;
            }
            if( item.Count <= 0)
            {
                KLog.Err("Item Count <= 0");
                ThingMgr.Instance.RemoveThing(item, true);
                return;
            }
            var grid = GridMgr.Inst.Key2P(key);
            int rkey = 0;
            GridMgr.Inst.DoAroundKey(key, 50, (i, node) =>
            {
                if(noself && node == key)
                {
                    return true;
                }
                if (!GirdCanDrop(node, item.Count, item.def,dispersed))
                {
                    return true;
                }                
                Thing t = Things.GetThingAtGrid(node, g_emThingType.Item);
                if (t!=null)
                {                    
                   return true;
                }
                rkey = node;
                return false;
            });

            if (rkey == 0)
            {
                rkey = key;
            }
            if (needclick)
            {
                item.NeedClick = true;
            }
            item.SetPostion(rkey, false, true);
            if (beFound)
            {
                item.FoundMe(); 
            }
            if (needcarry)
            {
                var c = item.AddCommandIfNotExist("Carry");
                if(c!=null && carrywait>0)
                {
                    c.RefushCreateTime(carrywait);
                }
            }
            
        }

        /// <summary>
        /// Spawns an enemy boss facing the cell below key, at full ling, and starts its fight; it
        /// raises InFightB, so each call needs a matching BossFightEnd.
        /// </summary>
        public Npc CallBoss(string name,int key,bool NoEnter=false)
        {
            Npc npc = ThingMgr.Instance.AddNpc(name, key, this, Fight.g_emFightCamp.Enemy);
            if(NoEnter)
            {
                npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOENTERSKILL);
            }
            npc.Face2Pos(GridMgr.Inst.GetGrid(key, g_emGridDir.Down));
            npc.ChangeRank(g_emNpcRank.Disciple, true);
            npc.TargetMode = 2;
            npc.AddLing(npc.MaxLing);
            npc.FightWith(null,false,false);
            MessageMgr.Instance.InFightB++;
            return npc;
        }

        public void BossFightEnd()
        {
            MessageMgr.Instance.InFightB--;
        }

        /// <summary>
        /// Set by CantMakeRoom during a FindRoom fill when a door or a working room-making building
        /// is seen; FindRoom resets it first and accepts only fills where it became true.
        /// </summary>
        bool manbuild = false;
        /// <summary>
        /// True when the cell blocks a room: a working building or a plant whose def has
        /// CanMakeRoom. A door sets manbuild even when it does not block, so the fill can pass
        /// through it.
        /// </summary>
        bool CantMakeRoom(int key)
        {
            var b = Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
            if (b != null && b.def.Building.IsDoor > 0)
            {
                manbuild = true;
            }

            if (b != null && b.BuildingState == g_emBuildingState.Working && b.def.Building.CanMakeRoom>0)
            {
                manbuild = true;
                return true;
            }

            var p = Things.GetThingAtGrid(key, g_emThingType.Plant) as PlantThing;
            if (p != null && p.def.Plant.CanMakeRoom>0)
            {
                return true;
            }

            return false;
        }


        //打击某个格子;
        public void StrikePoint(int key,float damage = 100,float complex = 0.2f, Vector3? begin = null)
        {
            // Hits every live, visible NPC on the cell with thunder damage and adds a wound to a
            // random body part when ReduceDamage returns true, then damages the other things,
            // starts a fire and plays the strike effect from begin when given, else at the key.
            List<Npc> okeys = Things.GetNpcByKey(key);
            if (okeys != null)
            {
                foreach (var npc in okeys)
                {
                    if (npc == null || !npc.IsValid || npc.IsDeath || npc.IsCorpse || npc.IsHide)
                    {
                        continue;
                    }
                    if(npc.ReduceDamage(damage, null, g_emElementKind.Chaos, g_emDamageSource.Thunder))
                    {
                        var part = npc.PropertyMgr.BodyData.RandomPart();
                        if(part!=null)
                        {
                            npc.AddDamage(part.def.Name, "Jin_ThunderDamage", 1, true, TFMgr.Get("雷击"));
                        }
                    }
                }
            }
            List<Thing> things = Things.GetThingsAtGrid(key);
            if (things != null)
            {
                // Iterates a copy so changes to the cell's list during damage do not break the
                // loop.
                List<Thing> ttts = new List<Thing>();
                ttts.AddRange(things);
                foreach (var thing in ttts)
                {
                    if (thing == null || !thing.IsValid || thing.IsDeath || thing.IsHide || !thing.CheckWorkingAfterPutdown())
                    {
                        continue;
                    }

                    if(thing.ReduceDamage(damage, null, g_emElementKind.Chaos, g_emDamageSource.Thunder))
                    {

                    }
                }
            }
            Spread.AddFireAtKey(key, 1, true);
            if(begin.HasValue)
            {
                MapRender.Instance.Strike(begin, GridMgr.Inst.Grid2Pos(key),1f,complex);
            }else
            {
                MapRender.Instance.Strike(key, 1f, complex);
            }
        }


        /// <summary>
        /// Rebuilds rooms around key. With check set, at least two of the four direct neighbours
        /// must block rooms first. Then each neighbour not already in a room created this call is
        /// flood-filled, its cells are taken out of old rooms into one new room area, and every new
        /// room is updated at the end.
        /// </summary>
        public void CheckRoom(int key,bool check = true)
        {
            if(check)
            {
                var gs = GridMgr.Inst.GetFourWay(key);
                int count = 0;
                for (int i = 0; i < gs.Count; ++i)
                {
                    int k = gs[i];
                    if(CantMakeRoom(k))
                    {
                        ++count;
                    }
                    if(count>=2)
                    {
                        break;
                    }
                }
                // Missing neighbours at the map edge count as blocking: an edge cell has 3
                // neighbours, so 1 is added.
                count += 4 - gs.Count;
                if (count < 2)
                {
                    return;
                }
            }


            List<int> ns = GridMgr.Inst.GetNeighbor(key);

            List<AreaBase> abs = new List<AreaBase>();
            List<AreaRoom> abs2 = new List<AreaRoom>();
            for (int i = 0; i < ns.Count; ++i)
            {

                int k = ns[i];
                var test = AreaMgr.Instance.CheckArea(k, AreaDef.g_staArea_room);
                if (test != null )
                {
                    if (abs.Contains(test))
                    {
                        continue;
                    }
                }
                List<int> t = FindRoom(k);
                if (t != null  && t.Count > 0)
                {
                    AreaBase oldarea = null;
                    for (int ti = 0; ti < t.Count; ++ti)
                    {
                        int tk = t[ti];
                        AreaBase oarea = AreaMgr.Instance.CheckArea(tk, AreaDef.g_staArea_room);
                        if (oarea !=null)
                        {
                            oarea.RemoveAllGrid();
                        }
                        if (oldarea == null)
                        {
                            oldarea = AreaMgr.Instance.CreateArea(AreaDef.g_staArea_room, tk,this);
                            abs.Add(oldarea);
                            abs2.Add(oldarea as AreaRoom);
                        }
                        {
                            oldarea.AddGrid(tk);
                        }

                    }
                }
            }
            for(int i=0;i< abs2.Count;++i)
            {
                abs2[i].UpdateRoom();
            }
        }
        /// <summary>
        /// Four-direction offsets for FindRoom's fill.
        /// </summary>
        static UnityEngine.Vector2[] sFindRoomPoint = new Vector2[4]{new Vector2(0,-1),new Vector2(0,1),new Vector2(-1,0),new Vector2(1,0)};

        /// <summary>
        /// Four-way flood fill from gridkey through cells that do not block rooms. Returns null if
        /// gridkey blocks, if more than 400 cells are reached so large open regions stop early, if
        /// no door or room-making building was seen, or if fewer than 3 cells were found; otherwise
        /// the cell list.
        /// </summary>
        public List<int> FindRoom(int gridkey)
        {
            manbuild = false;
            int allWalkable = 0;
            Map map = World.map;

            Queue<int> pathGrids = new Queue<int>();

            bool test = !CantMakeRoom(gridkey); //从所有可移动的格子去找屋子，本身格子的情况可以任意
            if(!test)
            {
                return null;
            }
            allWalkable = 1;

            List<int> rs = new List<int>();
            Dictionary<int, int> map2 = new Dictionary<int, int>(); //已经占有
            map2.Add(gridkey, 0);
            rs.Add(gridkey);
            pathGrids.Enqueue(gridkey);
            while (pathGrids.Count > 0)
            {
                int tx, ty;
                var idx = pathGrids.Dequeue();
                GridMgr.Inst.Key2P(idx, out tx, out ty);

                foreach (var j in sFindRoomPoint)
                {
                    int nx = tx + (int)j.x;
                    int ny = ty + (int)j.y;

                    var key = GridMgr.Inst.P2Key(nx, ny);

                    if(!GridMgr.Inst.KeyVaild(key))
                    {
                        continue;
                    }

                    bool t = !CantMakeRoom(key);

                    if (nx >= 0 && nx < map.Size && ny >= 0 && ny < map.Size && !map2.ContainsKey(key) && t)
                    {
                        pathGrids.Enqueue(key);
                        map2.Add(key, 0);
                        rs.Add(key);
                        if(rs.Count > 400)
                        {
                            return null;
                        }
                        ++allWalkable;
                    }
                }
            }
            if(!manbuild || rs.Count <3)
            {
                return null;
            }
            Debug.Log("FindRoom " + map2.Count);
            return rs;
        }

        /// <summary>
        /// Shared, initially empty marker list that PathFind returns for touch-cache hits; every
        /// caller receives the same instance, so none may add to it.
        /// </summary>
        static List<int> pathtouhrs = new List<int>();
    }
}
