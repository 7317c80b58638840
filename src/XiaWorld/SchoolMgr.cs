using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// 门派管理
    /// The player's school: its name and founding, level and prestige, the scores that make them,
    /// counters (g_emSchoolData), relations to other schools, the 24-hour time plan, unlocked gongs
    /// and buildings, the halls (Tang) and the feng shui of its rooms. Saved whole into SL_GAME.School.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SchoolMgr : IManagerModule
    {
        /// <summary>
        /// 分堂
        /// A hall of the school: its master, its members, the area bound to it and its mastery
        /// (a TangMasteryDef name).
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class Tang
        {
            [JsonProperty]
            public int Id;
            [JsonProperty]
            public string Name;
            [JsonProperty]
            public int Master;
            [JsonProperty]
            public string Mastery;
            /// <summary>
            /// The id of the AreaTang bound to it, 0 for none.
            /// </summary>
            [JsonProperty]
            public int Area;
            [JsonProperty]
            public List<int> Npcs = new List<int>();

            /// <summary>
            /// A hall works when it has a living master.
            /// </summary>
            public bool IsActive()
            {
                Npc m = ThingMgr.Instance.FindThingByID(Master) as Npc;
                return m != null && !m.IsDeath;
            }

            /// <summary>
            /// The master's power: his gong stage level, 0 when the hall has no working master.
            /// </summary>
            public int GetTangMasterPower()
            {
                if (!IsActive())
                {
                    return 0;
                }
                Npc m = ThingMgr.Instance.FindThingByID(Master) as Npc;
                return (int)m.PropertyMgr.Practice.GongStateLevel;
            }
        }

        /// <summary>
        /// The school the player's last game left (its name, rank and master), met again as a place.
        /// </summary>
        public class OldData
        {
            public string Name;
            public g_emPrestigeRank Rank;
            public string Master;
        }

        public static SchoolMgr Instance { get; private set; }

        public override string Desc { get { return TFMgr.Get("门派"); } }

        [JsonProperty]
        public bool Created;
        [JsonProperty]
        public string Name;
        [JsonProperty]
        public string Prefix;
        [JsonProperty]
        public string GrandMaster;
        [JsonProperty]
        public int MasterID;
        [JsonProperty]
        public g_emSchoolLevel Level;
        [JsonProperty]
        public g_emPrestigeRank PrestigeRank;
        [JsonProperty]
        public float BaseScore;
        [JsonProperty]
        public float GoodScore;
        [JsonProperty]
        public float BadScore;
        /// <summary>
        /// The score that unlocks buildings and events; UnLockLevel is its step.
        /// </summary>
        [JsonProperty]
        public float UnLockScore;
        [JsonProperty]
        public int UnLockLevel;
        [JsonProperty]
        public FengShuiScore FengShui;
        /// <summary>
        /// Outer disciples practise too.
        /// </summary>
        [JsonProperty]
        public bool Practice;
        [JsonProperty]
        public List<string> GongList = new List<string>();
        /// <summary>
        /// The gong list as an older save had it, kept for a version fix.
        /// </summary>
        [JsonProperty]
        public List<string> GongListBak;
        [JsonProperty]
        public List<string> UnLockBuildings = new List<string>();
        [JsonProperty]
        public List<Tang> Tangs = new List<Tang>();
        [JsonProperty]
        public g_emTimePlanning[] TimePlanning = new g_emTimePlanning[24];
        [JsonProperty]
        public int FoodIndex;
        [JsonProperty]
        public bool AutoCook;
        [JsonProperty]
        public int DiscipleCount;
        /// <summary>
        /// The highest master rank among the disciples (NewApprenticeLevel).
        /// </summary>
        [JsonProperty]
        public int ApprenticeLevel;
        [JsonProperty]
        public Dictionary<int, int> SchoolDatas = new Dictionary<int, int>();
        [JsonProperty]
        public Dictionary<int, float> Relations = new Dictionary<int, float>();
        /// <summary>
        /// Feng shui rank of each room (by area id) that counts for the school.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, g_emFengshuiRank> UnitFengshui = new Dictionary<int, g_emFengshuiRank>();
        [JsonProperty]
        public List<string> OldNames;
        [JsonProperty]
        public int OldFbao;
        [JsonProperty]
        public OldData OldSchoolData;

        int m_NpcCount;

        public SchoolMgr()
        {
            Instance = this;
        }

        /// <summary>
        /// The school's score: its base, plus good deeds, less bad ones.
        /// </summary>
        public float Score
        {
            get { return BaseScore + GoodScore - BadScore; }
        }

        public override void Init()
        {
            Instance = this;
            for (int i = 0; i < TimePlanning.Length; i++)
            {
                // Night hours sleep, the rest are free, until the player plans otherwise.
                TimePlanning[i] = (i >= 22 || i < 6) ? g_emTimePlanning.Sleep : g_emTimePlanning.None;
            }
            UpdateFengShui();
        }

        public void CreateSchool()
        {
            if (Created)
            {
                return;
            }
            Created = true;
            if (Level == g_emSchoolLevel.None)
            {
                Level = g_emSchoolLevel.Zhai;
            }
            GameWatch.Instance.BuryingPoint(BuryingPointType.SchoolCreate, 1);
            UpdateCount();
        }

        public int GetSchoolData(g_emSchoolData kind)
        {
            int v;
            SchoolDatas.TryGetValue((int)kind, out v);
            return v;
        }

        public void AddSchoolData(g_emSchoolData kind, int v = 1)
        {
            SchoolDatas[(int)kind] = GetSchoolData(kind) + v;
        }

        public float GetSchoolRelation(int id)
        {
            float v;
            Relations.TryGetValue(id, out v);
            return v;
        }

        /// <summary>
        /// Adds to the relation with a school; adding 0 makes it known.
        /// </summary>
        public void AddSchoolRelation(int id, float v)
        {
            Relations[id] = GetSchoolRelation(id) + v;
        }

        public void ChangeBaseScoreP(float p)
        {
            BaseScore *= p;
        }

        /// <summary>
        /// The plan of the current hour of the day.
        /// </summary>
        public g_emTimePlanning GetTimePlanning()
        {
            int h = (int)World.Instance.DayHour;
            if (h < 0 || h >= TimePlanning.Length)
            {
                h = 0;
            }
            return TimePlanning[h];
        }

        public void SetPlan(int hour, g_emTimePlanning plan)
        {
            if (hour >= 0 && hour < TimePlanning.Length)
            {
                TimePlanning[hour] = plan;
            }
        }

        /// <summary>
        /// Adds a gong to the school's list; false when it was there already. With tip, the player
        /// is told.
        /// </summary>
        public bool UnLockGong(string name, bool tip = true)
        {
            if (string.IsNullOrEmpty(name) || GongList.Contains(name))
            {
                return false;
            }
            GongList.Add(name);
            if (tip)
            {
                KLog.Dbg("UnLockGong {0}", name);
            }
            return true;
        }

        public void UnLockBuilding(string name)
        {
            if (!string.IsNullOrEmpty(name) && !UnLockBuildings.Contains(name))
            {
                UnLockBuildings.Add(name);
            }
        }

        public bool IsBuildingInUnLockList(string name)
        {
            return UnLockBuildings.Contains(name);
        }

        public void SetUnitFengshui(int id, g_emFengshuiRank rank)
        {
            UnitFengshui[id] = rank;
            UpdateFengShui();
        }

        public void RemoveUnitFengshui(int id)
        {
            if (UnitFengshui.Remove(id))
            {
                UpdateFengShui();
            }
        }

        /// <summary>
        /// The school's feng shui: each room's rank turned into a score (best +5 to worst -5), the
        /// mean of these read against the school's rank table. Without rooms the score is 0, a good
        /// place.
        /// </summary>
        void UpdateFengShui()
        {
            float sum = 0;
            foreach (var kv in UnitFengshui)
            {
                int v;
                if (GameDefine.SchoolFengshuiConvert.TryGetValue((int)kv.Value, out v))
                {
                    sum += v;
                }
            }
            float score = UnitFengshui.Count == 0 ? 0 : sum / UnitFengshui.Count;
            FengShui = (FengShuiScore)GameDefine.GetSchoollFengshui(score);
        }

        public Tang GetTang(int id)
        {
            return Tangs.Find(t => t.Id == id);
        }

        /// <summary>
        /// Binds an area to a hall, or with no area unbinds the hall's area. An area belongs to one
        /// hall only.
        /// </summary>
        public void BingTangArea(int tangId, AreaTang area = null)
        {
            Tang tang = GetTang(tangId);
            if (tang == null)
            {
                return;
            }
            if (tang.Area > 0)
            {
                AreaTang old = AreaMgr.Instance.FindAreaByID(tang.Area) as AreaTang;
                if (old != null && old != area)
                {
                    old.SetTang(null);
                }
            }
            if (area == null)
            {
                tang.Area = 0;
                return;
            }
            foreach (var t in Tangs)
            {
                if (t != tang && t.Area == area.ID)
                {
                    t.Area = 0;
                }
            }
            tang.Area = area.ID;
            area.SetTang(tang);
        }

        public void TangRemoveNpc(int tangId, Npc npc)
        {
            Tang tang = GetTang(tangId);
            if (tang == null || npc == null)
            {
                return;
            }
            tang.Npcs.Remove(npc.ID);
            if (tang.Master == npc.ID)
            {
                tang.Master = 0;
            }
        }

        /// <summary>
        /// The master's bonus to every hall: the stage level of the school's master.
        /// </summary>
        public int GetMasterPower()
        {
            Npc m = MasterID > 0 ? ThingMgr.Instance.FindThingByID(MasterID) as Npc : null;
            if (m == null || m.IsDeath)
            {
                return 0;
            }
            return (int)m.PropertyMgr.Practice.GongStateLevel;
        }

        public int GetNpcCount()
        {
            return m_NpcCount;
        }

        public int GetDiscipleMax()
        {
            return GameDefine.GetSchoolMaxDNpc(Level);
        }

        /// <summary>
        /// Recounts the school's people on the map.
        /// </summary>
        public void UpdateCount()
        {
            if (World.Instance == null || World.Instance.map == null)
            {
                return;
            }
            var npcs = World.Instance.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            m_NpcCount = npcs.Count;
            int d = 0;
            int w = 0;
            foreach (var n in npcs)
            {
                if (n.IsDisciple)
                {
                    d++;
                }
                else
                {
                    w++;
                }
            }
            DiscipleCount = d;
            SchoolDatas[(int)g_emSchoolData.NumDisciple] = d;
            SchoolDatas[(int)g_emSchoolData.NumWorker] = w;
        }

        public void AddDiscipleCount(Npc npc)
        {
            DiscipleCount++;
        }

        public void UpdateNpcRemove(Npc npc)
        {
            foreach (var t in Tangs)
            {
                t.Npcs.Remove(npc.ID);
                if (t.Master == npc.ID)
                {
                    t.Master = 0;
                }
            }
            if (npc.ID == MasterID)
            {
                MasterID = 0;
            }
        }

        public void NewApprenticeLevel(int rank)
        {
            if (rank > ApprenticeLevel)
            {
                ApprenticeLevel = rank;
            }
        }

        /// <summary>
        /// An outer disciple becomes an inner one: the player picks one of the school's gongs, and the
        /// person founds their own line with it (NpcPractice.PreApprentice), feels heaven and earth
        /// and then becomes a disciple at the gong's first stage.
        /// </summary>
        public void UpNpc2Disciple(Npc npc)
        {
            Wnd_SelectGongs2.Instance.Select(npc, delegate (string gong)
            {
                npc.PropertyMgr.Practice.PreApprentice(gong);
            }, null);
        }

        /// <summary>
        /// A school whose people are all gone is ended: it is counted and the school unmade.
        /// </summary>
        public void CheckSchoolKill()
        {
            UpdateCount();
            if (Created && m_NpcCount == 0)
            {
                GameWatch.Instance.BuryingPoint(BuryingPointType.SchoolDie, 1);
            }
        }

        /// <summary>
        /// The suffixes a school name may take (宗, 门, 派 ...), from the level up.
        /// </summary>
        public List<string> GetSuffixs()
        {
            var list = new List<string> { TFMgr.Get("寨"), TFMgr.Get("帮"), TFMgr.Get("派"), TFMgr.Get("门"), TFMgr.Get("宗"), TFMgr.Get("洞"), TFMgr.Get("宫") };
            return list;
        }

        public override void Save(SL_GAME data)
        {
            data.School = this;
        }

        public override IEnumerator Load(SL_GAME data)
        {
            SchoolMgr s = data.School;
            // Reading the save made that copy, and making it took the Instance; the manager in the
            // list takes its data and the Instance back.
            Instance = this;
            if (s != null)
            {
                JsonSerializerSettings set = new JsonSerializerSettings();
                set.ObjectCreationHandling = ObjectCreationHandling.Replace;
                JsonConvert.PopulateObject(JsonConvert.SerializeObject(s), this, set);
            }
            UpdateFengShui();
            yield break;
        }

        public override void Destroy()
        {
            Instance = null;
        }
    }
}
