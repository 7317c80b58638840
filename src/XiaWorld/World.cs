/*
 * Holds the one running game world: its calendar and clock, world flags, handbook progress, the
 * seeded random source, and the start-up sequences for new and loaded games. A new game goes
 * through MakeMap, Start and PlayerReady, which starts the BeginEvent coroutine. A loaded save
 * goes through LoadInit and LoadStart, which ends with the GameFix migrations. Render updates
 * weather visuals, and Step advances total time, the 600-second day, the year, and the map,
 * weather and warehouse. The static Instance is set by the constructors and LoadInit and cleared
 * by Destroy, and the coroutines check it after each wait so they stop once the world is gone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Fight;
using Newtonsoft.Json;
using DG.Tweening;
using XLua;
using System.Collections;


namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class World//整个游戏只允许存在一个World实例，
    {
        /// <summary>
        /// Builds a fresh world for a new game and makes it the current Instance. Map, flags and
        /// calendar are filled in later by MakeMap, Start and PlayerReady.
        /// </summary>
        public World()
        {
            Instance = this;
            Warehouse = new WorldWarehouse(this);
            Weather = new WeatherMapData();
        }

        /// <summary>
        /// Builds a world from an existing one by copying its Json-serialized members. Instance and
        /// the random seed are set before the copy. Warehouse.World is then pointed at this world,
        /// so the warehouse refers to the new world and not to w.
        /// </summary>
        public World(World w)
        {
            Instance = this;
            SetRandomSeed(Seed);
            GameUlt.CopyJsonProperty(typeof(World), w, this);
            Warehouse.World = this;
        }


        /// <summary>
        /// The one live world that the static helpers and coroutines read. It is null after
        /// Destroy, which the coroutines test to stop early.
        /// </summary>
        public static World Instance
        {
            get;
            private set;
        }

        //区域天气管理器
        [JsonProperty]
        public WeatherMapData Weather { get; private set; }

        /// <summary>
        /// True while any OpenFengshui call is unmatched by CloseFengshui, or while the warehouse
        /// counts at least one "FengShui" building.
        /// </summary>
        public bool Fengshui
        {
            get
            {
                return FengshuiEnable > 0 || Warehouse.GetBuildingCount("FengShui") > 0;
            }
        }

        /// <summary>
        /// Seconds elapsed in the current year, using the fixed 600-second day that Step uses. For
        /// example, YearDayCount 3 and DaySecond 150 give 3*600+150 = 1950.
        /// </summary>
        public float YearSecond
        {
            get
            {
                return YearDayCount * 600 + DaySecond;
            }
        }

        [JsonProperty]
        public int FrameCount { get; private set; }

        /// <summary>
        /// Converts DaySecond to a 0–24 clock against GameDefine.DAY_SECOND. A DaySecond equal to
        /// half of DAY_SECOND reads as hour 12.
        /// </summary>
        public float DayHour
        {
            get
            {
                return (DaySecond / GameDefine.DAY_SECOND) * 24f;
            }
        }

        [JsonProperty]
        public int DayCount { get; private set; }

        /// <summary>
        /// Day within the year, kept in 0..Weather.YearLength-1 by SetDay and by the rollover in
        /// Step.
        /// </summary>
        [JsonProperty]
        public int YearDayCount { get; set; }

        [JsonProperty]
        public float DaySecond { get; private set; }

        [JsonProperty]
        public bool KongMing
        {
            get; set;
        }
        [JsonProperty]
        public int YearCount
        {
            get; set;
        }
        [JsonProperty]
        public Dictionary<int, int> WorldFlags { get; private set; }

        /// <summary>
        /// The saved running total of game seconds. It is a double so that long totals keep their
        /// precision, and it is written under the Json name "TolSecond".
        /// </summary>
        [JsonProperty("TolSecond")]
        public double TolSecondD = 0;

        /// <summary>
        /// Float view of the total game time. The teacher and start-up coroutines wait on it, so
        /// those waits only advance while Step runs.
        /// </summary>
        [JsonIgnore]
        public float TolSecond
        {
            get
            {
                return (float)TolSecondD;
            }
        }

        /// <summary>
        /// Collects frame deltas until they reach 0.1 seconds, then flushes them into TolSecondD.
        /// TolSecond therefore moves in steps of at least 0.1.
        /// </summary>
        [JsonProperty]
        float TolSecondTemp;

        public bool IsStart { get; private set; }

        /// <summary>
        /// Countdown in game seconds. When Step takes it from above 0 to 0 or below, it is clamped
        /// to 0 and the NewBorn sequence starts once.
        /// </summary>
        [JsonProperty]
        public float Newborn;

        [JsonProperty]
        public Dictionary<string, int> IllustratedHandbook { get; private set; }

        /// <summary>
        /// First step after a save is deserialized: it re-registers this world as Instance and
        /// reseeds the random source from the saved static Seed before LoadStart runs.
        /// </summary>
        public void LoadInit()
        {
            Instance = this;
            SetRandomSeed(Seed);
        }


        /// <summary>
        /// Records handbook progress for name, overwriting any earlier value rather than adding to
        /// it. The handbook window is redrawn only if it is already showing.
        /// </summary>
        public void OpenIllustratedHandbook(string name, int progress = 1)
        {
            if (IllustratedHandbook == null)
            {
                IllustratedHandbook = new Dictionary<string, int>();
            }
            IllustratedHandbook[name] = progress;
            if (Wnd_IllustratedHandbookWindow.Instance.isShowing)
            {
                Wnd_IllustratedHandbookWindow.Instance.ShowOrUpdate();
            }
        }

        /// <summary>
        /// Returns the stored progress for name, or 0 when the handbook was never opened or the
        /// name has no entry.
        /// </summary>
        public int GetIllustratedHandbookNum(string name)
        {
            if (IllustratedHandbook == null)
            {
                return 0;
            }

            if (IllustratedHandbook.ContainsKey(name))
            {
                return IllustratedHandbook[name];
            }

            return 0;
        }

        /// <summary>
        /// Requires both the RealMode switch and HardCore game mode. RealMode on its own has no
        /// effect here.
        /// </summary>
        public bool IsRealMode
        {
            get
            {
                return RealMode && GameMode == g_emGameMode.HardCore;
            }
        }

        /// <summary>
        /// Adds v to the flag's current value. TryGetValue leaves vv at 0 for a missing key, so the
        /// first add simply stores v. Adding 3 and then 2 gives 5.
        /// </summary>
        public void AddFlag(int key, int v)
        {
            if (WorldFlags == null)
            {
                WorldFlags = new Dictionary<int, int>();
            }

            int vv;
            WorldFlags.TryGetValue(key, out vv);

            WorldFlags[key] = vv + v;
        }

        public void AddFlag(g_emWorldFlag key, int v)
        {
            AddFlag((int)key, v);
        }

        public void SetFlag(g_emWorldFlag key, int v)
        {
            SetFlag((int)key, v);
        }


        /// <summary>
        /// Overwrites the flag, unlike AddFlag, which accumulates.
        /// </summary>
        public void SetFlag(int key, int v)
        {
            if (WorldFlags == null)
            {
                WorldFlags = new Dictionary<int, int>();
            }

            WorldFlags[key] = v;
        }

        /// <summary>
        /// Night covers hours 0 to 5 and 19 to 24 inclusive. At 18.9 it is still day; at 19.0 it is
        /// night.
        /// </summary>
        public bool IsNight()
        {
            return DayHour <= 5 || DayHour >= 19;
        }

        /// <summary>
        /// Returns 0 for a flag that was never set. It also creates the dictionary if it is
        /// missing, so reads work before LoadStart.
        /// </summary>
        public int GetFlag(int key)
        {
            if (WorldFlags == null)
            {
                WorldFlags = new Dictionary<int, int>();
            }

            int v = 0;
            WorldFlags.TryGetValue(key, out v);

            return v;
        }

        public int GetFlag(g_emWorldFlag key)
        {
            return GetFlag((int)key);
        }


        /// <summary>
        /// Turns on the Ling tile map once. The flag is saved, and LoadStart uses it to show the
        /// same layer again after loading.
        /// </summary>
        public void OpenLingView()
        {
            if (LingView)
            {
                return;
            }

            LingView = true;
            MapRender.Instance.GetTilemap(g_emTileMapType.Ling).IsVisible = true;
        }

        /// <summary>
        /// FengshuiEnable works as a nesting counter: each open must be balanced by a close. The
        /// counter is not serialized, so it starts at 0 after a load.
        /// </summary>
        public void OpenFengshui()
        {
            FengshuiEnable++;
        }

        public void CloseFengshui()
        {
            FengshuiEnable--;
        }

        /// <summary>
        /// Keeps ReincarnateSee free of duplicates. The list must not be null, which LoadStart
        /// ensures for loaded saves.
        /// </summary>
        public void AddReincarnateSee(int id)
        {
            if (!ReincarnateSee.Contains(id))
            {
                ReincarnateSee.Add(id);
            }
        }


        public bool CheckReincarnateSee(int id)
        {
            return ReincarnateSee.Contains(id);
        }

        /// <summary>
        /// Fu values live in the global data manager rather than in this world. The world's own
        /// FuSaves serves only as a source that GameFix migrates from.
        /// </summary>
        public float GetFuValue(string name)
        {
            return GlobleDataMgr.Instance.GetFuValue(name);
        }

        public void SaveFuValue(string name, float v)
        {
            GlobleDataMgr.Instance.SaveFuValue(name, v);
        }

        /// <summary>
        /// Registers the old sect under the fixed GameDefine.OLD_SCHOOLID with a generated
        /// description. It also renames and re-describes the "Place_OldSchool" place so the map
        /// shows the sect's name.
        /// </summary>
        private void InitOldSchool(string schoolname, g_emPrestigeRank rank, string master)
        {
            var sd = new SchoolData();
            sd.Name = schoolname;
            sd.Rank = rank;
            sd.Desc = string.Format(TFMgr.Get("由{0}一手创建的修行门派，自成立以来，便如异军突起，短短数年便成就宗师气象，于修行界占据一席之地，留下赫赫威名。"), master);
            SchoolGlobleMgr.Instance.AddNewSchool(GameDefine.OLD_SCHOOLID, sd);
            PlaceDef place = PlacesMgr.Instance.GetPlaceDef("Place_OldSchool");
            place.DisplayName = schoolname;
            place.Desc = string.Format(TFMgr.Get("江湖名门{0}所处之地，原本只是一座无人问津的荒山，但所谓山不在高，有仙则灵。此地经过{0}几代弟子数百年发展，早已成为仙家洞天福地。"), schoolname);
        }

        /// <summary>
        /// Finishes loading a save. The old sect is rebuilt first, because sect data is not kept in
        /// the place definitions. Collections that may deserialize as null are then replaced. The
        /// map is restored before Weather.LoadInit reads it. ChangeDay fires the day events before
        /// IsStart lets Step run. Last come challenge setup, the teacher for early games, and
        /// GameFix.
        /// </summary>
        public void LoadStart()
        {
            if (SchoolMgr.Instance.OldSchoolData != null)
            {
                var sd = SchoolMgr.Instance.OldSchoolData;
                InitOldSchool(sd.Name, sd.Rank, sd.Master);
            }

            if (WorldFlags == null)
            {
                WorldFlags = new Dictionary<int, int>();
            }

            if (ReincarnateSee == null)
            {
                ReincarnateSee = new List<int>();
            }

            if (FuSaves == null)
            {
                FuSaves = new Dictionary<string, float>();
            }

            map.AfterLoad();

            Weather.LoadInit(map);

            ChangeDay();
            IsStart = true;

            if (LingView)
            {
                MapRender.Instance.GetTilemap(g_emTileMapType.Ling).IsVisible = true;
            }

            if (this.GameMode == g_emGameMode.Challenge)
            {
                CHelper = new ChallengeHelper(this.ChallengeIndex);
                CHelper.Enter();
            }


            // The teacher arrives only in Normal or HardCore games that have none yet, and only
            // when the save is still on day 0 or 1.
            if (!HasTeacher && (GameMode == g_emGameMode.Normal || GameMode == g_emGameMode.HardCore ))
            {
                if (DayCount <= 1)
                {
                    GameWatch.Instance.StartCoroutine(ShowTeacher());
                }
            }

            GameFix();
        }

        /// <summary>
        /// Applies one-time corrections to loaded saves. The version checks only fire when
        /// GameWatch reports a positive LoadVersion at or below each threshold.
        /// </summary>
        void GameFix()
        {
            if (GameWatch.Instance.LoadVersion > 0 && GameWatch.Instance.LoadVersion <= 0.9462f)
            {
                GlobleDataMgr.Instance.CleanFood();
            }

            if (GameWatch.Instance.LoadVersion > 0 && GameWatch.Instance.LoadVersion <= 0.94903)
            {
                GameWatch.Instance.Achievement.FixSteamAchievment();
            }

            // Evidence of an old sect (saved names, a sealed fabao, or an unlocked old-school
            // place) without its data triggers a prompt for the sect name.
            if ((SchoolMgr.Instance.OldNames != null || SchoolMgr.Instance.OldFbao > 0 || !PlacesMgr.Instance.IsLocked("Place_OldSchool")) && SchoolMgr.Instance.OldSchoolData == null)
            {
                Wnd_Message.Show(TFMgr.Get("抱歉，因为某种异常的原因系统忘记了您老门派的名字，需要您重新告诉我们。谢谢。"), 1, (s) =>
                    {
                        Wnd_Message.Show(TFMgr.Get("老门派"), 1, (txt) =>
                            {
                                // An empty answer falls back to the default old-sect name, so
                                // InitOldSchool always receives a name.
                                txt = string.IsNullOrEmpty(txt) ? TFMgr.Get("老门派") : txt;
                                SchoolMgr.Instance.OldSchoolData = new SchoolMgr.OldData() { Name = txt, Rank = g_emPrestigeRank.Rank0, Master = TFMgr.Get("神秘大能") };
                                var sd = SchoolMgr.Instance.OldSchoolData;
                                InitOldSchool(sd.Name, sd.Rank, sd.Master);
                            }, true, TFMgr.Get("输入老门派的名字"), 1);
                    });
            }


            // Moves the world's FuSaves into the global store only when the global store has none.
            // Clearing FuSaves afterwards keeps this branch from running on later loads.
            if (GameWatch.Instance.LoadVersion > 0 && GlobleDataMgr.Instance.FuSaves == null && FuSaves != null)
            {
                GlobleDataMgr.Instance.FuSaves = FuSaves;
                GlobleDataMgr.Instance.modifier = true;
                GlobleDataMgr.SaveData();
                FuSaves = null;
            }
        }




        /// <summary>
        /// Starts a new game's clock. With the defaults, SetDay places the year on day 80 modulo
        /// YearLength at hour 8, which is DaySecond 200. IsStart is set last, so Step and Render
        /// stay idle until then.
        /// </summary>
        public void Start(int daycount = 80, float h = 8)
        {
            Weather.Init(map);
            SetDay(daycount, h);
            IsStart = true;
        }


        /// <summary>
        /// Attaches an already-built map and lets it finish initialising with this world as its
        /// owner.
        /// </summary>
        public void MakeMap(Map m)
        {
            map = m;
            map.World = this;
            map.AfterInit();

        }


        /// <summary>
        /// Prepares the starting party after the map exists. Each player-controlled npc gets its
        /// starting modifier, mood and experiences, leads gain hot points, and reincarnated npcs
        /// are marked as seen. If the sect knows no gong, one of five is unlocked at random. Build
        /// mode and carried-over old-sect data then add their extras before BeginEvent starts.
        /// </summary>
        public void PlayerReady()
        {
            //玩家的可以行动的npc
            GameWatch.Instance.TrueQuit = false;
            // Copies the active-npc collection into a new list before the loop changes those npcs.
            List<Npc> Wisdoms = new List<Npc>(map.Things.GetPlayerActiveNpcs());

            foreach (var npc in Wisdoms)
            {
                if (npc.IsLead)
                {
                    NpcMgr.Instance.AddNpcHotPoint(npc.ID, 25);
                }

                npc.AddModifier("Character_Initialization", 1);
                npc.AddMood("BaseExpect1");

                if (npc.Reaincarnate > 0)
                {
                    AddReincarnateSee(npc.Reaincarnate);

                }

                foreach (var item in npc.PropertyMgr.ExperienceList)
                {
                    NpcExperienceMgr.DoExperience(npc, item);
                }
            }



            var list2 = new List<string>() { "Gong_1_Shui", "Gong_8_Jin", "Gong_9_Mu", "Gong_10_Huo", "Gong_11_Tu" };
            if (SchoolMgr.Instance.GongList.Count == 0)
            {
                SchoolMgr.Instance.UnLockGong(list2[RandomRange(0, list2.Count)], false);
            }
            // A new world's outer disciples practise their foundation from its start.
            SchoolMgr.Instance.Practice = true;



            if (GameMode == g_emGameMode.Build)
            {
                // Build mode makes one rate-12 star-essence item, uses it as the source for five
                // fast puppets, and then removes it so it does not stay on the map.
                var item = ItemRandomMachine.RandomItem("Item_StarEssence", null, 0, 12);
                for (int i = 0; i < 5; i++)
                {
                    var puppet = ThingMgr.Instance.AddPuppet(rate: 12, oitem: item, key: map.RandomBronGrid());
                    puppet.PropertyMgr.ModifierProperty("MoveSpeed", 50);
                    puppet.SetName(TFMgr.Get("太虚傀儡"));

                }
                ThingMgr.Instance.RemoveThing(item, false, false);

                SchoolMgr.Instance.CreateSchool();
            }

            if (GameWatch.Instance.OldData != null)
            {
                if (GameWatch.Instance.OldData != null && !string.IsNullOrEmpty(GameWatch.Instance.OldData.SchoolName))
                {
                    var old = GameWatch.Instance.OldData;
                    SchoolMgr.Instance.OldSchoolData = new SchoolMgr.OldData() { Name = old.SchoolName, Rank = old.SchoolRank, Master = old.SchoolMaster };
                    InitOldSchool(old.SchoolName, old.SchoolRank, old.SchoolMaster);
                    SchoolMgr.Instance.AddSchoolRelation(GameDefine.OLD_SCHOOLID, 600f);

                    ItemThing fabao = null;

                    if (!string.IsNullOrEmpty(old.FBName))
                    {
                        // Recreates the old sect's fabao from its saved rate, quality and stuff.
                        // keeprate holds the saved rate. Name, maker and god count are then
                        // applied.
                        fabao = ItemRandomMachine.RandomFabao(g_emItemLable.FightFabao, old.FBRate, old.FBRate, old.FBQ, old.FBOName, old.FBOStuff, keeprate: true);

                        if (fabao != null)
                        {
                            fabao.SetName(old.FBName);
                            fabao.Author = old.FBMaker;
                            fabao.Fabao.AddGodCount(old.FBGod);
                        }

                    }


                    // If no saved fabao was named, or rebuilding it failed, a plain rate-10
                    // fighting fabao takes its place.
                    if (fabao == null)
                    {
                        fabao = ItemRandomMachine.RandomFabao(g_emItemLable.FightFabao, 10, 10);
                    }

                    if (fabao != null)
                    {
                        fabao.SetDesc(string.Format(TFMgr.Get("{0}之镇派法宝，乃是前代派中高人的贴身法器。但自从百年前便被封印，再无人启用，似乎在等待着什么。"), old.SchoolName));
                        SchoolMgr.Instance.OldFbao = fabao.ID;
                    }

                    SchoolMgr.Instance.OldNames = old.Names;


                }
            }

            GameWatch.Instance.StartMonoCoroutine(BeginEvent());
        }


        /// <summary>
        /// Opening sequence of a new game. Showing and then hiding the main window prepares it, and
        /// the time scale drops to 0.01 while the intro text plays. After the camera opens,
        /// non-Build games wait 3 seconds, select the first gong, save, and run ShowTeacher. They
        /// then wait 60 game seconds and start a long rainstorm on the player's first new game.
        /// </summary>
        IEnumerator BeginEvent()
        {
            Wnd_GameMain.Instance.Show();
            Wnd_GameMain.Instance.Hide();
            Time.timeScale = 0.01f;
            GameWatch.Instance.PlayBGM("bgm_open", false, false);
            if (GameWatch.Instance.Mode == g_emGameMode.Build)
            {
                yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("太虚幻境\n假作真时真亦假，无为有时有还无。\n太上有道虚作实，心中无疑幻成真。"), 1.4f);

            }
            else if (GameWatch.Instance.OldData != null)
            {
                yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("在逃亡途中，你们不幸被追杀的敌人找寻到，生死关头，一名青山高冠的仙人从天而降，飞剑如电，瞬间将追兵斩杀。\n  你们刚准备拜谢救命之恩，那名仙人就挥手阻止了你们，而后连说三声真像，便留下一封信笺，化光而去……"), 12f);
            }
            else
            {
                yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("数日逃亡之后……"), 1.4f);
            }

            GlobleDataMgr.Instance.NewCount++;
            MainManager.Instance.Play();

            MapCamera.Instance.OpenCameras();
            Wnd_GameMain.Instance.Show();
            MapCamera.Instance.LookKey(map.RandomBronGrid());
            if (GameWatch.Instance.Mode == g_emGameMode.Build)
            {
                yield break;
            }

            yield return new WaitForSeconds(3);
            if (Instance == null)
            {
                yield break;
            }

            // ShowTeacher is awaited here before saves is reassigned, so the two coroutines never
            // wait on the shared field at the same time along this path.
            if (!WorldDebugValue.NoTeacher)
            {
                Wnd_SelectGongs2.Instance.Select(null, null, SchoolMgr.Instance.GongList[0]);
                MainManager.Instance.NeedSave();
                yield return ShowTeacher();

                saves = TolSecond + 60;
                // The lambda reads saves on each check, so it compares against whatever value the
                // field holds at that moment.
                yield return new WaitUntil(() =>
                {
                    return TolSecond >= saves;
                });


            }


            if (Instance == null)
            {
                yield break;
            }

            // NewCount was incremented just above, so a value of 1 means this is the first world
            // started with the current global data.
            if (GlobleDataMgr.Instance.NewCount == 1 && Instance != null)
            {
                Weather.BeginWeather("Rainstorm_Long");
            }

        }

        /// <summary>
        /// Target time shared by the WaitUntil checks in BeginEvent and ShowTeacher.
        /// </summary>
        float saves;


        /// <summary>
        /// Brings in the teacher npc. After 5 game seconds it fires event 10024, then makes a
        /// reincarnated npc on a born grid free of items. It equips the npc richly, starts its
        /// fabao in practice mode, flags it as the teacher and lands it with a jump animation. It
        /// clears tall plants and mines within 4 cells, then plays the talk and releases the
        /// camera. HasTeacher is set before the talk so a later load does not repeat it.
        /// </summary>
        public IEnumerator ShowTeacher()
        {
            if (WorldDebugValue.NoTeacher)
            {
                yield break;
            }

            if (Instance == null)
            {
                yield break;
            }

            saves = TolSecond + 5f;
            yield return new WaitUntil(() =>
            {
                return TolSecond >= saves;
            });

            if (Instance == null)
            {
                yield break;
            }

            GameEventMgr.Instance.TriggerEvent(10024);

            saves = TolSecond + 0.1f;
            yield return new WaitUntil(() =>
            {
                return TolSecond >= saves;
            });

            var newnpc = NpcRandomMechine.MakeReincarnateNpc(10000);
            var list = new List<int>();
            foreach (var item in map.BornSpace)
            {
                if (map.Things.GetThingAtGrid(item, g_emThingType.Item) == null)
                {
                    list.Add(item);
                }
            }
            // Prefers a born-space cell with no item on it. When every cell is occupied it falls
            // back to map.RandomBronGrid.
            NpcMgr.Instance.AddNpc(newnpc, key: list.Count > 0 ? list[RandomRange(0, list.Count)] : map.RandomBronGrid(), map: Instance.map, camp: g_emFightCamp.Friend);
            ThingMgr.Instance.EquptNpc(newnpc, 10, g_emNpcRichLable.Richest, false, true);

            var fbitem = newnpc.Equip.GetEquip(g_emEquipType.AtkFabao);
            if (fbitem != null)
            {
                FightMgr.Instance.FabaoMgr.CreateFaBao(fbitem, newnpc, 0, g_emFaBaoMode.Practice);
            }
            newnpc.AddModifier("SysTeacherModifier");
            newnpc.Needs.AddNeedValue(g_emNeedType.Practice, 9999);
            newnpc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 1f, "Jumpoffjian", TFMgr.Get("落地")));
            newnpc.TargetMode = 2;
            MapCamera.Instance.LookKey(newnpc.Key);
            MapCamera.Instance.LockAtThing(newnpc);
            GridMgr.Inst.DoAroundKey(newnpc.Key, 4, (i, node) =>
            {
                var p = map.Things.GetThingAtGrid(node, g_emThingType.Plant) as PlantThing;
                if (p != null)
                {
                    // Tall plants play their cut animation and are removed as cut; mines are
                    // removed through ThingMgr. Both kinds drop their harvest first, so resources
                    // are not lost.
                    if (p.def.Plant.Kind == g_emPlantKind.HighPlant || p.def.Plant.Kind == g_emPlantKind.Mine)
                    {
                        if (p.def.Plant.Kind == g_emPlantKind.HighPlant && p.View != null)
                        {
                            p.View.CutEnd();
                        }
                        p.DoHarvest(null, false, 1);
                        p.DoDrop(null, false, 1);
                        if (p.def.Plant.Kind == g_emPlantKind.HighPlant)
                        {
                            p.CutRemove();
                        }
                        else
                        {
                            ThingMgr.Instance.RemoveThing(p, false, false);
                        }
                    }
                }
                return true;
            });

            EffectPool.Instance.GetEffect(100003, newnpc.Pos, 10);
            newnpc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag);
            HasTeacher = true;
            yield return new WaitForSeconds(1);
            if (Instance == null)
            {
                yield break;
            }
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10003));

            yield return new WaitForSeconds(2);
            if (Instance == null)
            {
                yield break;
            }
            MapCamera.Instance.LockAtThing(null);
        }


        /// <summary>
        /// Starts the long rainstorm after 20 seconds if this is the first new game and the world
        /// still exists.
        /// </summary>
        IEnumerator Long()
        {
            yield return new WaitForSeconds(20);
            if (GlobleDataMgr.Instance.NewCount == 1 && Instance != null)
            {
                Weather.BeginWeather("Rainstorm_Long");
            }
        }



        /// <summary>
        /// Generates a new map of size×size cells from the biome chosen by GameWatch.SizeLevel.
        /// Size levels 0 and 1 both use "128Biome". The maker is released before map.AfterInit
        /// runs.
        /// </summary>
        public IEnumerator MakeMap(int size)
        {
            var mapmake = new MapMaker();
            map = new Map(size);
            map.Seed = GameWatch.Instance.Seed;
            yield return mapmake.Make(Biomes[GameWatch.Instance.SizeLevel], size, size, this, map);
            mapmake.Destroy();
            map.AfterInit();
            mapmake = null;
        }


        //从这里开始执行的才需要设置种子！
        [JsonProperty]
        public static int Seed = 0;
        /// <summary>
        /// A seed of 0 is replaced with a random one from Unity's generator. The chosen seed is
        /// written back to Seed so it is saved with the world and the same sequence can be rebuilt.
        /// </summary>
        public static void SetRandomSeed(int seed)
        {
            if (seed == 0)
            {
                seed = UnityEngine.Random.Range(-999999999, 999999999);
            }
            Seed = seed;
            GMathUtl.SetRandomSeed(seed);
            m_bRandomInited = true;
        }

        static bool m_bRandomInited = false;
        /// <summary>
        /// Every random draw is meant to follow SetRandomSeed. The assertion accepts an unseeded
        /// state only while GameWatch reports OldLoad.
        /// </summary>
        public static float RandomRange(float a, float b)
        {
            GException.G_Assert(m_bRandomInited || GameWatch.Instance.OldLoad);
            var v = GMathUtl.Random(a, b);
            return v;
        }

        public static int RandomRange(int a, int b)
        {
            GException.G_Assert(m_bRandomInited || GameWatch.Instance.OldLoad);

            var v = GMathUtl.Random(a, b);
            return v;
        }

        /// <summary>
        /// Returns true when a uniform draw in 0..1 is at most a, so a acts as a probability. For
        /// example, 0.001 passes about once in a thousand calls.
        /// </summary>
        public static bool RandomRate(float a)
        {
            GException.G_Assert(m_bRandomInited || GameWatch.Instance.OldLoad);
            var v = RandomRange(0f, 1f);
            return v <= a;
        }


        /// <summary>
        /// Keeps drawing normal-distribution samples, rounding each up, until one lies within
        /// min..max inclusive. A sample of 2.1 becomes 3, and is kept only if 3 is within the
        /// range.
        /// </summary>
        public static int RandomNumberInNormalDistributionInt(float a, float b, int min, int max)
        {
            var v = Mathf.CeilToInt(RandomNumberInNormalDistribution(a, b));
            while (v < min || v > max)
            {
                v = Mathf.CeilToInt(RandomNumberInNormalDistribution(a, b));
            }

            return v;
        }

        public static float RandomNumberInNormalDistribution(float a, float b)
        {
            GException.G_Assert(m_bRandomInited || GameWatch.Instance.OldLoad);
            return GMathUtl.GetNumberInNormalDistribution(a, b);
        }


        /// <summary>
        /// Sets the calendar from a day number and an hour. An h of 8 gives DaySecond 8/24*600 =
        /// 200. A curday below 0 leaves DayCount unchanged. ChangeDay then fires the day-change
        /// events.
        /// </summary>
        public void SetDay(int daycount, float h, int curday = -1)
        {
            if (curday >= 0)
            {
                DayCount = curday;
            }

            YearDayCount = daycount % Weather.YearLength;
            DaySecond = h / 24f * 600;

            ChangeDay();
        }


        public void Render(float dt)
        {
            if (!IsStart)
            {
                return;
            }

            Weather.Update(dt);
        }

        /// <summary>
        /// Does nothing before start or in debug mode. Step feeds the challenge helper, the chance
        /// of a crane, total time, the day and year counters, the map, weather and warehouse, and
        /// the newborn countdown.
        /// </summary>
        public void Step(float dt)
        {
            if (!IsStart || GameMain.Instance.DebugMode)
            {
                return;
            }

            if (CHelper != null)
            {
                CHelper.Step(dt);
            }

            // At most one crane check passes per day: after it passes, XianHe equals DayCount.
            // Each passing check then gives four independent 1% chances to add a crane.
            if (XianHe < DayCount && RandomRate(0.001f))
            {
                for (int i = 0; i < 4; i++)
                {
                    if (RandomRate(0.01f))
                    {
                        MapRender.Instance.AddXianHe();
                    }
                }
                XianHe = DayCount;
            }

            FrameCount++;
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateFrame, null);
            TolSecondTemp += dt;
            if (TolSecondTemp >= 0.1f)
            {
                TolSecondD += TolSecondTemp;
                TolSecondTemp = 0;
            }

            DaySecond += dt;
            // Time past 600 is dropped at rollover. For example, 599.9 plus 0.3 starts the next
            // day at 0, not at 0.2.
            if (DaySecond >= 600)
            {
                DayCount++;
                YearDayCount++;

                // The year rolls over when YearDayCount reaches YearLength, matching SetDay's
                // range.
                if (YearDayCount >= Weather.YearLength)
                {
                    YearDayCount = 0;
                    YearCount++;
                    GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.YearChange, YearCount);
                }


                DaySecond = 0;
                ChangeDay();

            }

            map.Step(dt);
            Weather.Step(dt);
            Warehouse.Step(dt);

            if (Newborn > 0)
            {
                Newborn -= dt;
                if (Newborn <= 0)
                {
                    Newborn = 0;
                    GameWatch.Instance.StartCoroutine(NewBorn());
                }
            }
        }



        /// <summary>
        /// Shows a time-skip caption, culls sects at random and adds one new human worker to the
        /// player camp. The worker is reincarnated when the rate check passes and data exists. It
        /// is equipped at a random wealth level and given the biome's second starting items. The
        /// npc then idles, and the camera finds it before event 10029 fires.
        /// </summary>
        IEnumerator NewBorn()
        {
            Wnd_GameStartDesc.Instance.Show(TFMgr.Get("春去冬来，草长莺飞。数年后……"), 0);
            yield return new KWaitForSeconds(1f);

            map.RandomKillSchool();
            Npc npc = null;
            if (RandomRate(NpcMgr.Instance.ThinkReincarnateRate(0.001f)))
            {
                var rdata = NpcMgr.Instance.RandomReincarnateData(true);
                if (rdata != null)
                {
                    npc = NpcRandomMechine.RandomNpc("Human", rdata.Sex, 0, null, rdata.LastName, rdata.FristName, reincarnate: rdata);
                }
            }

            if (npc == null)
            {
                npc = NpcRandomMechine.RandomNpc("Human", g_emNpcSex.None, 0);
            }

            ThingMgr.Instance.EquptNpc(npc, 0, (g_emNpcRichLable)RandomRange(0, 5), false, false);

            npc.SetCamp(g_emFightCamp.Player);
            npc.ChangeRank(g_emNpcRank.Worker, true);
            npc.AddModifier("Character_Initialization");
            npc.AddMood("BaseExpect1");
            NpcMgr.Instance.AddNpc(npc, key: map.RandomBronGrid(), map: map, camp: g_emFightCamp.Player);
            if (WorldMgr.Instance.curWorld.map.Biomedef.BeginItem2 != null)
            {
                foreach (var item in WorldMgr.Instance.curWorld.map.Biomedef.BeginItem2)
                {
                    var count = item.Count;
                    var name = item.Name;

                    // A start item with a count of 0 or less is dropped as one full stack of that
                    // item.
                    if (count <= 0)
                    {
                        count = ThingMgr.Instance.GetDef(g_emThingType.Item, name).MaxStack;
                    }

                    map.DropItems(name, item.Stuff, count, npc.Key);
                }
            }

            npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 20f, "ksLRDL", TFMgr.Get("观察四周")));
            yield return new WaitForSeconds(10);
            Wnd_GameStartDesc.Instance.wait = 0.1f;
            yield return new WaitForSeconds(1);
            MapCamera.Instance.LookKey(npc.Key);
            GameEventMgr.Instance.TriggerEvent(10029, npc);
        }


        /// <summary>
        /// Runs on each day change and when a day is set or loaded. It clears KongMing, notifies
        /// listeners and weather, and unlocks achievement 2023 when the session has run at least 4
        /// hours (14400 s) and the local clock is between 0:00 and 5:59.
        /// </summary>
        void ChangeDay()
        {
            KongMing = false;
            EventMgr.Instance.EventTrigger(g_emEvent.DayChange, null);
            Weather.ChangeDay();

            if (Time.realtimeSinceStartup >= 4 * 3600)
            {
                var dt = System.DateTime.Now;
                if (dt.Hour <= 5 && dt.Hour >= 0)
                {
                    GameWatch.Instance.Achievement.UnLockAchievement(2023);
                }
            }
        }

        /// <summary>
        /// Accepts every condition for every thing; neither argument is read.
        /// </summary>
        public bool CheckActionCondition(ActionCondition con, Thing npc)
        {
            return true;
        }


        //因为位置匹配网格，所以要偏移0.5
        Vector3 P05 = new Vector3(0.5f, 0.5f, 0);
        //从位置转到网格
        public int Position2GridKey(Vector3 pos)
        {
            // Shifts by half a cell before lookup, so a position anywhere inside a cell maps to
            // that cell.
            return GridMgr.Inst.Pos2Grid(pos + P05, false);
        }

        public Vector3 Key2Position(int key)
        {
            return GridMgr.Inst.Grid2Pos(key);
        }

        /// <summary>
        /// Subtracts the half-cell offset from the grid position of cell (a, b). The single-key
        /// overload returns GridMgr's position unchanged.
        /// </summary>
        public Vector3 Key2Position(int a, int b)
        {
            return GridMgr.Inst.Grid2Pos(a, b) - P05;
        }

        /// <summary>
        /// Clearing Instance lets pending coroutines see that the world is gone and stop at their
        /// next check.
        /// </summary>
        public void Destroy()
        {
            map.Destroy();
            map = null;
            Instance = null;
        }

        public void AddMood2AllPlayerNpc(string name, string ex = null)
        {
            var list = map.Things.GetPlayerActiveNpcs();
            foreach (var npc in list)
            {
                npc.AddMood(name, ex);
            }
        }

        /// <summary>
        /// With remove set, it deletes the named favour toward him from every active player npc;
        /// otherwise it adds that favour.
        /// </summary>
        public void AddFavour2AllPlayerNpc(string name, Npc him, bool remove = false)
        {
            var list = map.Things.GetPlayerActiveNpcs();
            foreach (var npc in list)
            {
                if (remove)
                {
                    npc.PropertyMgr.RelationData.RemoveFavour(him, name);
                }
                else
                {
                    npc.AddFavour(him, name);
                }

            }
        }

        private string[] Biomes = new string[3] { "128Biome", "128Biome", "192Biome" };

        private List<g_emBehaviourWorkKind> DisbaleFix = new List<g_emBehaviourWorkKind>() { g_emBehaviourWorkKind.Build, g_emBehaviourWorkKind.Cutoff };

        [JsonProperty]
        public bool HasTeacher;
        [JsonProperty]
        public int SaveID;

        [JsonProperty]
        public string UserID;

        [JsonProperty]
        public WorldWarehouse Warehouse;
        [JsonProperty]
        public Map map;
        [JsonProperty]
        public g_emGameMode GameMode;
        //挑战模式的索引
        [JsonProperty]
        public int ChallengeIndex;

        [JsonProperty]
        public bool NewBee;

        [JsonProperty]
        public bool RealMode;

        [JsonProperty]
        public Vector2 OurPlace = new Vector2(1263f, 792f);

        [JsonProperty]
        public List<int> ReincarnateSee = new List<int>();

        /// <summary>
        /// Not serialized: fengshui opened through OpenFengshui is not kept after a load, while the
        /// building count still applies.
        /// </summary>
        private int FengshuiEnable;

        public string GameEventDriver = "NormalFate";
        [JsonProperty]
        public bool LingView = false;

        [JsonProperty]
        public Dictionary<string, float> FuSaves = new Dictionary<string, float>();

        /// <summary>
        /// Last day on which a crane check passed. It is not serialized, so it is 0 after a load.
        /// </summary>
        int XianHe;

        /// <summary>
        /// Created only in Challenge mode by LoadStart; Step advances it when it exists.
        /// </summary>
        ChallengeHelper CHelper;
    }


    /// <summary>
    /// Pairs an item with a count.
    /// </summary>
    public class ItemLocation
    {
        public ItemThing item;
        public int Count;
    }
}
