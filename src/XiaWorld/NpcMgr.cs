/*
 * Loads the NPC definition tables into static dictionaries during Init: races, bodies, damages,
 * moods, relations, favours, story events, backstories and reincarnation entries. It then serves
 * lookups that lazily merge each definition with its parent and fall back to a named default when
 * a name is missing. The same manager builds random names and titles from cached text tables,
 * keeps a per-id hot score that is saved, loaded and re-ranked at most once per frame, and carries
 * out NPC rebirth. It also rolls weighted story events into NPC memories and spawns elite enemy
 * groups, while Step only runs the work-free tip check that CheckWorkFree flags. Init must run
 * first, because it assigns Instance and fills the maps. The static maps are rebuilt only when
 * they are still null or when GameWatch asks for a settings reload.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// The XLua attribute marks the manager for access from Lua, so public members here can be
    /// reached from scripts as well as from C#.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public class NpcMgr : IManagerModule
    {
        /// <summary>
        /// 心情定义
        /// </summary>
        private static Dictionary<string, NpcMoodDef> m_mapMoodDefs = null;
        /// <summary>
        /// Holds only moods whose HappenChance is above zero, in load order. GetRandomMood walks
        /// this list front to back, so the order affects which mood wins.
        /// </summary>
        private static List<NpcMoodDef> m_lisRandomMoods = null;
        /// <summary>
        /// 关系定义
        /// </summary>
        public static Dictionary<string, NpcRelationDef> s_mapRelationDefs;
        /// <summary>
        /// 好感度定义
        /// </summary>
        public static Dictionary<string, NpcFavourDef> s_mapFavourDefs;
        /// <summary>
        /// 剧情定义
        /// </summary>
        private static Dictionary<string, NpcStoryDef> m_mapNpcStoryDefs = null;

        /// <summary>
        /// 转世
        /// </summary>
        private static Dictionary<int, ReincarnateData> Reincarnates;

        /// <summary>
        /// 种族定义
        /// </summary>
        private static Dictionary<string, RaceDef> m_mapRaceDefs;

        /// <summary>
        /// 身体定义
        /// </summary>
        private static Dictionary<string, BodyDef> m_mapBodyDefs;

        /// <summary>
        /// KEY背景故事;
        /// </summary>
        static Dictionary<int, NpcBackstoryData> m_mapID2Story;

        /// <summary>
        /// 背景故事;
        /// </summary>
        static Dictionary<string, Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>>> m_mapBackstories;

        /// <summary>
        /// 所有背景故事;
        /// </summary>
        static Dictionary<string, Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>>> m_mapAllBackstories;

        /// <summary>
        /// 动画数据
        /// </summary>
        public NpcAnimations AniData = new NpcAnimations();

        /// <summary>
        /// Cached in Init and used by AddNpcTest and AddNpc to place NPC things. Those two methods
        /// depend on Init having run first.
        /// </summary>
        private ThingMgr thingmgr = null;

        /// <summary>
        /// 名字数据池;
        /// </summary>
        Dictionary<string, KTabObject> m_mapNameNamePool = new Dictionary<string, KTabObject>();

        /// <summary>
        /// Title tables cached by file name, filled lazily by GetTitleCache and never removed. Each
        /// title file is opened at most once per manager instance.
        /// </summary>
        Dictionary<string, KTabObject> m_mapNpcTitles = new Dictionary<string, KTabObject>();

        /// <summary>
        /// 活着的 NPC
        /// </summary>
        List<Npc> m_lisNpc = new List<Npc>();

        /// <summary>
        /// NPC剧情事件
        /// </summary>
        NpcEvent npcEvent;

        /// <summary>
        /// 是否需要更新自由工作提示
        /// </summary>
        bool NeedUpdateWorkFree = false;
        /// <summary>
        /// Assigned at the start of Init and set back to null in Destroy. Between those calls it
        /// points at the live manager.
        /// </summary>
        public static NpcMgr Instance { get; private set; }

        public override bool PreInit { get { return true; } }
        public override string Desc { get { return TFMgr.Get("活物组成"); } }

        /// <summary>
        /// Instance-level view of the static relation map. It returns the same dictionary object,
        /// so changes made through either name are visible through the other.
        /// </summary>
        public Dictionary<string, NpcRelationDef> m_mapRelationDefs
        {
            get
            {
                return s_mapRelationDefs;
            }
        }

        /// <summary>
        /// 好感度定义
        /// </summary>
        public Dictionary<string, NpcFavourDef> m_mapFavourDefs
        {
            // Instance-level view of the static favour map. It shares the dictionary object with
            // s_mapFavourDefs.
            get
            {
                return s_mapFavourDefs;
            }
        }

        /// <summary>
        /// 人物特性
        /// </summary>
        public NpcFeatureMgr FeatureMgr { get; private set; }

        /// <summary>
        /// 人物经历管理器
        /// </summary>
        public NpcExperienceMgr ExperienceMgr { get; private set; }

        /// <summary>
        /// Maps an NPC id to a two-slot array: slot 0 is the accumulated hot score and slot 1 is
        /// the rank from the last ranking pass. A rank of 999 means the entry has not been ranked
        /// yet, and only slot 0 is written by Save.
        /// </summary>
        Dictionary<int, int[]> HotNpc = new Dictionary<int, int[]>();

        /// <summary>
        /// Accumulates every value passed to AddNpcHotPoint. Save and Load do not touch it, so it
        /// starts again from zero after a load.
        /// </summary>
        float HotTol = 0;

        /// <summary>
        /// Frame number of the last ranking pass. GetNpcHotRank compares it with
        /// World.Instance.FrameCount so that the sort runs at most once per frame.
        /// </summary>
        int lastrank = 0;

        public override void Init()
        {
            // Instance is set before any table is loaded, so code running during the Init* calls
            // below can already reach the manager through it.
            Instance = this;
            // The ThingMgr reference is fetched here rather than at construction, which means
            // AddNpc and AddNpcTest are only usable after Init.
            this.thingmgr = MainManager.GetManager<ThingMgr>();
            npcEvent = new NpcEvent();
            AniData.Init();
            // Each Init* call below rebuilds its static map only when that map is null or a
            // settings reload is flagged. A second manager instance therefore reuses tables that
            // were already loaded.
            InitDamages();
            InitRaceDefs();
            InitBodyDefs();
            InitBackstories();
            InitMoodDefs();
            InitRelationDefs();
            InitFavourDefs();
            InitNpcStoryDefs();
            InitReincarnateData();
            // The feature and experience managers are created after all definition tables are in
            // place.
            FeatureMgr = new NpcFeatureMgr();
            ExperienceMgr = new NpcExperienceMgr();
        }

        /// <summary>
        /// Scratch list of [id, score] pairs reused by GetNpcHotRank. It is cleared at each ranking
        /// pass instead of being reallocated.
        /// </summary>
        List<int[]> ranktemp = new List<int[]>();
        /// <summary>
        /// With nosee false, returns every reincarnation id. With nosee true, returns only ids that
        /// World.CheckReincarnateSee reports as not yet seen. The order follows the dictionary's
        /// enumeration order.
        /// </summary>
        public List<int> GetReincarnateIDs(bool nosee = false)
        {
            List<int> ids = new List<int>();
            foreach (var item in Reincarnates)
            {
                if (!nosee)
                {
                    ids.Add(item.Key);
                    continue;
                }
                if (!World.Instance.CheckReincarnateSee(item.Key))
                {
                    ids.Add(item.Key);
                }
            }
            return ids;
        }

        /// <summary>
        /// 获取所有创建改出来的重生者
        /// </summary>
        /// <returns></returns>
        public Dictionary<int,ReincarnateData> GetCreatReincarnatesValues()
        {
            // Collects every entry whose IsCreat is non-zero, which includes negative values, into
            // a new dictionary. The ReincarnateData objects themselves are shared with
            // Reincarnates, not copied.
            Dictionary<int, ReincarnateData> Dictionary = new Dictionary<int, ReincarnateData>();
            foreach(var item in Reincarnates)
            {
                if(item.Value.IsCreat != 0)
                {
                    Dictionary.Add(item.Key,item.Value);
                }
            }
                return Dictionary;
        }

        public override void Save(SaveLoad.SL_GAME data)
        {
            // Persists each hot entry as a pair [id, score]. The rank slot is dropped because it
            // is recomputed on demand.
            data.HotNpc = new List<int[]>();
           foreach(var da in HotNpc)
            {
                data.HotNpc.Add(new int[] { da.Key, da.Value[0] });
            }
        }

        public override System.Collections.IEnumerator Load(SaveLoad.SL_GAME data)
        {
            // An older save with no HotNpc list gets a fresh empty map. Otherwise entries are
            // added to the existing map without clearing it, so an id already present would make
            // Dictionary.Add throw.
            if (data.HotNpc == null)
            {
                HotNpc = new Dictionary<int, int[]>();
            }
            else
            {
                foreach (var da in data.HotNpc)
                {
                    // Loaded entries get rank 999, which keeps them unranked until the next
                    // GetNpcHotRank call on a new frame.
                    HotNpc.Add(da[0],new int[] { da[1] , 999 });
                }
            }
            // The coroutine finishes after one step. The whole load happens synchronously on the
            // first MoveNext.
            yield break;
        }

        private KTabObject GetTitleCache(string name)
        {
            // Returns the cached table when present. Otherwise it opens
            // Settings/Display/NpcTitle/<name>.txt as UTF-8 through the mod language override and
            // caches whatever that call returns.
            KTabObject tab = null;
            if (m_mapNpcTitles.TryGetValue(name, out tab))
            {
                return tab;
            }

            tab = ModsMgr.Instance.OpenTableLanguageOveride(string.Format("Settings/Display/NpcTitle/{0}.txt", name), Encoding.UTF8);
            m_mapNpcTitles.Add(name, tab);
            return tab;
        }
        /// <summary>
        /// Builds a title from two files. The prefix comes from row prefixline and the suffix from
        /// row suffixline, each read from column 1, split on commas, with one piece drawn at
        /// random; the two pieces are then concatenated.
        /// </summary>
        public string RandomTitle(string prefixFile, string suffixFile, int prefixline = 1, int suffixline = 1)
        {
            string prefix = string.Empty;
            string suffix = string.Empty;
            KTabObject tab = GetTitleCache(prefixFile);
            string[] showdatas = tab.GetValue<string>(prefixline, 1).Split(',');
            // The draw starts at index 1, so the first comma-separated piece of a cell is never
            // chosen. For a cell "a,b,c", only "b" or "c" can be picked.
            prefix = showdatas[World.RandomRange(1, showdatas.Length)];
            tab = GetTitleCache(suffixFile);
            string[] nextdatas = tab.GetValue<string>(suffixline, 1).Split(',');
            suffix = nextdatas[World.RandomRange(1, nextdatas.Length)];
            return prefix + suffix;
        }

        /// <summary>
        /// The kinds of title suffix RandomTitle picks from; Max is the count, so a random kind is
        /// drawn in [0, Max).
        /// </summary>
        public enum TitleType
        {
            Skill = 0,
            GongStage = 1,
            Sex = 2,
            Normal = 3,
            Max = 4,
        }

        public string RandomTitle(Npc npc, int tp = -1)
        {
            string prefix = string.Empty;
            string suffix = string.Empty;
            // Uses the plain prefix table 40% of the time, and also whenever the NPC has no Gong.
            // Otherwise the prefix row depends on the Gong's element.
            if (World.RandomRate(0.4f) || npc.PropertyMgr.Practice.Gong == null)
            {
                KTabObject tab = GetTitleCache("NormalPrefix");
                string[] showdatas = tab.GetValue<string>(1, 1).Split(',');
                prefix = showdatas[World.RandomRange(1, showdatas.Length)];
            }
            else
            {
                KTabObject tab = GetTitleCache("ElementPrefix");
                // Table rows are 1-based, so element kind 0 reads row 1, kind 1 reads row 2, and
                // so on.
                string[] showdatas = tab.GetValue<string>((int)npc.PropertyMgr.Practice.Gong.ElementKind + 1, 1).Split(',');
                prefix = showdatas[World.RandomRange(1, showdatas.Length)];

            }
            ItemThing weapon = npc.GetFirstAtkFabao();
            // The weapon suffix is tried 30% of the time, but only when no title kind was forced
            // (tp == -1) and the first attack fabao has item data.
            if (World.RandomRate(0.3f) && tp == -1 && weapon != null && weapon.Fabao.OitemDef != null)
            {
                string[] showdatas = weapon.Fabao.OitemDef.Item.FabaoSuffix.Split(',');
                // Unlike the table cells, the fabao suffix list is drawn from index 0, so every
                // piece is eligible.
                suffix = showdatas[World.RandomRange(0, showdatas.Length)];
            }
            else
            {
                if (tp == -1)
                {
                    // With no forced kind, one of Skill, GongStage, Sex or Normal is drawn
                    // uniformly from 0..3.
                    tp = World.RandomRange(0, (int)TitleType.Max);
                }
                string[] showdatas = null;
                switch (tp)
                {
                    case 0:
                        // Each pair is [row in SkillPrefix, skill level] for five skills, so after
                        // sorting, the first pair names both the row to read and the level that
                        // picked it.
                        List<int[]> levels = new List<int[]>()
                        {
                            new int[]{ 1,npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Fabao)},
                            new int[]{ 2,npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.FightSkill)},
                            new int[]{ 3,npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Barrier)},
                            new int[]{ 4,npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Medicine)},
                            new int[]{ 5,npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual)},
                        };
                        // Sorts ascending by level, which puts the lowest of the five skills
                        // first. For example, levels Fabao 12, Fight 15, Barrier 20, Medicine 11
                        // and Manual 30 sort Medicine first and read SkillPrefix row 4.
                        levels.Sort((int[] a, int[] b) => { return a[1].CompareTo(b[1]); });
                        // If even the lowest skill is below 10, the skill kind is abandoned and
                        // the method reruns with a kind from 1..3.
                        if (levels[0][1] < 10)
                        {
                            // The recursive call builds a whole new title, including a fresh
                            // prefix, and its result replaces everything computed so far. Because
                            // tp is no longer -1, the weapon branch and another skill recursion
                            // cannot happen inside it.
                            return RandomTitle(npc, World.RandomRange(1, (int)TitleType.Max));
                        }
                        else
                        {
                            KTabObject tab = GetTitleCache("SkillPrefix");
                            showdatas = tab.GetValue<string>(levels[0][0], 1).Split(',');
                        }
                        break;
                    case 1:
                        {
                            KTabObject tab = GetTitleCache("GongStageSuffix");
                            // The row is GongStateLevel + 1, so stage 0 reads row 1 of
                            // GongStageSuffix.
                            showdatas = tab.GetValue<string>((int)npc.PropertyMgr.Practice.GongStateLevel + 1, 1).Split(',');
                        }
                        break;
                    case 2:
                        {
                            // The base row is 1 for male and 5 for any other sex, including None.
                            int sex = npc.Sex == g_emNpcSex.Male ? 1 : 5;
                            // With an 80% chance, the school prestige rank moves the row: above 1
                            // adds 2, below -1 adds 3, and anything else adds 1. For example, a
                            // male in a school with rank 3 reads row 3, and a female in a school
                            // with rank 0 reads row 6. Without the adjustment, the rows stay at 1
                            // or 5.
                            if (World.RandomRate(0.8f))
                            {
                                int Rank = (int)SchoolGlobleMgr.Instance.GetSchoolPrestigeRank(npc.GetSchoolID());
                                if (Rank > 1)
                                {
                                    sex += 2;
                                }
                                else if (Rank < -1)
                                {
                                    sex += 3;
                                }
                                else
                                {
                                    sex += 1;
                                }
                            }
                            KTabObject tab = GetTitleCache("SexPrefix");

                            showdatas = tab.GetValue<string>(sex, 1).Split(',');
                        }
                        break;
                    default:
                        {
                            KTabObject tab = GetTitleCache("NormalSuffix");
                            showdatas = tab.GetValue<string>(1, 1).Split(',');
                        }
                        break;
                }
                // A suffix is drawn only when the cell holds at least two pieces, because index 0
                // is skipped. A single-piece cell leaves the suffix empty.
                if (showdatas != null && showdatas.Length > 1)
                {
                    suffix = showdatas[World.RandomRange(1, showdatas.Length)];
                }
            }

            return prefix + suffix;
        }

        /// <summary>
        /// 添加npc热度
        /// </summary>
        /// <param name="id"></param>
        public void AddNpcHotPoint(int id, int v)
        {
            // An existing entry just grows its score. A new entry starts with score v and rank 999
            // and stays at 999 until the next ranking pass on a later frame.
            if (HotNpc.ContainsKey(id))
            {
                HotNpc[id][0] += v;
            }
            else
            {
                HotNpc.Add(id, new int[] { v, 999 });
            }
            HotTol += v;
        }

        /// <summary>
        /// 获取npcid的排名
        /// </summary>
        /// <param name="id"></param>
        public int GetNpcHotRank(int id)
        {
            // Ranks are rebuilt only when the frame has changed. Because lastrank starts at 0, a
            // first call on frame 0 skips the sort and uses the stored ranks.
            if (lastrank != World.Instance.FrameCount)
            {
                ranktemp.Clear();
                foreach (var ida in HotNpc)
                {
                    ranktemp.Add(new int[] { ida.Key, ida.Value[0] });
                }
                // Sorts by score in descending order, so the highest score gets rank 0. For
                // example, scores {7:50, 3:80, 9:10} give id 3 rank 0, id 7 rank 1 and id 9 rank
                // 2. List.Sort is not stable, so tied scores may swap ranks between passes.
                ranktemp.Sort(delegate (int[] i1, int[] i2)
                {
                    return i2[1].CompareTo(i1[1]);
                });
                for (int i = 0; i < ranktemp.Count; i++)
                {
                    HotNpc[ranktemp[i][0]][1] = i;
                }
                lastrank = World.Instance.FrameCount;
            }
            int[] dic = null;
            if (!HotNpc.TryGetValue(id, out dic))
            {
                // An id with no hot entry reports 999, the same value used for unranked entries.
                return 999;
            }
            return dic[1];
        }

        /// <summary>
        /// 通过名字获取npc数据
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ReincarnateData GetReincarnateDataByName(string name, g_emNpcSex sex)
        {
            foreach (var item in Reincarnates)
            {
                // Matches the concatenation LastName + FristName against name, along with the sex,
                // and accepts only entries with IsHide below 2. The first match in enumeration
                // order is returned.
                if (item.Value.LastName + item.Value.FristName == name && item.Value.Sex == sex && item.Value.IsHide < 2)
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据ID 获取NPC 数据表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ReincarnateData GetReincarnateDataByID(int id)
        {
            ReincarnateData data = null;
            // An unknown id falls back to the entry stored under -1 by calling this method again
            // with -1.
            Reincarnates.TryGetValue(id, out data);
            if (data == null)
            {
                return GetReincarnateDataByID(-1);
            }
            return data;
        }

        public float ThinkReincarnateRate(float b = 0.001f)
        {
            // Scales with the number of entries. For example, 250 entries with the default b of
            // 0.001 give 250 / 100 × 0.001 = 0.0025.
            return Reincarnates.Count / 100f * b;
        }

        public ReincarnateData RandomReincarnateData(bool nosee = false)
        {
            // Picks a random starting entry, then scans at most Count entries from there, wrapping
            // around, and returns the first acceptable one.
            var ater = Reincarnates.GetEnumerator();
            // Draws a step count from 1 to Count. After that many MoveNext calls, Current is the
            // entry at that position; with 5 entries and a draw of 3, the scan checks entries 3,
            // 4, 5, 1 and 2.
            int maxc = World.RandomRange(1, Reincarnates.Count + 1);
            for (int i = 0; i < maxc; i++)
            {
                ater.MoveNext();
            }
            for (int i = 0; i < Reincarnates.Count; i++)
            {
                var item = ater.Current;
                // With nosee set, entries World reports as already seen are skipped. In every
                // case, only entries with IsHide of 0 or less are returned.
                if (!nosee || !World.Instance.CheckReincarnateSee(item.Key))
                {
                    if (item.Value.IsHide <= 0)
                    {
                        return item.Value;
                    }
                }
                // At the end of the dictionary, a new enumerator is created and advanced once, so
                // the scan continues from the first entry.
                if (!ater.MoveNext())
                {
                    ater = Reincarnates.GetEnumerator();
                    ater.MoveNext();
                }
            }
            // Reached when no entry in a full lap qualifies.
            return null;
        }

        public bool AddReincarnateData(ReincarnateData reincarnateData)
        {
            bool add = false;
            // The indexer inserts or overwrites by ID, so adding an existing ID replaces it. The
            // method reports true in every case.
            Reincarnates[reincarnateData.ID] = reincarnateData;
            add = true;
            return add;
        }

        public void RemoveReincarnateData(int id)
        {
            // Removing an unknown id does nothing.
            if (Reincarnates.ContainsKey(id))
            {
                Reincarnates.Remove(id);
            }
        }

        /// <summary>
        /// Maps LastName + FristName + sex to the ID kept for that identity while the reincarnation
        /// table loads. It is cleared at the start of every InitReincarnateData call.
        /// </summary>
        Dictionary<string, int> reincarnatecheck = new Dictionary<string, int>();
        private void InitReincarnateData()
        {
            reincarnatecheck.Clear();
            // Loading happens only on first use or on a settings reload. Each table file found
            // through the mod language override is passed to the delegate, and all of them share
            // one reincarnatecheck map.
            if (Reincarnates == null || GameWatch.Instance.ReloadSettings)
            {
                Reincarnates = new Dictionary<int, ReincarnateData>();
                ModsMgr.Instance.LoadTableLanguageOveride("Settings/Npc/Reincarnate", delegate (KTabObject tab, string flag, string filepath)
                {
                    // Data is read from row 3 onward. Each row is wrapped in its own try block, so
                    // a bad row is logged and skipped without stopping the file.
                    for (int row = 3; row <= tab.Row; row++)
                    {
                        try
                        {
                            ReincarnateData data = new ReincarnateData();
                            data.ID = tab.GetValue<int>(row, "ID", 0);
                            // A missing or zero ID marks the row as unusable, and it is skipped
                            // before any other field is read.
                            if (data.ID == 0)
                            {
                                continue;
                            }
                            data.Age = tab.GetValue<int>(row, "Age", 0);
                            data.BackStory1 = tab.GetValue<int>(row, "BackStory1", 0);
                            data.BackStory2 = tab.GetValue<int>(row, "BackStory2", 0);
                            data.BackStory3 = tab.GetValue<int>(row, "BackStory3", 0);
                            data.ClothesStuff = tab.GetValue<string>(row, "ClothesStuff");
                            data.Desc = tab.GetValue<string>(row, "Desc");
                            data.BodyType = tab.GetValue<g_emNpcBodyType>(row, "BodyType", g_emNpcBodyType.None);
                            data.FristName = tab.GetValue<string>(row, "FristName");
                            data.Hair = tab.GetValue<int>(row, "Hair", 0);
                            data.Beard = tab.GetValue<int>(row, "Beard", 0);
                            data.IsHide = tab.GetValue<int>(row, "IsHide", 0);
                            data.BodyColor = tab.GetValue<int>(row, "BodyColor", -1);
                            data.LastName = tab.GetValue<string>(row, "LastName");
                            data.Sex = tab.GetValue<g_emNpcSex>(row, "Sex", g_emNpcSex.None);
                            data.Mod = tab.GetValue<string>(row, "Mod");
                            data.IsCreat = tab.GetValue<int>(row, "IsCreat");
                            data.Seed = tab.GetValue<int>(row, "Seed");
                            int idx = 1;
                            data.Features = new List<string>();
                            // Reads Feature1, Feature2 and so on while the column exists. Reading
                            // stops at the first missing column number, while empty cells are
                            // skipped but still advance the counter.
                            while (tab.GetColumnNumber("Feature" + idx) > 0)
                            {
                                string str = tab.GetValue<string>(row, "Feature" + idx);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    data.Features.Add(str);
                                }
                                idx++;
                            }

                            idx = 1;
                            data.Experiences = new List<string>();
                            while (tab.GetColumnNumber("Experience" + idx) > 0)
                            {
                                string str = tab.GetValue<string>(row, "Experience" + idx);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    data.Experiences.Add(str);
                                }
                                idx++;
                            }

                            idx = 1;
                            data.Relations = new Dictionary<int, string>();
                            while (tab.GetColumnNumber("Relation" + idx) > 0)
                            {
                                string str = tab.GetValue<string>(row, "Relation" + idx);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    // A relation cell has the form "id|text". For example,
                                    // "12|abc" adds key 12 with value "abc". A bad number or an id
                                    // repeated in one row throws, and the catch drops the row
                                    // before it is registered.
                                    var ids = str.Split('|');
                                    int id = int.Parse(ids[0]);
                                    data.Relations.Add(id, ids[1]);
                                }
                                idx++;
                            }

                            // Entries sharing a name and sex compete for one slot. The first one
                            // seen is kept. A later one replaces it only if the kept ID has
                            // vanished from Reincarnates or the kept entry has IsCreat of 0 or
                            // less. When the kept entry has a positive IsCreat, the new row is
                            // dropped.
                            string check = data.LastName + data.FristName + data.Sex;
                            if (reincarnatecheck.ContainsKey(check))
                            {
                                if (!Reincarnates.ContainsKey(reincarnatecheck[check]))
                                {
                                    Reincarnates[data.ID] = data;
                                    reincarnatecheck[check] = data.ID;
                                    continue;
                                }
                                if (Reincarnates[reincarnatecheck[check]].IsCreat <= 0)
                                {
                                    // The old ID is removed before the new one is stored, so the
                                    // same person never sits under two IDs.
                                    Reincarnates.Remove(reincarnatecheck[check]);
                                    Reincarnates[data.ID] = data;
                                    reincarnatecheck[check] = data.ID;
                                }
                            }
                            else
                            {
                                Reincarnates[data.ID] = data;
                                reincarnatecheck[check] = data.ID;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the file path, row number and exception, then continues with
                            // the next row.
                            KLog.Err(filepath + "\nROW:" + row + "\n" + ex.ToString());
                        }
                    }
                });
                KLog.Dbg("Load Reincarnates Count:" + Reincarnates.Count);
            }
        }

        /// <summary>
        /// 初始化种族;
        /// </summary>
        private void InitRaceDefs()
        {
            // Each race file contributes definitions. A later definition with the same Name
            // replaces an earlier one, and FromMod records the flag of the source that supplied
            // it.
            if (m_mapRaceDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapRaceDefs = new Dictionary<string, RaceDef>();
                ModsMgr.Instance.LoadXmlDefs<RaceDefs>("Settings/Npc/Race", delegate (RaceDefs defs, string flag)
                {
                    foreach (RaceDef def in defs.Defs)
                    {
                        def.FromMod = flag;
                        // The BaseP list is turned into a name-to-value dictionary, where a later
                        // duplicate name overwrites an earlier one. BaseP is then set to null, so
                        // only BaseProperties is meant to be read afterwards.
                        def.BaseProperties = new Dictionary<string, string>();
                        foreach (RacePropertyData data in def.BaseP)
                        {
                            def.BaseProperties[data.Name] = data.Value;
                        }
                        def.BaseP = null;
                        m_mapRaceDefs[def.Name] = def;
                    }
                });
                // Localisation is applied once, after every file has been merged.
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Race", m_mapRaceDefs);
            }
        }
        /// <summary>
        /// 身体定义
        /// </summary>
        private void InitBodyDefs()
        {
            // Body definitions merge by Name, with the last loaded file winning, and are then
            // localised.
            if (m_mapBodyDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapBodyDefs = new Dictionary<string, BodyDef>();
                ModsMgr.Instance.LoadXmlDefs<BodyDefs>("Settings/Npc/Body", delegate (BodyDefs races, string flag)
                {
                    foreach (BodyDef def in races.Defs)
                    {
                        m_mapBodyDefs[def.Name] = def;
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Body", m_mapBodyDefs);
            }
        }

        private void InitBackstories()
        {
            // Only m_mapBackstories is checked, but all three backstory maps are rebuilt together.
            // They share the same NpcBackstoryData objects.
            if (m_mapBackstories == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapAllBackstories = new Dictionary<string, Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>>>();
                m_mapBackstories = new Dictionary<string, Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>>>();
                m_mapID2Story = new Dictionary<int, NpcBackstoryData>();
                ModsMgr.Instance.LoadTable("Settings/Npc/Backstories", delegate (KTabObject tab, string flag, string filepath)
                {
                    for (int row = 3; row <= tab.Row; row++)
                    {
                        try
                        {
                            NpcBackstoryData data = new NpcBackstoryData();
                            // Rows with no ID are skipped. The other fields come from named
                            // columns, with defaults used when a cell is empty.
                            data.ID = tab.GetValue<int>(row, "ID", 0);
                            if (data.ID == 0)
                            {
                                continue;
                            }                            
                            data.Race = tab.GetValue<string>(row, "Race");
                            data.Grades = tab.GetValue<g_emBackstoryGrades>(row, "Grades", g_emBackstoryGrades.Childhood);
                            data.Sex = tab.GetValue<g_emNpcSex>(row, "Sex", g_emNpcSex.None);
                            data.Name = tab.GetValue<string>(row, "Name");
                            data.Desc = tab.GetValue<string>(row, "Desc");
                            data.BeginYear = tab.GetValue<int>(row, "BeginYear", 0);
                            data.NotJoinGameStart = tab.GetValue<int>(row, "NotJoinGameStart", 0) > 0;
                            data.IsCreat = tab.GetValue<int>(row, "IsCreat");
                            data.Hide = tab.GetValue<int>(row, "Hide", 0);
                            data.Flag = flag;
                            // Any entry with a positive IsCreat gets Hide 2, which GetRandomStory
                            // filters out.
                            if (data.IsCreat > 0)
                            {
                                data.Hide = 2;
                            }
                            // For a row from a flagged source, IsCreat 0 becomes 2 and other
                            // values are kept. This runs after the Hide check, so a flagged row
                            // whose IsCreat was 0 keeps its table Hide value.
                            if (!string.IsNullOrEmpty(flag))
                            {
                                data.IsCreat = data.IsCreat == 0 ? 2 : data.IsCreat;
                            }
                            // Reads one column per base property, named after the enum member, for
                            // every value from Perception to Luck inclusive. This depends on those
                            // enum values being contiguous.
                            for (int i = (int)g_emNpcBasePropertyType.Perception; i <= (int)g_emNpcBasePropertyType.Luck; i++)
                            {
                                data.BaseProperty[i] = tab.GetValue<int>(row, ((g_emNpcBasePropertyType)i).ToString());
                            }
                            // A skill cell holds "level,love". For example, "5,2" sets SkillLevel
                            // 5 and SkillLove 2, and "5" sets only the level. Empty cells, or
                            // cells with an empty first piece, are skipped, and a non-numeric
                            // piece throws and drops the row.
                            for (int i = (int)g_emNpcSkillType.Fight; i <= (int)g_emNpcSkillType.Barrier; i++)
                            {
                                string skill = tab.GetValue<string>(row, ((g_emNpcSkillType)i).ToString());
                                if (string.IsNullOrEmpty(skill))
                                {
                                    continue;
                                }
                                string[] skillinfo = skill.Split(',');
                                if (string.IsNullOrEmpty(skillinfo[0]))
                                {
                                    continue;
                                }
                                data.SkillLevel[i] = int.Parse(skillinfo[0]);
                                if (skillinfo.Length > 1)
                                {
                                    data.SkillLove[i] = int.Parse(skillinfo[1]);
                                }
                            }
                            // Columns F1 to F6 fill Features[0] to Features[5].
                            for (int i = 0; i < 6; i++)
                            {
                                data.Features[i] = tab.GetValue<string>(row, "F" + (i + 1));
                            }
                            Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>> lisbystories;
                            if (!m_mapBackstories.TryGetValue(data.Race, out lisbystories))
                            {
                                lisbystories = new Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>>();
                                m_mapBackstories[data.Race] = lisbystories;
                            }
                            List<NpcBackstoryData> datas;
                            if (!lisbystories.TryGetValue(data.Grades, out datas))
                            {
                                datas = new List<NpcBackstoryData>();
                                lisbystories[data.Grades] = datas;
                            }
                            // Only entries with BeginYear of 0 or more enter the random-pick pool.
                            // Every entry is still considered for the all-stories map and the ID
                            // map below.
                            if (data.BeginYear >= 0)
                            {
                                datas.Add(data);
                            }
                            Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>> lisallstories;
                            if (!m_mapAllBackstories.TryGetValue(data.Race, out lisallstories))
                            {
                                lisallstories = new Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>>();
                                m_mapAllBackstories[data.Race] = lisallstories;
                            }
                            Dictionary<int, NpcBackstoryData> allDatas;
                            if (!lisallstories.TryGetValue(data.Grades, out allDatas))
                            {
                                allDatas = new Dictionary<int, NpcBackstoryData>();
                                lisallstories[data.Grades] = allDatas;
                            }
                            // On a repeated ID, the stored entry is replaced only if it came from
                            // a flagged source and its IsCreat is not 1. An entry with an empty
                            // Flag is kept against any later row with the same ID.
                            if (!allDatas.ContainsKey(data.ID))
                            {
                                allDatas.Add(data.ID, data);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(allDatas[data.ID].Flag) && allDatas[data.ID].IsCreat != 1)
                                {
                                    allDatas[data.ID] = data;
                                }
                            }
                            if (!m_mapID2Story.ContainsKey(data.ID))
                            {
                                m_mapID2Story.Add(data.ID, data);
                            }
                            else
                            {
                                // The ID map follows the same replacement rule as the all-stories
                                // map, so lookups by ID agree with it.
                                if (!string.IsNullOrEmpty(m_mapID2Story[data.ID].Flag) && m_mapID2Story[data.ID].IsCreat != 1)
                                {
                                    m_mapID2Story[data.ID] = data;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            KLog.Err(filepath + "\nROW:" + row + "\n" + ex.ToString());
                        }
                    }

                });
                // The language pass overwrites Name and Desc on the objects found by ID. Those
                // objects are shared, so the translated text also appears in the other two maps.
                ModsMgr.Instance.LoadTableLanguage("Settings/Npc/Backstories", delegate (KTabObject tab, string index, string file)
                {
                    for (int row = 3; row <= tab.Row; row++)
                    {
                        int id = tab.GetValue<int>(row, "ID", 0);
                        if (id == 0)
                        {
                            continue;
                        }
                        NpcBackstoryData tdata = null;
                        if (m_mapID2Story.TryGetValue(id, out tdata))
                        {
                            tdata.Name = tab.GetValue<string>(row, "Name");
                            tdata.Desc = tab.GetValue<string>(row, "Desc");
                        }
                    }
                });
                KLog.Dbg("Load Backstoriy Count:" + m_mapID2Story.Count);
            }
        }

        private static Dictionary<string, NpcDamageDef> m_mapDamageDefs = null;
        /// <summary>
        /// 初始化伤害;
        /// </summary>
        private void InitDamages()
        {
            // Damage definitions merge by Name, with a later definition replacing an earlier one
            // in both branches, and are then localised.
            if (m_mapDamageDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapDamageDefs = new Dictionary<string, NpcDamageDef>();
                ModsMgr.Instance.LoadXmlDefs<NpcDamageDefs>("Settings/Npc/Damages", delegate (NpcDamageDefs damages, string flag)
                {
                    foreach (NpcDamageDef damage in damages.Defs)
                    {
                        if (!m_mapDamageDefs.ContainsKey(damage.Name))
                        {
                            m_mapDamageDefs.Add(damage.Name, damage);

                        }
                        else
                        {
                            m_mapDamageDefs[damage.Name] = damage;
                        }
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Damages", m_mapDamageDefs);
                KLog.Dbg("Load Damage Count:" + m_mapDamageDefs.Count);
            }
        }

        private void InitMoodDefs()
        {
            if (m_mapMoodDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapMoodDefs = new Dictionary<string, NpcMoodDef>();
                m_lisRandomMoods = new List<NpcMoodDef>();
                ModsMgr.Instance.LoadXmlDefs<NpcMoodDefs>("Settings/Npc/Moods", delegate (NpcMoodDefs moods, string flag)
                {
                    foreach (NpcMoodDef def in moods.Defs)
                    {
                        if (!m_mapMoodDefs.ContainsKey(def.Name))
                        {
                            m_mapMoodDefs.Add(def.Name, def);
                        }
                        else
                        {
                            // The replaced definition is removed from the random list before the
                            // new one may be added, so that a name does not appear twice.
                            m_lisRandomMoods.Remove(m_mapMoodDefs[def.Name]);
                            m_mapMoodDefs[def.Name] = def;
                        }
                        // Only moods with a positive HappenChance can be drawn by GetRandomMood. A
                        // replacement with chance 0 therefore removes that name from the random
                        // list.
                        if (def.HappenChance > 0)
                        {
                            m_lisRandomMoods.Add(def);
                        }
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Moods", m_mapMoodDefs);
                KLog.Dbg("Load Mood Count:" + m_mapMoodDefs.Count);
            }
        }
        /// <summary>
        /// 初始化关系;
        /// </summary>
        private void InitRelationDefs()
        {
            if (s_mapRelationDefs == null || GameWatch.Instance.ReloadSettings)
            {
                s_mapRelationDefs = new Dictionary<string, NpcRelationDef>();
                ModsMgr.Instance.LoadXmlDefs<NpcRelationDefs>("Settings/Npc/Relation", delegate (NpcRelationDefs defs, string flag)
                {
                    foreach (NpcRelationDef def in defs.Defs)
                    {
                        // The source flag is stored on the definition before the merge check,
                        // which reads it.
                        def.Flag = flag;
                        if (!s_mapRelationDefs.ContainsKey(def.Name))
                        {
                            s_mapRelationDefs.Add(def.Name, def);
                            
                        }else if (!string.IsNullOrEmpty(def.Flag))
                        {
                            s_mapRelationDefs[def.Name] = def;
                        }
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Relation", s_mapRelationDefs);
            }
        }

        /// <summary>
        /// 初始化好感度定义
        /// </summary>
        private void InitFavourDefs()
        {
            if (s_mapFavourDefs == null || GameWatch.Instance.ReloadSettings)
            {
                s_mapFavourDefs = new Dictionary<string, NpcFavourDef>();
                ModsMgr.Instance.LoadXmlDefs<NpcFavourDefs>("Settings/Npc/Favour", delegate (NpcFavourDefs defs, string flag)
                {
                    foreach (NpcFavourDef def in defs.Defs)
                    {
                        // Favour definitions merge by Name, with the last loaded one winning.
                        s_mapFavourDefs[def.Name] = def;
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Favour", s_mapFavourDefs);
            }
        }

        public NpcRebornSaveData GetRebornSaveData(Npc npc, int nRebornV)
        {
            NpcRebornSaveData saveData = null;
            int nRebornV2 = 0;
            if (npc.dicRebornCount != null)
            {
                // nRebornV2 is the number of earlier rebirths at this level, or 0 when there are
                // none.
                npc.dicRebornCount.TryGetValue(nRebornV, out nRebornV2);
            }
            // Levels 2, 3 and 4 carry over 25%, 75% and 100% of TreeExp_TotalAdd. For example,
            // 1000 at level 3 gives 750. Any other level returns null, so nothing is carried over.
            switch(nRebornV)
            {
                case 2:
                    {
                        saveData = new NpcRebornSaveData();
                        saveData.fAddTreeExp = npc.PropertyMgr.Practice.TreeExp_TotalAdd * 0.25f;
                        // The modifier is granted only on the first rebirth at this level.
                        if (nRebornV2 == 0)
                        {
                            saveData.addModifier = "Modifier_Item_XianShiChongSheng";
                        }
                        saveData.nRebornV = nRebornV;
                    }
                    break;
                case 3:
                    {
                        saveData = new NpcRebornSaveData();
                        saveData.fAddTreeExp = npc.PropertyMgr.Practice.TreeExp_TotalAdd * 0.75f;
                        if (nRebornV2 == 0)
                        {
                            saveData.addModifier = "Modifier_Item_XieShiChongSheng";
                        }
                        saveData.nRebornV = nRebornV;
                    }
                    break;
                case 4:
                    {
                        saveData = new NpcRebornSaveData();
                        saveData.fAddTreeExp = npc.PropertyMgr.Practice.TreeExp_TotalAdd;
                        if (nRebornV2 == 0)
                        {
                            saveData.addModifier = "Modifier_Item_XieShiChongSheng";
                        }
                        saveData.nRebornV = nRebornV;
                    }
                    break;
            }
            return saveData;
        }
        public void AfterRebornNpc(Npc npc, NpcRebornSaveData data)
        {
            if (data != null)
            {
                // The carried experience and the optional modifier are applied to the NPC passed
                // in.
                npc.PropertyMgr.Practice.AddTreeExp(data.fAddTreeExp);
                if (!string.IsNullOrEmpty(data.addModifier))
                {
                    npc.AddModifier(data.addModifier, 1f, false);
                }
            }
            // A null carry-over is counted as level 1. For example, two rebirths at level 0 leave
            // dicRebornCount[1] at 2, while a level-3 rebirth increments key 3.
            int nRebornV = data == null ? 1 : data.nRebornV;
            if (npc.dicRebornCount == null)
            {
                npc.dicRebornCount = new Dictionary<int, int>();
            }
            if (!npc.dicRebornCount.ContainsKey(nRebornV))
            {
                npc.dicRebornCount[nRebornV] = 1;
            }
            else
            {
                npc.dicRebornCount[nRebornV] += 1;
            }
        }

        public void RebornNpc(Npc npc, bool memery = false, int rebornV = 0)
        {
            // The carry-over is computed first, while the NPC still holds its pre-rebirth
            // experience total and rebirth counts.
            NpcRebornSaveData data = GetRebornSaveData(npc, rebornV);
            npc.JobEngine.InterruptJob(string.Empty);
            // The current job is interrupted and all equipment removed before the NPC is rebuilt.
            npc.Equip.UnEquipAll(true);
            Npc newnpc = null;
            // The new body uses the race's RebornRace when one is set, and otherwise the NPC's own
            // race.
            string race = npc.Race.RebornRace;
            if (string.IsNullOrEmpty(race))
            {
                race = npc.Race.Name;
            }
            // A reincarnated NPC keeps its sex, seed, prefix and suffix names and origin. Other
            // NPCs are generated from the seed with no fixed sex.
            if (npc.Reaincarnate > 0)
            {
                newnpc = NpcRandomMechine.RandomNpc(race, npc.Sex, npc.Seed, null, npc.PropertyMgr.PrefixName, npc.PropertyMgr.SuffixName, npc.ComeNpc, 0, null);
            }
            else
            {
                newnpc = NpcRandomMechine.RandomNpc(race, g_emNpcSex.None, npc.Seed);
            }
            // 记录原来的标记
            bool isplayer = npc.IsPlayerThing && !npc.IsVistor;
            bool vistor = npc.IsVistor;
            bool isdisciple = npc.IsDisciple;
            // For an elite enemy, the new NPC is placed at the same key, map and camp and the old
            // one is removed. The local variable is then pointed at the new NPC, so the rest of
            // the method acts on it.
            if (npc.IsEliteEnemy)
            {
                // 精英敌人直接用新的npc替换旧的
                this.AddNpc(newnpc, npc.Key, npc.map, npc.Camp);
                ThingMgr.Instance.RemoveThing(npc);
                npc = newnpc;
            }
            else
            {
                // Other NPCs are reborn in place from the temporary NPC, which is then removed
                // from the world.
                npc.Reborn(newnpc, memery);
                // 移除临时创建的npc
                ThingMgr.Instance.RemoveThing(newnpc);
            }
            npc.CloseEatP = false;
            // The carry-over is applied after the rebuild, so the experience and modifier land on
            // the reborn state, and the rebirth count is incremented.
            AfterRebornNpc(npc, data);

            // Sentient NPCs become Workers in both branches. Only former visitors also get
            // SysVistorModifier, with a 60-second duration.
            if (npc.Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                if (isplayer)
                {
                    npc.ChangeRank(g_emNpcRank.Worker);
                }
                else
                {
                    if (vistor)
                    {
                        var modifier = npc.AddModifier("SysVistorModifier", 1f, false);
                        modifier.Duration = 60f;
                    }
                    npc.ChangeRank(g_emNpcRank.Worker);
                }
            }

            if (npc.view != null)
            {
                // Flags the view so that its model is refreshed for the new body.
                npc.view.needUpdateMod = true;
            }
            // A former player disciple is passed to SchoolMgr.UpdateNpcRemove. The school count is
            // refreshed for every reborn NPC.
            if (isdisciple && isplayer)
            {
                SchoolMgr.Instance.UpdateNpcRemove(npc);
            }
            SchoolMgr.Instance.UpdateCount();
            // Messages tied to the NPC are cleared through whichever message system is active.
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsgByThing(npc);
            }
            else
            {
                npc.InvokeMessageRemoveEven();
            }

            // The reborn NPC starts with an immediate idle job of duration 5, using the "dazuo"
            // argument and a localised label.
            npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 5f, "dazuo", TFMgr.Get("重生")));
        }

        /// <summary>
        /// 初始化npc剧情
        /// </summary>
        private void InitNpcStoryDefs()
        {
            // Story definitions merge by Name, with the last loaded one winning, and are then
            // localised.
            if (m_mapNpcStoryDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapNpcStoryDefs = new Dictionary<string, NpcStoryDef>();
                ModsMgr.Instance.LoadXmlDefs<NpcStoryDefs>("Settings/NpcStories", delegate (NpcStoryDefs defs, string flag)
                {
                    foreach (NpcStoryDef def in defs.Defs)
                    {
                        m_mapNpcStoryDefs[def.Name] = def;
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/NpcStories", m_mapNpcStoryDefs);
            }
        }

        private KTabObject GetNpcNameTabObject(string race, g_emNpcSex sex, bool prefix = true)
        {
            RaceDef raceDef = GetRaceDef(race);
            // Returns null when the race has no generator file for the request. Male and None use
            // the male suffix file, Female uses the female suffix file, and prefixes use the one
            // shared prefix file.
            if (sex == g_emNpcSex.Male || sex==g_emNpcSex.None)
            {
                if (!prefix && string.IsNullOrEmpty(raceDef.NameGeneratorMaleSuffix))
                {
                    return null;
                }
            }
            if (sex == g_emNpcSex.Female)
            {
                if (!prefix && string.IsNullOrEmpty(raceDef.NameGeneratorFemaleSuffix))
                {
                    return null;
                }
            }
            if (prefix)
            {
                if (string.IsNullOrEmpty(raceDef.NameGeneratorPrefix))
                {
                    return null;
                }
            }
            // The cache key is race + "_P" for prefixes and race + sex + "_S" for suffixes, such
            // as "HumanFemale_S". Male and None read the same file but are cached under separate
            // keys.
            string mapindex = string.Empty;
            if (prefix)
            {
                mapindex = raceDef.Name + "_P";
            }
            else
            {
                mapindex = raceDef.Name + sex.ToString() + "_S";
            }
            KTabObject tab;
            if (!m_mapNameNamePool.TryGetValue(mapindex, out tab))
            {
                string file = string.Empty;
                if (prefix)
                {
                    file = raceDef.NameGeneratorPrefix;
                }
                else
                {
                    file = sex == g_emNpcSex.Female ? raceDef.NameGeneratorFemaleSuffix : raceDef.NameGeneratorMaleSuffix;
                }

                // The file is opened through the mod language override under
                // Settings/Display/NpcName, and the result is cached.
                tab = ModsMgr.Instance.OpenTableLanguageOveride(string.Format("Settings/Display/NpcName/{0}", file), Encoding.UTF8);
                m_mapNameNamePool[mapindex] = tab;
            }
            return tab;
        }

        public string GetRandomPrefixName(string race, g_emNpcSex sex)
        {
            KTabObject tab = GetNpcNameTabObject(race, sex);
            if (tab == null)
            {
                return string.Empty;
            }
            // A row from 1 to Row is drawn, and column 1 of that row is the name. With no table,
            // an empty string is returned.
            int row = World.RandomRange(1, tab.Row + 1);
            string name = tab.GetValue<string>(row, 1);
            return name;
        }

        public string GetRandomSuffixName(string race, g_emNpcSex sex)
        {
            KTabObject tab = GetNpcNameTabObject(race, sex, false);
            if (tab == null)
            {
                return string.Empty;
            }
            // Works like the prefix draw, but on the suffix table for the given sex.
            int row = World.RandomRange(1, tab.Row + 1);
            string name = tab.GetValue<string>(row, 1);
            return name;
        }

        /// <summary>
        /// 随机心情;
        /// </summary>
        public NpcMoodDef GetRandomMood()
        {
            // Each mood gets its own roll in list order, and the first one that passes is
            // returned. For example, two moods with chance 0.5 each return the first 50% of the
            // time, the second 25%, and null 25%.
            for(int i=0;i< m_lisRandomMoods.Count; i++)
            {
                if (World.RandomRange(0f, 1f) <=m_lisRandomMoods[i].HappenChance)
                {
                    return m_lisRandomMoods[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取背景故事;
        /// </summary>
        public NpcBackstoryData GetStory(int id)
        {
            NpcBackstoryData data;
            // An unknown id falls back to the backstory stored under -1 by calling this method
            // again.
            m_mapID2Story.TryGetValue(id, out data);
            if (data == null)
            {
                return GetStory(-1);
            }
            return data;
        }

        /// <summary>
        /// 获取背景故事;
        /// </summary>
        public List<NpcBackstoryData> GetNpcBackstoryDatas(g_emBackstoryGrades grades, g_emNpcSex sex, string race, bool gamestart = false)
        {
            List<NpcBackstoryData> backstories = new List<NpcBackstoryData>();
            Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>> lisbystories;
            // Returns null when the race or grade has no pool, or when the pool is empty.
            // Otherwise it returns a new list that may be empty after filtering.
            if (!m_mapBackstories.TryGetValue(race, out lisbystories))
            {
                return null;
            }
            List<NpcBackstoryData> bystories;
            if (!lisbystories.TryGetValue(grades, out bystories) || bystories.Count == 0)
            {
                return null;
            }
            foreach (NpcBackstoryData data in bystories)
            {
                // In game-start mode, entries marked NotJoinGameStart are dropped. Entries with
                // sex None match any sex, while others must match exactly. Hidden entries are not
                // filtered here.
                if ((gamestart && data.NotJoinGameStart)
                    || (data.Sex != g_emNpcSex.None && sex != data.Sex))
                {
                    continue;
                }
                backstories.Add(data);
            }
            return backstories;
        }
        public Dictionary<int,NpcBackstoryData> GetCreatNpcBackStorys()
        {
            Dictionary<int,NpcBackstoryData> d = new Dictionary<int, NpcBackstoryData> ();
            foreach (var item in m_mapID2Story)
            {
                // Selects only IsCreat exactly 1, so entries marked 2 during loading are excluded.
                if(item.Value.IsCreat == 1)
                {
                    d.Add(item.Key,item.Value);
                }
            }
            return d;
        }
        //添加背景故事条目
        public void AddAllNpcBackStoryData(NpcBackstoryData npcBackstory)
        {
            Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>> lisallstories;
            // Adds or replaces the entry by ID in the all-stories map and the ID map only. It
            // never enters the random pool, so GetRandomStory will not return it.
            if (!m_mapAllBackstories.TryGetValue(npcBackstory.Race, out lisallstories))
            {
                lisallstories = new Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>>();
                m_mapAllBackstories[npcBackstory.Race] = lisallstories;
            }
            Dictionary<int, NpcBackstoryData> lstNpcBackStoryData;
            // A missing or empty grade map is replaced by a new one before the entry is stored.
            if (!lisallstories.TryGetValue(npcBackstory.Grades, out lstNpcBackStoryData)|| lstNpcBackStoryData.Count==0)
            {
                lstNpcBackStoryData = new Dictionary<int, NpcBackstoryData>();
                lisallstories[npcBackstory.Grades] = lstNpcBackStoryData;
            }
            lstNpcBackStoryData[npcBackstory.ID] = npcBackstory;
            m_mapID2Story[npcBackstory.ID] = npcBackstory;
        }

        //用于删除BackStroy
        public void RemoveBackStoryData(int id)
        {
            // Removes the story from the all-stories map, then the random pool, then the ID map.
            // Each early return leaves the later maps, including m_mapID2Story, untouched.
            if (!m_mapID2Story.ContainsKey(id))
            {
                return;
            }
            NpcBackstoryData npcBackstorydata = m_mapID2Story[id];
            if(!m_mapAllBackstories.ContainsKey(npcBackstorydata.Race))
            {
                return;
            }
            Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>> lisallstories = m_mapAllBackstories[npcBackstorydata.Race];
            if (!lisallstories.ContainsKey( npcBackstorydata.Grades))
            {
                return;
            }
            Dictionary<int, NpcBackstoryData> dictNpcBackstorys = lisallstories[npcBackstorydata.Grades];
            dictNpcBackstorys.Remove(id);

            if(!m_mapBackstories.ContainsKey(npcBackstorydata.Race))
            {
                return;
            }
            Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>> lisbystories = m_mapBackstories[npcBackstorydata.Race];
            if (!lisbystories.ContainsKey(npcBackstorydata.Grades))
            {
                return;
            }

            List<NpcBackstoryData> lstNpcBackstorys = lisbystories[npcBackstorydata.Grades];
            // Iterates over a copy so the live list can be changed, and removes only the first
            // entry with this ID.
            foreach(NpcBackstoryData npcBackstoryData in new List<NpcBackstoryData>(lstNpcBackstorys))
            {
                if(npcBackstoryData.ID==id)
                {
                    lstNpcBackstorys.Remove(npcBackstoryData);
                    break;
                }
            }
            m_mapID2Story.Remove(id);
        }



        /// <summary>
        /// 获取所有背景故事;
        /// </summary>
        public List<NpcBackstoryData> GetAllkNpcBackstoryDatas(g_emBackstoryGrades grades, g_emNpcSex sex, string race)
        {
            // Reads the all-stories map, so entries with negative BeginYear and hidden entries are
            // included. NotJoinGameStart entries are excluded in every call, and sex is filtered
            // as in GetNpcBackstoryDatas.
            List < NpcBackstoryData > backstories = new List<NpcBackstoryData>();
            Dictionary<g_emBackstoryGrades, Dictionary<int, NpcBackstoryData>>  lisbystories;
            if (!m_mapAllBackstories.TryGetValue(race,out lisbystories))
            {
                return null;
            }
            Dictionary<int, NpcBackstoryData>  bystories;
            if (!lisbystories.TryGetValue(grades, out bystories) || bystories.Count == 0)
            {
                return null;
            }
            foreach(KeyValuePair<int, NpcBackstoryData> item in bystories)
            {
                if (item.Value.NotJoinGameStart
                    || (item.Value.Sex != g_emNpcSex.None && sex != item.Value.Sex))
                {
                    continue;
                }
                backstories.Add(item.Value);
            }
            return backstories;
        }

        /// <summary>
        /// Scratch list reused by GetRandomStory. It is cleared at the start of each call, so
        /// callers get an element and not the list.
        /// </summary>
        List<NpcBackstoryData> datas = new List<NpcBackstoryData>();
        /// <summary>
        /// 随机背景故事;
        /// </summary>
        public NpcBackstoryData GetRandomStory(g_emBackstoryGrades grades,  g_emNpcSex sex, string race, bool gamestart = false)
        {
            Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>> lisbystories;
            if (!m_mapBackstories.TryGetValue(race, out lisbystories))
            {
                return null;
            }
            List<NpcBackstoryData> bystories;
            if (!lisbystories.TryGetValue(grades, out bystories) || bystories.Count == 0)
            {
                return null;
            }
            datas.Clear();
            foreach (NpcBackstoryData data in bystories)
            {
                // Applies the same game-start and sex filters as GetNpcBackstoryDatas and also
                // drops entries with Hide 2, which includes every entry with a positive IsCreat
                // from the table.
                if ((gamestart && data.NotJoinGameStart) 
                    || (data.Sex != g_emNpcSex.None && sex != data.Sex) || data.Hide == 2)
                {
                    continue;
                }
                datas.Add(data);
            }
            if (datas.Count > 0)
            {
                // Picks uniformly among the survivors. It returns null when every entry was
                // filtered out.
                return datas[World.RandomRange(0, datas.Count)];
            }
            return null;
        }
        /// <summary>
        /// 获取身体定义;
        /// </summary>
        public BodyDef GetBodyDef(string name)
        {
            BodyDef def = null;
            // A missing name is logged as a warning and resolved as SYS_LOST instead.
            if (!m_mapBodyDefs.TryGetValue(name, out def))
            {
                KLog.Warn("cant find bodydef:{0}", name);
                return GetBodyDef("SYS_LOST");
            }
            // On first access, the definition is merged with its parent, resolved recursively
            // through this method, or with BodyDef._Base when it has none. The object InheritClass
            // returns is marked as initialised.
            if (!def._Init)
            {
                BodyDef tdef = BodyDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetBodyDef(def.Parent);
                }
                def = def.InheritClass<BodyDef>(tdef);
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// 关系定义;
        /// </summary>
        public NpcRelationDef GetRelationDef(string name)
        {
            NpcRelationDef def = null;
            // Relations use the same rules as bodies: a missing name becomes SYS_LOST, and the
            // definition is merged with its parent or _Base once.
            if (!s_mapRelationDefs.TryGetValue(name, out def))
            {
                KLog.Warn("cant find relation:{0}", name);
                return GetRelationDef("SYS_LOST");
            }
            if (!def._Init)
            {
                NpcRelationDef tdef = NpcRelationDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetRelationDef(def.Parent);
                }
                def = def.InheritClass<NpcRelationDef>(tdef);
                def._Init = true;
            }
            return def;
        }
        /// <summary>
        /// 获取伤害定义;
        /// </summary>
        public NpcDamageDef GetDamageDef(string name)
        {
            NpcDamageDef def = null;
            // Damage definitions follow the same lookup rules, including the SYS_LOST fallback and
            // the one-time parent merge.
            if (!m_mapDamageDefs.TryGetValue(name, out def))
            {
                KLog.Warn("cant find damage:{0}", name);
                return GetDamageDef("SYS_LOST");
            }
            if (!def._Init)
            {
                NpcDamageDef tdef = NpcDamageDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetDamageDef(def.Parent);
                }
                def = def.InheritClass<NpcDamageDef>(tdef);
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// 获取种族定义;
        /// </summary>
        public RaceDef GetRaceDef(string name)
        {
            RaceDef def = null;
            if (!m_mapRaceDefs.TryGetValue(name, out def))
            {
                KLog.Warn("cant find race:{0}", name);
                return GetRaceDef("SYS_LOST");
            }
            // Races also initialise their Collider during the one-time merge, after the parent
            // values have been applied.
            if (!def._Init)
            {
                RaceDef tdef = RaceDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetRaceDef(def.Parent);
                }
                def = def.InheritClass<RaceDef>(tdef);
                if (def.Collider != null)
                {
                    def.Collider.Init();
                }
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// 获取心情定义;
        /// </summary>
        public NpcMoodDef GetMoodDef(string name)
        {
            NpcMoodDef def = null;
            // A missing mood is logged as an error, not a warning, and falls back to
            // Mood_Sys_Lost.
            if (!m_mapMoodDefs.TryGetValue(name, out def))
            {
                KLog.Err("cant find mooddef:{0}", name);
                return GetMoodDef("Mood_Sys_Lost");
            }
            if (!def._Init)
            {
                NpcMoodDef tdef = NpcMoodDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetMoodDef(def.Parent);
                }
                def = def.InheritClass<NpcMoodDef>(tdef);
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// 获取好感度定义
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public NpcFavourDef GetFavourDef(string name)
        {
            NpcFavourDef def = null;
            // A missing favour is logged as an error and falls back to SYS_LOST, with the same
            // parent merge as the other definitions.
            if (!s_mapFavourDefs.TryGetValue(name, out def))
            {
                KLog.Err("Favour lost:{0}", name);
                return GetFavourDef("SYS_LOST");
            }
            if (!def._Init)
            {
                NpcFavourDef tdef = NpcFavourDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetFavourDef(def.Parent);
                }
                def = def.InheritClass<NpcFavourDef>(tdef);
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// 是否有剧情配置
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasNpcStoryDef(string name)
        {
            // A plain membership test with no fallback. Callers can use it to avoid
            // GetNpcStoryDef's substitution of Normal.
            return m_mapNpcStoryDefs.ContainsKey(name);
        }

        public NpcStoryDef GetNpcStoryDef(string name)
        {
            NpcStoryDef def = null;
            // A missing story name is replaced by the Normal story, so callers get a definition
            // instead of null when Normal exists.
            if (!m_mapNpcStoryDefs.TryGetValue(name, out def))
            {
                KLog.Warn("CantFind NpcStory :" + name);
                return GetNpcStoryDef("Normal");
            }
            if (!def._Init)
            {
                NpcStoryDef tdef = NpcStoryDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    tdef = GetNpcStoryDef(def.Parent);
                }
                def = def.InheritClass<NpcStoryDef>(tdef);
                def._Init = true;
            }
            return def;
        }

        public NpcRelationDef RandomRelation(Npc npc, Npc npc2, float rate=1f)
        {
            // Relations are tried in dictionary order, and the first one passing every filter and
            // the rate roll is returned. Null means none qualified.
            foreach (KeyValuePair<string, NpcRelationDef> item in s_mapRelationDefs)
            {
                // Each candidate is taken through GetRelationDef so that parent values are merged
                // before its fields are read.
                NpcRelationDef def = GetRelationDef(item.Key);
                if (def.AutoGentrate == 0)
                {
                    continue;
                }
                // npc2 must be at least AgeMin and within npc.Age + AgeOffsetMin to npc.Age +
                // AgeOffsetMax. For example, with npc aged 30 and offsets -5 and 5, npc2 must be
                // 25 to 35.
                if (npc2.Age < def.AgeMin || npc2.Age < npc.Age + def.AgeOffsetMin || npc2.Age > npc.Age + def.AgeOffsetMax)
                {
                    continue;
                }
                if (def.OppositeSex > 0 && npc.Sex == npc2.Sex)
                {
                    continue;
                }
                // A reincarnated npc is never given Parent, and a reincarnated npc2 is never given
                // Child.
                if (npc.Reaincarnate > 0 && def.Name == "Parent")
                {
                    continue;
                }
                if (npc2.Reaincarnate > 0 && def.Name == "Child")
                {
                    continue;
                }
                bool ban = false;
                if (def.BanRelation != null)
                {
                    // A relation is blocked if npc2 already holds any of its banned relation names
                    // with anyone.
                    foreach (string relation in def.BanRelation)
                    {
                        if (npc2.PropertyMgr.RelationData.m_mapRelationShips.ContainsKey(relation))
                        {
                            ban = true;
                            break;
                        }
                    }
                }
                if (ban)
                {
                    continue;
                }
                List<string> relations1 = npc.PropertyMgr.RelationData.GetRelationShip(npc2);
                List<string> relations2 = npc2.PropertyMgr.RelationData.GetRelationShip(npc);
                List<string> relations = null;
                // Relations existing in either direction between the two NPCs are combined here,
                // starting from the first list.
                if (relations1 == null)
                {
                    relations = relations2;
                }
                else
                {
                    relations = relations1;
                    if (relations2 != null)
                    {
                        relations.AddRange(relations2);
                    }
                }
                // FitRelation is checked only when the pair already has relations. A single "None"
                // entry then rejects the candidate. Otherwise at least one listed relation must
                // already exist between them.
                if(def.FitRelation != null && def.FitRelation.Count>0 && relations!=null && relations.Count > 0)
                {
                    if(def.FitRelation.Count ==1 && def.FitRelation[0] =="None")
                    {
                        ban = true;
                        continue;
                    }
                    for(int r=0; r< def.FitRelation.Count;r++)
                    {
                        if(relations.Contains( def.FitRelation[r]))
                        {
                            ban = true;
                            break;
                        }
                    }
                    if (!ban)
                    {
                        continue;
                    }
                }
                // For Only, the candidate is skipped if npc already has anyone in this relation.
                // For SexOnly, it is skipped when two already exist, or when the one that exists
                // has the same sex as npc2.
                if (def.SingleType != NpcRelationDef.em_RelationSingleType.None)
                {
                    List<Npc> lisRelation = npc.PropertyMgr.RelationData.GetRelationShipNpcs(def.Name);
                    if (lisRelation != null)
                    {
                        if (def.SingleType == NpcRelationDef.em_RelationSingleType.Only && lisRelation.Count > 0)
                        {
                            continue;
                        }

                        if (def.SingleType == NpcRelationDef.em_RelationSingleType.SexOnly)
                        {
                            if (lisRelation.Count == 2)
                            {
                                continue;
                            }
                            if (lisRelation.Count == 1 && lisRelation[0].Sex == npc2.Sex)
                            {
                                continue;
                            }
                        }
                    }
                }
                // The final roll keeps the candidate with probability rate. With the default of 1,
                // a candidate that passed the filters is returned.
                if(World.RandomRange(0f,1f)> rate)
                {
                    continue;
                }
                return def;
            }
            return null;
        }

        public override void Step(float dt)
        {
            // Work-free checks are deferred. Many CheckWorkFree calls within one step result in a
            // single DoCheckWorkFree run.
            if (NeedUpdateWorkFree)
            {
                NeedUpdateWorkFree = false;
                DoCheckWorkFree();
            }
        }

        /// <summary>
        /// 测试剧情;
        /// </summary>
        public void TestNpcStory(Npc me, Npc other)
        {
            // Fires every story definition in test mode with effects off, passing the story name
            // plus "-OBJ" as the object text.
            foreach (KeyValuePair<string, NpcStoryDef> item in m_mapNpcStoryDefs)
            {
                KLog.Dbg("Begin Test:" + item.Key);
                TriggerNpcStory(item.Key, me, other,item.Key+"-OBJ", true,true);
            }
        }

        /// <summary>
        /// 是否是热门
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsHotNpc(int id)
        {
            var rank = GetNpcHotRank(id);
            // Rank 0 is always hot. Ranks in the top quarter are hot by chance (1 − rank/Count) ×
            // 0.4; for example, 40 entries and rank 4 give 0.9 × 0.4 = 0.36. Anything else,
            // including the unranked 999, is not hot.
            if (rank == 0)
            {
                return true;
            }
            if (rank < HotNpc.Count / 4)
            {
                return World.RandomRate((1f - (rank / (float)HotNpc.Count)) * 0.4f);
            }
            return false;
        }

        /// <summary>
        /// 触发剧情;
        /// </summary>
        public void TriggerNpcStory(string name, Npc me, Npc other = null, string obj = null, bool noeffect=false,bool test=false)
        {
            // Stories are suppressed in teach mode, for NPCs with GodCount above zero or in the
            // Demon state, and for non-Wisdom races.
            if (GameMain.Instance.TeachMode)
            {
                return;
            }
            if (me.PropertyMgr.Practice.GodCount > 0 || me.HealthState == g_emNpcHealthState.Demon)
            {
                return;
            }
            if (me.Race.RaceType != g_emNpcRaceType.Wisdom)
            {
                return;
            }
            NpcStoryDef def = GetNpcStoryDef(name);
            if (def == null)
            {
                return;
            }
            // Outside test mode, the definition's own Rate decides whether anything happens at
            // all.
            if (!test && !World.RandomRate(def.Rate))
            {
                return;
            }
            if(def.Events == null || def.Events.Count == 0)
            {
                return;
            }
            try
            {
                // This local shadows the HotNpc field, and within the try block the name refers to
                // the hot flag.
                bool HotNpc = IsHotNpc(me.ID);

                // 根据权重计算上限
                float max = 0;
                // The weight ceiling sums Rate over events this NPC is eligible for: JustHot
                // events only when hot, and ranked events only when the rank matches.
                foreach (NpcStoryDef.StoryData tdata in def.Events)
                {
                    if (tdata.JustHot > 0 && !HotNpc)
                        continue;
                    if (tdata.Rank == g_emNpcRank.None || me.Rank == tdata.Rank)
                    {
                        max += tdata.Rate;
                    }
                }
                // Picks the first eligible event whose running total reaches the roll. For
                // example, rates 1 and 3 give a max of 4, and a roll of 2.5 skips the first (total
                // 1) and picks the second (total 4).
                float rate = World.RandomRange(0, max);
                float cur = 0;
                int cnt = 0;
                foreach (NpcStoryDef.StoryData data in def.Events)
                {
                    // Test mode skips the rank and hot filters and fires every event, because the
                    // loop only breaks outside test mode.
                    if (!test && (data.Rank != g_emNpcRank.None && me.Rank != data.Rank))
                    {
                        continue;
                    }
                    if(!test && data.JustHot>0 && !HotNpc)
                    {
                        continue;
                    }
                    cur += data.Rate;
                    if (test || cur >= rate)
                    {
                        if (!noeffect && me.view != null)
                        {
                            me.view.AddTalk(true);
                        }
                        // Map stories run only for player-owned NPCs, through TestStory in test
                        // mode and TriggerStorySelection otherwise.
                        if (!string.IsNullOrEmpty(data.MapStory) && me.IsPlayerThing)
                        {
                            if (test)
                            {
                                MapStoryMgr.Instance.TestStory(data.MapStory, me, "_InNpcStory");
                            }
                            else
                            {
                                MapStoryMgr.Instance.TriggerStorySelection(data.MapStory, me, "_InNpcStory");
                            }
                        }
                        if (!string.IsNullOrEmpty(data.Story))
                        {
                            string stxt = GMyUBB.inst.ParseStory(data.Story, me, other, obj);
                            // If the story text parses to nothing, the Normal story is tried
                            // instead, unless this already is Normal, and the method returns. In
                            // test mode, this also ends the run over the remaining events.
                            if (string.IsNullOrEmpty(stxt))
                            {
                                if (name!= "Normal")
                                {
                                    TriggerNpcStory("Normal", me, other, obj, noeffect, test);
                                }
                                return;
                            }
                            // The parsed text becomes a memory linked to the other NPC's ID, or to
                            // 0 when there is no other NPC.
                            me.AddMemery(stxt, (other != null) ? other.ID : 0);
                        }
                        cnt++;
                        if (!test)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while rolling or firing events is logged, and the call ends
                // quietly.
                KLog.Err(ex.ToString());
            }
        }

        /// <summary>
        /// 添加npc;
        /// </summary>
        public Npc AddNpcTest(int key, Map map)
        {
            // Builds a bare Human from the race template, positions it at key, initialises it and
            // tracks it in m_lisNpc.
            Npc npc = this.thingmgr.AddEmptyNpcThing(GetRaceDef("Human").Template);
            npc.SetPostion(key, false, true);

            npc.InitNpc(GetRaceDef("Human"), false, false, false);
            m_lisNpc.Add(npc);
            return npc;
        }
        /// <summary>
        /// 添加npc;
        /// </summary>
        public Npc AddNpc(Npc npc, int key, Map map, XiaWorld.Fight.g_emFightCamp camp = XiaWorld.Fight.g_emFightCamp.None)
        {
            // The order is: register with ThingMgr at the key and map, set the camp, run
            // InitNpcReal, then track the NPC in m_lisNpc.
            this.thingmgr.AddNpcThing(npc, key, map);

            npc.SetCamp(camp);

            npc.InitNpcReal();
            m_lisNpc.Add(npc);
            return npc;
        }

        public override void Destroy()
        {
            // Only the story event helper and Instance are released. The static definition maps
            // stay loaded for the next manager.
            if (npcEvent != null)
            {
                npcEvent.Destroy();
            }
            Instance = null;
        }

        public void CheckWorkFree()
        {
            // Only sets a flag. The check itself runs on the next Step.
            NeedUpdateWorkFree = true;
        }
        /// <summary>
        /// 更新自由工作提示
        /// </summary>
        private void DoCheckWorkFree()
        {
            // Gathers the work kinds that at least one eligible NPC can take. Eligible means a
            // player-side active Wisdom NPC that passes AtG, is a Worker, is not a visitor and can
            // act.
            List<Npc> lisNpc = World.Instance.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            List<g_emBehaviourWorkKind> lisFreeHandWork = new List<g_emBehaviourWorkKind>();
            for (int i = 0; i < lisNpc.Count; i++)
            {
                Npc npc = lisNpc[i];
                if (!npc.AtG || npc.Rank != g_emNpcRank.Worker)
                {
                    continue;
                }
                if (npc.IsVistor)
                {
                    continue;
                }
                if (!npc.CanDoAction)
                {
                    continue;
                }
                // Walks every work kind from OutFire up to Count, skipping Xiulian and Rest. A
                // kind counts as covered when its behaviour is enabled and not banned for the NPC.
                for (g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.OutFire; kind < g_emBehaviourWorkKind.Count; kind++)
                {
                    if (kind == g_emBehaviourWorkKind.Xiulian || kind == g_emBehaviourWorkKind.Rest)
                    {
                        continue;
                    }
                    if (lisFreeHandWork.Contains(kind))
                    {
                        continue;
                    }
                    if (!npc.JobEngine.CheckBehaviourEnable(kind) || npc.JobEngine.CheckBehaviourBan(kind))
                    {
                        continue;
                    }
                    lisFreeHandWork.Add(kind);
                }
            }
            String tipstr = string.Empty;
            // The tip lists one localised line for each kind nobody covers. Xiulian, Rest and
            // Clean are never reported, and an empty string results when everything is covered.
            for (g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.OutFire; kind < g_emBehaviourWorkKind.Count; kind++)
            {
                if (kind == g_emBehaviourWorkKind.Xiulian || kind == g_emBehaviourWorkKind.Rest || kind == g_emBehaviourWorkKind.Clean)
                {
                    continue;
                }
                if (!lisFreeHandWork.Contains(kind))
                {
                    tipstr += string.Format(TFMgr.Get("[{0}]缺少人手\n"), GameDefine.GetWorkName(kind));
                }
            }
            Wnd_GameMain.Instance.SetMainBntMsg(0, tipstr);
        }

        private string RandomJYRace(TerrainDef terrain, Map map)
        {
            // JYRabbit is returned when the biome has no locate list or when no entry applies.
            string race = "JYRabbit";
            var lis = map.Biomedef.JYLocate;
            if (lis == null)
            {
                return race;
            }
            // Only the first entry that has races and whose terrain type matches the terrain is
            // used; the loop breaks after it.
            foreach (BiomeJYLocate data in lis)
            {
                if (data.JY == null || data.JY.Count == 0)
                    continue;
                // 地貌类型不包括,跳过
                if (!terrain.CheckVaild(data.TerrainType))
                    continue;
                float max = 0;
                foreach (JYLocateRate p in data.JY)
                {
                    max += p.Rate;
                }
                // Weighted pick: a roll in the total weight is reduced by each rate until it fits.
                // For example, rates 2 and 6 with a roll of 5 skip the first (5 > 2, leaving 3)
                // and pick the second.
                float f = World.RandomRange(0, max);
                foreach (JYLocateRate p in data.JY)
                {
                    if (f <= p.Rate)
                    {
                        race = p.Race;
                        break;
                    }
                    f -= p.Rate;
                }
                break;
            }
            return race;

        }

        /// <summary>
        /// 创建精英敌人
        /// </summary>
        /// <param name="race"></param>
        /// <param name="key"></param>
        /// <param name="map"></param>
        /// <param name="powerLevelDiff"></param>
        public Npc CreateEliteEnemy(string race, int key, Map map, int powerLevelDiff=0, int powerLevel = -1, float scale=-1)
        {
            // A null map means the world's current map.
            if (map == null)
            {
                map = World.Instance.map;
            }
            // A negative powerLevel is derived from the school score through GameDefine's
            // score-to-enemy-level mapping. An empty race is drawn from the biome for the terrain
            // at key.
            if (powerLevel < 0)
            {
                powerLevel = (int)GameDefine.GetValueByMap<float>(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score);
            }
            if (string.IsNullOrEmpty(race))
            {
                race = RandomJYRace(map.Terrain.GetTerrain(key), map);
            }
            // The NPC is added on the Enemy camp, then raised to elite at powerLevel +
            // powerLevelDiff with the given scale.
            Npc npc = ThingMgr.Instance.AddNpc(race, key, map, XiaWorld.Fight.g_emFightCamp.Enemy);
            npc.MakeSelfToEliteEnemy(powerLevel + powerLevelDiff, scale);
            return npc;
        }

        /// <summary>
        /// 创建精英敌人一组;
        /// </summary>
        public void CreateEliteEnemysAtKey(string race, int bkey, Map map, int followerCount, int powerLevel = -1, int powerdiff=0,float scale=-1, string extraDrop = null, bool showmsg=false)
        {
            GException.G_Assert(map != null);
            List<Npc> lisHostNpc = map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            // Nothing spawns when the map has no active player Wisdom NPCs.
            if (lisHostNpc == null || lisHostNpc.Count == 0)
            {
                return;
            }
            int idx = 0;
            // The group is one leader plus followerCount followers. If the walk runs out of valid
            // cells first, fewer NPCs spawn.
            int maxcount = 1 + followerCount;
            List<int> keys = new List<int>();
            // Grid keys around bkey within radius 50 are visited. The callback returns true to
            // keep searching while more enemies are still needed.
            GridMgr.Inst.DoAroundKey(bkey, 50, delegate (int index, int key)
            {
                bool find = false;
                foreach (int ti in keys)
                {
                    // A key within distance 5 of an already used key is passed over, so placed
                    // enemies end up more than 5 apart.
                    if (GridMgr.Inst.Distance(ti, key) > 5)
                    {
                        continue;
                    }
                    find = true;
                    break;
                }
                if (find)
                {
                    return true;
                }
                if (map.CheckGridWalkAble(key))
                {
                    Npc npc = null;
                    // The first placement is the leader, with the full powerdiff and the extra
                    // drop. Each follower gets powerdiff minus 1 to 3; for example, powerdiff 0
                    // and a draw of 2 give -2.
                    if (idx == 0)
                    {
                        npc = CreateEliteEnemy(race, key, map, powerdiff, powerLevel, scale);
                        npc.SetEliteExtraDrop(extraDrop);
                    }
                    else
                    {
                        npc = CreateEliteEnemy(race, key, map, powerdiff - World.RandomRange(1, 4), powerLevel, scale);
                    }
                    if (showmsg)
                    {
                        // With showmsg set, message 57 is raised for each spawned NPC.
                        MessageMgr.Instance.AddMessage(57, new List<Thing>() { npc });
                    }
                    keys.Add(key);
                    idx++;
                }
                return idx < maxcount;
            });
        }

        public void CreateEliteEnemysAtSide(string race, g_emThingDir dir, Map map, int followerCount, int powerLevel = -1, int powerdiff = 0, float scale = -1, string extraDrop = null)
        {
            GException.G_Assert(map != null);
            if (dir == g_emThingDir.None)
            {
                // A random side from Up to Left, inclusive, is used when no direction is given.
                dir = (g_emThingDir)World.RandomRange((int)g_emThingDir.Up, (int)g_emThingDir.Left + 1);
            }
            // A random key on the chosen side of the map becomes the centre of the group, and the
            // spawn messages are shown.
            int key = map.GetRandomSideKey(dir);
            CreateEliteEnemysAtKey(race,key, map, followerCount, powerLevel, powerdiff, scale, extraDrop, true);
         }
    }
}
