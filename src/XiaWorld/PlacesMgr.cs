/*
 * Keeps the world-map places and the NPC journeys to them. Place definitions come from mod XML
 * into a static dictionary, and GetPlaceDef resolves each one through its parent chain the first
 * time it is read. Per-save state sits in Places, keyed by place name, and in MapExplors; Save and
 * Load move both to and from SL_GAME. Init sets Instance and fills the definitions, which most
 * other members read. Each Step moves every journey through three stages (travel out, stay, travel
 * back), triggering stories, unlocking child places and dropping journeys whose return has
 * finished.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;
using System.Collections;
using DG.Tweening;
using XiaWorld.Modifier;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class PlacesMgr : IManagerModule
    {
        /// <summary>
        /// Set by Init and cleared by Destroy.
        /// </summary>
        public static PlacesMgr Instance = null;

        /// <summary>
        /// An entry exists only for places passed through AddPlaceData or restored by Load. A
        /// definition with no Location never gets an entry.
        /// </summary>
        public Dictionary<string, PlaceData> Places = new Dictionary<string, PlaceData>();
        /// <summary>
        /// One entry per AddNpcMapExplore call. Step removes an entry once its return leg (stage 2)
        /// has run for NeedTime.
        /// </summary>
        public List<MapExploreData> MapExplors = new List<MapExploreData>();

        /// <summary>
        /// Static, so definitions survive across Init calls. They are reloaded only when still null
        /// or when GameWatch asks for settings to be reloaded.
        /// </summary>
        private static Dictionary<string, PlaceDef> m_mapPlaces = null;

        /// <summary>
        /// Holds the school IDs assigned to places, with no duplicates. AddPlaceData, UnLockPlace
        /// and Load add to it, and RandomPlaceSchool reads from it so it does not have to scan
        /// Places.
        /// </summary>
        private List<int> SchoolCache = new List<int>();

        public PlacesMgr()
        {
        }

        public override bool PreInit { get { return true; } }
        public override string Desc { get { return TFMgr.Get("天下数据"); } }

        /// <summary>
        /// Reused buffer for journeys to drop. They are removed after the foreach in Step, because
        /// changing MapExplors inside that loop would break its enumerator.
        /// </summary>
        private List<MapExploreData> lisremove = new List<MapExploreData>();

        /// <summary>
        /// Per-save collections are cleared on every call. Definitions load only when needed, and a
        /// later definition with the same Name replaces an earlier one, so a mod can override a
        /// base place.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            Places.Clear();
            MapExplors.Clear();
            SchoolCache.Clear();

            if (m_mapPlaces == null || GameWatch.Instance.ReloadSettings)
            {
                KLog.Log(KLogLevel.Log, "Load PlaceDef");
                m_mapPlaces = new Dictionary<string, PlaceDef>();
                // Inside this lambda, the parameter Places is the loaded PlaceDefs and hides the
                // field of the same name.
                ModsMgr.Instance.LoadXmlDefs<PlaceDefs>("Settings/World/Places", (Places, flag) =>
                {
                    foreach (PlaceDef place in Places.Places)
                    {
                        if (!m_mapPlaces.ContainsKey(place.Name))
                        {
                            m_mapPlaces.Add(place.Name, place);
                        }
                        else
                        {
                            m_mapPlaces[place.Name] = place;
                        }
                    }

                });
                // Language text is applied only after every definition is in the dictionary.
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/World/Places", m_mapPlaces);
                KLog.Log(KLogLevel.Log, "Load PlaceDef Count:" + m_mapPlaces.Count);
            }
        }

        /// <summary>
        /// t selects the filter: 0 means any place, 1 means an unlocked place, 2 means a locked
        /// place. Any other value returns null. The enumerator is first advanced ri times to a
        /// random start, then at most Places.Count entries are checked, wrapping to the first
        /// entry. With 3 places and ri = 2, the order is second, third, first.
        /// </summary>
        public string RandomPlaceUnOrLock(int t)
        {
            var enumerator = Places.GetEnumerator();
            var ri = World.RandomRange(1, Places.Count + 1);
            for (int i = 0; i < ri; i++)
            {
                enumerator.MoveNext();
            }
            for (int i = 0; i < Places.Count; i++)
            {
                var p = enumerator.Current;
                PlaceData data = p.Value;
                if (t == 0)
                    return p.Key;
                if (t == 1 && data.UnLock)
                    return p.Key;
                if (t == 2 && ! data.UnLock)
                    return p.Key;
                // At the end of the dictionary a fresh enumerator is taken and moved to the first
                // entry, so the search wraps around.
                if (!enumerator.MoveNext())
                {
                    enumerator = Places.GetEnumerator();
                    enumerator.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Builds fresh data for every definition. AddPlaceData overwrites any existing entry and
        /// skips definitions without a Location.
        /// </summary>
        public void MakeRandomPlaces()
        {
            foreach (var item in m_mapPlaces)
            {
                AddPlaceData(GetPlaceDef(item.Key));
            }
        }

        /// <summary>
        /// The first pass unlocks places whose definition starts unlocked, together with their
        /// children. The second pass covers every place. UnLockPlace returns early for places
        /// already unlocked, so the second pass only affects the rest.
        /// </summary>
        public void UnlockAll()
        {
            foreach (var item in m_mapPlaces)
            {
                if (item.Value.UnLocked > 0)
                {
                    UnLockPlace(item.Key, 0, false);
                    if (item.Value.Children != null)
                    {
                        foreach (var item2 in item.Value.Children)
                        {
                            UnLockPlace(item2, 0, false);
                        }
                    }
                }
            }
            foreach (var item in m_mapPlaces)
            {
                UnLockPlace(item.Key, 0, false);
            }
        }

        /// <summary>
        /// A child with no PlaceData counts as locked. A place with no children counts as fully
        /// unlocked.
        /// </summary>
        public bool CheckChildAllUnlock(string name)
        {
            PlaceDef placeDef = GetPlaceDef(name);
            if (placeDef.Children == null || placeDef.Children.Count == 0)
            {
                return true;
            }

            foreach (var item in placeDef.Children)
            {
                var v = GetPlaceData(item);
                if (v == null || !v.UnLock)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A negative level returns the entry at the random start position directly. Otherwise the
        /// search wraps around the dictionary looking for a definition whose Level equals level,
        /// and returns null if none matches.
        /// </summary>
        public string RandomPlace(int level = -1)
        {
            var enumerator = Places.GetEnumerator();
            var ri = World.RandomRange(1, Places.Count);
            for (int i = 0; i < ri; i++)
            {
                enumerator.MoveNext();
            }
            if (level < 0)
            {
                return enumerator.Current.Key;
            }

            for (int i = 0; i < Places.Count; i++)
            {
                KeyValuePair<string, PlaceData> p = enumerator.Current;
                PlaceDef placeDef = GetPlaceDef(p.Key);
                if (placeDef.Level == level)
                {
                    return p.Key;
                }
                if (!enumerator.MoveNext())
                {
                    enumerator = Places.GetEnumerator();
                    enumerator.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Picks one event tag with equal chance, ignoring Rate, unlike RandomPlaceEvent. The
        /// result is stored as Forecast only on unlocked places, and TriggerStory later uses and
        /// clears it. The Places indexer throws for a name with no data.
        /// </summary>
        public g_emExploreKind RandomPlaceForecast(string place)
        {
            PlaceData data = Places[place];
            PlaceDef placeDef = GetPlaceDef(place);
            if (placeDef.Events == null)
            {
                return g_emExploreKind.None;
            }

            PlaceDef.PlaceEventTag rp = placeDef.Events[World.RandomRange(0, placeDef.Events.Count)];
            if (data.UnLock)
            {
                data.Forecast = rp.Name;
            }
            return rp.Name;
        }

        /// <summary>
        /// Both rank bounds are inclusive. Cached schools that SchoolGlobleMgr no longer returns
        /// are skipped. Returns 0 when nothing qualifies.
        /// </summary>
        public int RandomPlaceSchool(int rankmin = -4, int rankmax = 4)
        {
            List<int> tmp = new List<int>();
            for (int i = 0; i < SchoolCache.Count; i++)
            {
                int sk = SchoolCache[i];
                SchoolData school = SchoolGlobleMgr.Instance.GetSchoolData(sk);
                if (school != null && (int)school.Rank >= rankmin && (int)school.Rank <= rankmax)
                {
                    tmp.Add(school.ID);
                }
            }
            if (tmp.Count > 0)
            {
                return tmp[World.RandomRange(0, tmp.Count)];
            }
            return 0;
        }

        /// <summary>
        /// Replaces any existing entry for the name. A definition School of 0 means a random school
        /// is chosen. The place starts unlocked when the definition's UnLocked is positive.
        /// </summary>
        public PlaceData AddPlaceData(PlaceDef def)
        {
            if (def.Location == null)
                return null;
            PlaceData data = new PlaceData();
            Places[def.Name] = data;
            data.School = def.School;
            if (data.School == 0)
            {
                data.School = SchoolGlobleMgr.Instance.RandomSchool();
            }
            if (data.School > 0 && !SchoolCache.Contains(data.School))
                SchoolCache.Add(data.School);
            data.UnLock = def.UnLocked > 0;
            return data;
        }

        /// <summary>
        /// An empty name counts as unlocked. A name with no PlaceData counts as locked, so
        /// undiscovered places are locked.
        /// </summary>
        public bool IsLocked(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            if (!Places.ContainsKey(name))
                return true;

            PlaceData data = GetPlaceData(name);
            if (data == null)
                return false;
            return !data.UnLock;
        }

        /// <summary>
        /// Returns the first matching place in dictionary order, which is not defined when several
        /// places share a school. Returns null for non-positive IDs.
        /// </summary>
        public string GetSchoolPlace(int school)
        {
            if (school <= 0)
                return null;

            foreach (var item in Places)
            {
                if (item.Value.School == school)
                    return item.Key;
            }
            return null;
        }

        /// <summary>
        /// Collects the children that are still locked, including those with no data, and returns
        /// one at random, or null when all are unlocked.
        /// </summary>
        public string GetRandomUnLockPlace(string name)
        {
            List<string> tmp = new List<string>();
            PlaceDef place = GetPlaceDef(name);
            foreach (string child in place.Children)
            {        
                if (IsLocked(child))
                {
                    tmp.Add(child);
                }
            }
            if (tmp.Count > 0)
            {
                return tmp[World.RandomRange(0, tmp.Count)];
            }
            return null;
        }

        /// <summary>
        /// Creates data on demand when a definition exists. Returns null for empty or unknown names
        /// and for places already unlocked, so a non-null result means a new unlock happened. On
        /// success it records school data, sets UnLock, lets a positive school override the place's
        /// school, can show a message, and raises PlaceUpdate.
        /// </summary>
        public PlaceData UnLockPlace(string name, int school = 0, bool msg = false)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (!Places.ContainsKey(name))
            {
                if (m_mapPlaces.ContainsKey(name))
                {
                    AddPlaceData(GetPlaceDef(name));
                }
                else
                    return null;
            }

            PlaceData data = GetPlaceData(name);
            if (data == null || data.UnLock)
                return null;

            //发现地点
            SchoolMgr.Instance.AddSchoolData(g_emSchoolData.FoundPlace, 1);
            if (data.School > 0)
            {
                //发现地点
                SchoolMgr.Instance.AddSchoolRelation(data.School, 0);
            }

            data.UnLock = true;
            if (school > 0)
            {
                data.School = school;
                if (data.School > 0 && !SchoolCache.Contains(data.School))
                    SchoolCache.Add(data.School);
            }
            if (msg)
            {
                PlaceDef def = GetPlaceDef(name);
                Wnd_Message.Show(string.Format(TFMgr.Get("一个新的地点被发现：{0}"), def.DisplayName));
            }
            EventMgr.Instance.EventTrigger(g_emEvent.PlaceUpdate);
            return data;
        }

        /// <summary>
        /// Returns null instead of throwing when the name has no entry.
        /// </summary>
        public PlaceData GetPlaceData(string name)
        {
            PlaceData data = null;
            Places.TryGetValue(name, out data);
            return data;
        }

        /// <summary>
        /// Asserts that the name is defined. On first access the definition is merged with its
        /// parent, or with PlaceDef._Base when it has none, through InheritClass. The parent is
        /// resolved first by recursion, so values pass down the whole chain, and _Init keeps the
        /// merge from repeating.
        /// </summary>
        public PlaceDef GetPlaceDef(string name)
        {
            GException.G_Assert(m_mapPlaces.ContainsKey(name), name);
            PlaceDef re = m_mapPlaces[name];
            if (!re._Init)
            {
                PlaceDef pdef = PlaceDef._Base;
                if (!string.IsNullOrEmpty(re.Parent))
                {
                    pdef = GetPlaceDef(re.Parent);
                }
                re = GameUlt.InheritClass(re, pdef);
                re._Init = true;
            }
            return re;
        }

        public float GetLingCost(string place)
        {
            return 0f;
        }

        /// <summary>
        /// Straight-line distance on the world map from the definition's Location to
        /// World.Instance.OurPlace.
        /// </summary>
        public float GetDistance(string place)
        {
            var pd = GetPlaceDef(place);
            float dis = UnityEngine.Vector2.Distance(new UnityEngine.Vector2((float)pd.Location.X, (float)pd.Location.Y), World.Instance.OurPlace);
            return dis;
        }

        /// <summary>
        /// One-way travel time is distance × 3 divided by fly speed × (1 + speed percent) × (1 +
        /// the current driver's explore bonus). For distance 100, speed 2 and bonuses 0.5 and 0:
        /// 300 / (2 × 1.5 × 1) = 100. This value is NeedTime for both the outbound and return legs.
        /// </summary>
        public float GetCoat(Npc npc, string place)
        {
            var coat = GetDistance(place) * 3f;
            return coat / (npc.GetProperty("WorldMapFlySpeed") * (1 + npc.GetProperty("WorldMapFlySpeedAddP")) * (1 + GameEventMgr.Instance.GetCurDriver().MapExploringAddp));
        }

        /// <summary>
        /// Does not check whether the NPC is already exploring; CheckNpcExplore answers that. Story
        /// is a countdown until the first on-the-way story, between 600 and 4800.
        /// </summary>
        public void AddNpcMapExplore(Npc npc, string place, bool isstay = false)
        {
            MapExploreData data = new MapExploreData()
            {
                NpcID = npc.ID,
                Place = place

            };
            // Random value from 1 to 8, scaled by 600.
            data.Story = World.RandomRange(1f, 8f) * 600f;
            data.NeedTime = GetCoat(npc, place);
            data.IsStay = isstay;
            MapExplors.Add(data);

            float cost = GetLingCost(place);
            npc.AddLing(-cost);

            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Explore_Count, 1);
            //探索地点
            SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Explore, 1);

            GameWatch.Instance.BuryingPoint(BuryingPointType.Explore, 1);
        }

        /// <summary>
        /// The number of children that should be open is floor(ArrivedCount / ExploreNum × child
        /// count), clamped to the child count. Each child already unlocked uses up one of that
        /// count. Any remainder triggers one sys_openplace story selection each. For ExploreNum 4,
        /// 3 children and ArrivedCount 2: floor(0.5 × 3) = 1. If one child is already open, nothing
        /// happens.
        /// </summary>
        public void TryUnlock(PlaceData data, PlaceDef def, int npcid)
        {
            if (def.Children == null || def.Children.Count == 0 || def.ExploreNum <= 0)
                return;

            float p = data.ArrivedCount * 1.0f / def.ExploreNum;
            int unlocknum = (int)Math.Floor(p * def.Children.Count);
            unlocknum = UnityEngine.Mathf.Clamp(unlocknum, 0, def.Children.Count);
            if (unlocknum == 0)
                return;

            foreach (string child in def.Children)
            {
                if (!IsLocked(child))
                {
                    unlocknum--;
                    if (unlocknum <= 0)
                    {
                        return;
                    }
                }
            }

            if (unlocknum > 0)
            {
                for (int i = 0; i < unlocknum; i++)
                {
                    MapStoryMgr.Instance.TriggerStorySelection("sys_openplace", ThingMgr.Instance.FindThingByID(npcid) as Npc, def.Name);
                }
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.FindPlace_Count, unlocknum);
            }
        }

        /// <summary>
        /// True when any journey in MapExplors belongs to this NPC.
        /// </summary>
        public bool CheckNpcExplore(Npc npc)
        {
            return MapExplors.Find((data) =>
            {
                return data.NpcID == npc.ID;
            }) != null;
        }

        /// <summary>
        /// Does nothing while the world is loading. The toil progress bar maps the whole trip onto
        /// NeedTime × 2 + 120. Stage 0 fills the first NeedTime, a non-stay stage 1 fills the next
        /// 120, and stage 2 fills the rest. With NeedTime 100, stage 1 at StageP 60 gives 160 / 320
        /// = 0.5.
        /// </summary>
        public override void Step(float dt)
        {
            if (WorldMgr.Instance.IsLoading)
                return;

            lisremove.Clear();

            foreach (MapExploreData data in MapExplors)
            {
                data.StageP += dt;
                Npc npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
                switch (data.Stage)
                {
                    case 0:
                        ChekStoryOnTheWay(data, dt);
                        if (npc.JobEngine.CurJob != null)
                            npc.JobEngine.CurJob.GetCurToil()?.SetProgress(data.StageP / (data.NeedTime * 2 + 120));
                        // Arrival: the journey switches to stage 1 and the stage timer restarts.
                        if (data.StageP >= data.NeedTime)
                        {
                            data.Stage = 1;
                            data.StageP = 0;
                            PlaceData pdata = GetPlaceData(data.Place);
                            PlaceDef def = GetPlaceDef(data.Place);
                            // Adds 1 plus the NPC's bonus, truncated. A bonus of 1.5 adds 2.
                            // Places with no ExploreNum are not counted here.
                            if(def.ExploreNum > 0)
                                pdata.ArrivedCount += (int)(1f + npc.GetProperty("ExperienceFindSpeedAddV"));
                            //解锁新的地点
                            TryUnlock(pdata, def, data.NpcID);

                            // Reached when the increment above was skipped or truncated to 0.
                            // Setting the count to 1 limits the link story to the first arrival.
                            if (pdata.ArrivedCount == 0)
                            {
                                pdata.ArrivedCount = 1;
                                //第一次到此地
                                if (def.Links != null && def.Links.Count > 0)
                                {
                                    // A single locked link is enough to offer one
                                    // sys_openplacelink story, however many links are locked.
                                    bool haslock = false;
                                    foreach (string link in def.Links)
                                    {
                                        if (IsLocked(link))
                                        {
                                            haslock = true;
                                            break;
                                        }
                                    }
                                    if (haslock)
                                    {
                                        npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
                                        MapStoryMgr.Instance.TriggerStorySelection("sys_openplacelink", npc, data.Place);
                                    }
                                }
                            }
                            // Stay journeys reset the countdown, so their first stay story comes
                            // 120 after arrival.
                            if(data.IsStay)
                            {
                                data.Story = 120f;
                            }
                        }
                        break;
                    case 1:
                        // During a stay the progress bar is held at 0. After the first story,
                        // further stories come every 1200 to 2400.
                        if (data.IsStay)
                        {
                            if(!npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_EXPLORESTAY))
                                npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_EXPLORESTAY);
                            if (npc.JobEngine.CurJob != null)
                                npc.JobEngine.CurJob.GetCurToil()?.SetProgress(0);
                            data.Story -= dt;
                            if (data.Story <= 0)
                            {
                                TriggerStory(data.Place, data.NpcID);
                                data.Story = World.RandomRange(2f, 4f) * 600f; ;
                            }
                            // A stay lasts 16800 seconds. Duration is read from StageP before it is
                            // zeroed, so the modifier lasts as long as the stay, as in CallBackNpc.
                            if (data.StageP >= 16800f)
                            {
                                data.Stage = 2;
                                ModifierBase modifier = npc.AddModifier("Modifier_Sys_CanNotExperience");
                                modifier.Duration = data.StageP;
                                data.StageP = 0;
                                GameEventMgr.Instance.TriggerEvent(10032, npc);
                            }
                        }
                        else
                        {
                            // A visit without a stay lasts 120 and triggers exactly one place
                            // story before the return starts.
                            if (npc.JobEngine.CurJob != null)
                                npc.JobEngine.CurJob.GetCurToil()?.SetProgress((data.StageP + data.NeedTime) / (data.NeedTime * 2 + 120));
                            if (data.StageP >= 120)
                            {
                                TriggerStory(data.Place, data.NpcID);
                                data.StageP = 0;
                                data.Stage = 2;
                            }
                        }
                        break;
                    // The stay flag is removed on every step of the return leg. On-the-way stories
                    // keep counting down from whatever Story held.
                    case 2:
                        if (data.IsStay)
                        {
                            npc.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_EXPLORESTAY);
                        }
                        if (npc.JobEngine.CurJob != null)
                            npc.JobEngine.CurJob.GetCurToil()?.SetProgress((data.StageP + data.NeedTime + 120) / (data.NeedTime * 2 + 120));
                        ChekStoryOnTheWay(data, dt);
                        // Once the return has taken NeedTime, the NPC leaves the map explore and
                        // the journey is queued for removal.
                        if (data.StageP >= data.NeedTime)
                        {
                            LeaveNpcMapExplore(data);
                            lisremove.Add(data);
                        }
                        break;
                }

                // For disciples, the StoryBroken countdown is ticked here on every step of any
                // stage. When it reaches zero it triggers the current neck's story and calls
                // NeckBroken.
                if(npc.Rank == g_emNpcRank.Disciple)
                {
                    if(npc.PropertyMgr.Practice.StoryBroken > 0)
                    {
                        npc.PropertyMgr.Practice.StoryBroken -= dt;
                        if (npc.PropertyMgr.Practice.StoryBroken <= 0)
                        {
                            MapStoryMgr.Instance.TriggerStorySelection(npc.PropertyMgr.Practice.CurNeck.Story, npc);
                            npc.LuaHelper.NeckBroken();
                        }
                    }
                }
            }

            foreach (MapExploreData remove in lisremove)
            {
                MapExplors.Remove(remove);
            }

        }

        /// <summary>
        /// Counts down only while Story is positive. Each time it crosses zero, it schedules the
        /// next story between 3000 and 6000 and triggers the story of the _OnTheWay place
        /// definition.
        /// </summary>
        private void ChekStoryOnTheWay(MapExploreData data, float dt)
        {
            if (data.Story > 0)
            {
                data.Story -= dt;
                if (data.Story <= 0)
                {
                    data.Story = World.RandomRange(5f, 10f) * 600f;
                    TriggerStory("_OnTheWay", data.NpcID);
                }
            }
        }

        private void TriggerStory(string placename, int npcid, bool nosecret = false)
        {
            Npc npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
            PlaceDef place = GetPlaceDef(placename);
            SecretData secret = MapStoryMgr.Instance.GetSecretByPlace(placename);
            string storys = String.Empty;
            //有秘境
            bool issecret = false;
            if (!nosecret && secret != null)
            {
                SecretDef sd = MapStoryMgr.Instance.GetSecretDef(secret.ID);
                if (sd == null)
                    return;
                storys = sd.Story;
                issecret = true;
            }
            else //触发地点的随机事件
            {
                PlaceData pdata = GetPlaceData(placename);
                g_emExploreKind kind = g_emExploreKind.None;
                if (pdata != null && pdata.Forecast != g_emExploreKind.None)
                {
                    kind = pdata.Forecast;
                }
                else
                {
                    kind = RandomPlaceEvent(place);
                }
                if (kind == g_emExploreKind.None)
                    return;
                storys = MapStoryMgr.Instance.RandomStory(kind);
                if (pdata != null && !string.IsNullOrEmpty(storys))
                {
                    pdata.Forecast = g_emExploreKind.None;
                }
            }

            if (!string.IsNullOrEmpty(storys))
            {
                MapStoryMgr.Instance.TriggerStorySelection(storys, npc, placename, secret, (jump) =>
                {
                    if (jump)
                        return;
                    if (issecret)
                    {
                        TriggerStory(placename, npcid, true);
                    }
                });
            }
        }

        /// <summary>
        /// Weighted pick by Rate. With rates 1 and 3, all = 4. A roll of 2.5 passes the first tag
        /// (c = 1) and returns the second (c = 4). Returns None when the place has no events.
        /// </summary>
        private g_emExploreKind RandomPlaceEvent(PlaceDef place)
        {
            if (place.Events == null || place.Events.Count == 0)
                return g_emExploreKind.None;

            float all = 0;
            foreach (PlaceDef.PlaceEventTag tag in place.Events)
            {
                all += tag.Rate;
            }

            float rate = World.RandomRange(0f, all);
            float c = 0;
            foreach (PlaceDef.PlaceEventTag tag in place.Events)
            {
                c += tag.Rate;
                if (c >= rate)
                    return tag.Name;
            }
            return g_emExploreKind.None;
        }

        private void LeaveNpcMapExplore(MapExploreData data)
        {
            Npc npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
            npc.LeaveMapExplore();
        }

        /// <summary>
        /// Returns false when the NPC has no journey.
        /// </summary>
        public bool CallBackNpc(Npc npc)
        {
            var exploreData = MapExplors.Find((data) =>
            {
                return data.NpcID == npc.ID;
            });
            if (exploreData != null)
            {
                return CallBackNpc(exploreData);
            }
            return false;
        }

        /// <summary>
        /// In stage 0 the NPC turns back, with StageP set so the return lasts as long as the trip
        /// so far. With NeedTime 100 and 30 already traveled, StageP becomes 70 and 30 remain. In
        /// stage 1 the full return leg follows. A stay longer than 3000 also gets the
        /// CanNotExperience modifier for the time spent. Stage 2 returns false.
        /// </summary>
        public bool CallBackNpc(MapExploreData data)
        {
            if (data.Stage == 0)
            {
                data.Stage = 2;
                data.StageP = data.NeedTime - data.StageP;
                return true;
            }
            else if (data.Stage == 1)
            {
                data.Stage = 2;
                if(data.IsStay && data.StageP > 3000f)
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
                    if (npc != null)
                    {
                        ModifierBase modifier = npc.AddModifier("Modifier_Sys_CanNotExperience");
                        modifier.Duration = data.StageP;
                    }
                }
                data.StageP = 0;
                return true;
            }
            return false;
        }

        #region XXDATA
        /// <summary>
        /// The live collections themselves are placed in the save object.
        /// </summary>
        public override void Save(SL_GAME data)
        {
            data.Place = new SL_PlACE();
            data.Place.Founded = Places;
            data.Place.MapExplors = MapExplors;
        }
        /// <summary>
        /// Replaces both collections with the loaded ones and adds each positive school not yet in
        /// SchoolCache.
        /// </summary>
        public override IEnumerator Load(SL_GAME data)
        {
            Places = data.Place.Founded;
            MapExplors = data.Place.MapExplors;
            foreach (var item in Places)
            {
                PlaceData pd = item.Value;
                if (pd.School > 0 && !SchoolCache.Contains(pd.School))
                    SchoolCache.Add(pd.School);
            }
            yield break;
        }
        #endregion

        /// <summary>
        /// Only Instance is cleared. The static definitions stay loaded for the next Init.
        /// </summary>
        public override void Destroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Short JSON names keep the save file compact. ArrivedCount drives TryUnlock.
        /// </summary>
        public class PlaceData
        {
            [JsonProperty("S")]
            public int School;
            [JsonProperty("U")]
            public bool UnLock = false;
            [JsonProperty("F")]
            public g_emExploreKind Forecast;
            [JsonProperty("A")]
            public bool Arrived;
            [JsonProperty("AC")]
            public int ArrivedCount;
        }

        /// <summary>
        /// Stage 0 is travel out, 1 is at the place and 2 is the return. StageP is the time spent
        /// in the current stage, NeedTime is the one-way travel time, and Story is the countdown to
        /// the next story, all in the units of Step's dt.
        /// </summary>
        public class MapExploreData
        {
            //数据
            public int NpcID;
            public string Place;
            public int Stage = 0;
            public float NeedTime;
            public float StageP;
            public float Story;
            public bool IsStay;
        }
    }
}
