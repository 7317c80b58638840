/*
 * Manages map stories and secrets: it loads story definitions from XML and secret definitions from
 * a table into static caches, runs story choices through Lua, and tracks which secrets are active.
 * TriggerStorySelection prepares a StoryLuaHelper and the option labels, then opens the selection
 * window. The window's callback runs DidStorySelect, which evaluates the chosen option's
 * condition, runs its success or failure Lua, and returns the text those scripts produced. Step
 * auto-adds due secrets and removes expired ones on each tick. Cooldowns live in
 * m_mapSecretsLastTrigger, and both it and lisSecrets go into the save.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Collections;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class MapStoryMgr : IManagerModule
    {
        static public MapStoryMgr Instance = null;

        /// <summary>
        /// Static, so these caches outlive a manager instance. They are rebuilt only when null or
        /// when a settings reload is requested.
        /// </summary>
        static Dictionary<string, MapStoryDef> m_mapStories;
        static Dictionary<g_emExploreKind, List<string>> m_mapKind2Stories;

        static Dictionary<int, SecretDef> m_mapSecrets;

        public List<SecretData> lisSecrets = new List<SecretData>();
        /// <summary>
        /// Maps a secret ID to the TolSecond of its last trigger. A value of -1 means a once-only
        /// secret has fired and will never be added again.
        /// </summary>
        Dictionary<int, float> m_mapSecretsLastTrigger = new Dictionary<int, float>();

        /// <summary>
        /// Scratch list that lets Step collect expired secrets while enumerating lisSecrets and
        /// remove them afterwards. Removing inside that foreach would break the enumeration.
        /// </summary>
        List<SecretData> lisRemove = new List<SecretData>();

        public override bool PreInit
        {
            get
            {
                return true;
            }
        }

        public override string Desc
        {
            get
            {
                return TFMgr.Get("历练故事");
            }
        }

        public override void Init()
        {
            // Stories must be loaded before GetStoryDef or RandomStory is called, and secrets
            // before Step enumerates m_mapSecrets.
            Instance = this;
            LoadStories();
            LoadSecrets();
        }

        /// <summary>
        /// Assigns the live list and dictionary themselves, not copies.
        /// </summary>
        public override void Save(SaveLoad.SL_GAME data)
        {
            data.Story = new SaveLoad.SL_STORY();
            data.Story.Secrets = lisSecrets;
            data.Story.LastTrigger = m_mapSecretsLastTrigger;
        }

        /// <summary>
        /// Picks one active secret at random and returns its definition, or null when none are
        /// active.
        /// </summary>
        public SecretDef GetRandomSecretExist()
        {
            if (lisSecrets.Count == 0)
                return null;

            return GetSecretDef(lisSecrets[World.RandomRange(0, lisSecrets.Count)].ID);
        }

        /// <summary>
        /// With no story block in the save, the current list and cooldowns are left as they are.
        /// </summary>
        public override IEnumerator Load(SaveLoad.SL_GAME data)
        {
            if (data.Story == null)
                yield break;

            lisSecrets = data.Story.Secrets;
            m_mapSecretsLastTrigger = data.Story.LastTrigger;
        }

        void LoadSecrets()
        {
            // Table rows are read from row 3 on. Rows with ID 0 are skipped, and when an ID
            // repeats, the first row keeps it.
            if(m_mapSecrets == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapSecrets = new Dictionary<int, SecretDef>();
                ModsMgr.Instance.LoadTable("Settings/Secrets", (KTabObject tab, string index, string _) =>
                {
                    for (var i = 3; i <= tab.Row; ++i)
                    {
                        var tol = tab.GetValue<int>(i, "ID", 0);
                        if (tol == 0)
                            continue;

                        var secret = new SecretDef();
                        secret.ID = tol;
                        secret.Place = tab.GetValue<string>(i, "Place", null);
                        secret.Name = tab.GetValue<string>(i, "Name", null);
                        secret.Desc = tab.GetValue<string>(i, "Desc", null);
                        secret.EndDesc = tab.GetValue<string>(i, "EndDesc", null);
                        secret.Story = tab.GetValue<string>(i, "Story", null);
                        secret.Auto = tab.GetValue<int>(i, "Auto", 0) > 0;
                        secret.Once = tab.GetValue<int>(i, "Once", 0) > 0;
                        secret.Hide = tab.GetValue<int>(i, "Hide", 0) > 0;
                        // Example: a table Begin of 3 is stored as 2, so Step skips the secret
                        // while DayCount is below 2.
                        secret.Begin = tab.GetValue<float>(i, "Begin", 0) - 1;
                        secret.Duration = tab.GetValue<float>(i, "Duration", 0);
                        secret.Interval = tab.GetValue<float>(i, "Interval", 0);

                        // A secret that names a place must also name a story.
                        GException.G_Assert(string.IsNullOrEmpty(secret.Place) || !string.IsNullOrEmpty(secret.Story), secret.ID.ToString());
                        if (!m_mapSecrets.ContainsKey(secret.ID))
                            m_mapSecrets[secret.ID] = secret;
                    }
                });

                // The language pass only replaces the text fields of IDs already loaded; unknown
                // IDs are ignored.
                ModsMgr.Instance.LoadTableLanguage("Settings/Secrets", (KTabObject tab, string index, string _) =>
                {
                    for (var i = 3; i <= tab.Row; ++i)
                    {
                        var tol = tab.GetValue<int>(i, "ID", 0);
                        if (tol == 0)
                            continue;

                        SecretDef secret = null;
                        if (m_mapSecrets.TryGetValue(tol, out secret))
                        {
                            secret.Name = tab.GetValue<string>(i, "Name", null);
                            secret.Desc = tab.GetValue<string>(i, "Desc", null);
                            secret.EndDesc = tab.GetValue<string>(i, "EndDesc", null);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Returns the first active secret at that place, or null.
        /// </summary>
        public SecretData GetSecretByPlace(string place)
        {
            SecretData secretData = lisSecrets.Find((data) =>
            {
                return data.Place == place;
            });

            return secretData;
        }

        /// <summary>
        /// Returns a new list, which is empty when no secret is at the place.
        /// </summary>
        public List<SecretData> GetSecretsByPlace(string place)
        {
            List<SecretData> secretData = lisSecrets.FindAll((data) =>
            {
                return data.Place == place;
            });

            return secretData;
        }

        /// <summary>
        /// Every removal raises SecretUpdate so listeners can refresh.
        /// </summary>
        public void RemoveSecret(SecretData data)
        {
            lisSecrets.Remove(data);
            EventMgr.Instance.EventTrigger(g_emEvent.SecretUpdate, null);
        }

        public bool HasSecret(int id)
        {
            return lisSecrets.Exists((secret) => { return secret.ID == id; });
        }

        /// <summary>
        /// Picks among the places that are not locked. If all are locked, it picks among all of
        /// them.
        /// </summary>
        string GetRandomUnLockPlace(string[] places)
        {
            List<string> lis = new List<string>();
            foreach (var p in places)
            {
                if (PlacesMgr.Instance.IsLocked(p))
                    continue;

                lis.Add(p);
            }

            if(lis.Count == 0)
                return places[World.RandomRange(0, places.Length)];

            return lis[World.RandomRange(0, lis.Count)];
        }

        /// <summary>
        /// Adds a secret by ID while honouring its cooldown. It places the secret on the map when
        /// the definition has a Place, and announces it unless the definition is hidden.
        /// </summary>
        public void AddSecret(int id, bool failmsg = true)
        {
            SecretDef def = GetSecretDef(id);
            if (def == null)
                return;

            float lastTrigger = 0;
            if(m_mapSecretsLastTrigger.TryGetValue(id, out lastTrigger))
            {
                // Example: Interval 2 gives a cooldown of 1200. With the last trigger at 5000 and
                // TolSecond at 5900, 900 < 1200, so the secret is refused and, if failmsg is set,
                // the sys_getnothing story is shown.
                if(lastTrigger == -1 || World.Instance.TolSecond - lastTrigger < def.Interval * 600)
                {
                    // 　触发次数限制
                    if(failmsg)
                        TriggerStorySelection("sys_getnothing", null);

                    return;
                }
            }

            string placedisplayname = string.Empty;
            if (!string.IsNullOrEmpty(def.Place))
            {
                var secret = new SecretData();
                secret.ID = id;
                // Duration 3 at TolSecond 10000 gives End 11800. Duration 0 leaves End at 0, which
                // Step treats as never expiring.
                secret.End = def.Duration > 0 ? World.Instance.TolSecond + def.Duration * 600 : 0;

                // 检查地点是否已解锁  随机选择
                var places = def.Place.Split('|');
                var place = GetRandomUnLockPlace(places);
                secret.Place = place;

                PlaceDef placedef = PlacesMgr.Instance.GetPlaceDef(place);

                placedisplayname = placedef.DisplayName;

                // A definition without a Place adds nothing to lisSecrets but still records its
                // cooldown and shows its message.
                lisSecrets.Add(secret);
            }

            // Order matters: Once is applied after Interval, so -1 overwrites any timestamp and
            // blocks the secret for good.
            if (def.Interval > 0)   // 重复触发
                m_mapSecretsLastTrigger[id] = World.Instance.TolSecond;

            if (def.Once == true)   // 仅一次事件
                m_mapSecretsLastTrigger[id] = -1;

            // Hidden secrets raise no SecretUpdate and show nothing here.
            if (!def.Hide)
            {
                Wnd_StorySelect.Select(def.Name, GameDefine.GetFixedStory(null, def.Desc, null, placedisplayname));
                EventMgr.Instance.EventTrigger(g_emEvent.SecretUpdate, null);
                UILogicMgr.Instance.ShowMiniHelp(36);
            }
        }

        public override void Step(float dt)
        {
            // Nothing triggers or expires while in teach mode or when events are turned off.
            if (GameMain.Instance.TeachMode || GameMain.Instance.NoEvent)
                return;

            foreach (var def in m_mapSecrets.Values)
            {
                if (!def.Auto)
                    continue;

                if (def.Begin > World.Instance.DayCount)
                    continue;

                if (World.Instance.DayHour < 6)     // 凌晨六点前不触发
                    continue;

                // Mirrors the cooldown test in AddSecret, so AddSecret's fail message is not
                // reached for auto secrets that are still cooling down.
                float lastTrigger = 0;
                if (m_mapSecretsLastTrigger.TryGetValue(def.ID, out lastTrigger))
                {
                    if (lastTrigger == -1 || World.Instance.TolSecond - lastTrigger < def.Interval * 600)
                    {
                        // 　触发间隔限制
                        continue;
                    }
                }

                AddSecret(def.ID);
            }

            // 检查移除超时的
            foreach (var secret in lisSecrets)
            {
                // An End of 0 never expires. Otherwise the secret goes once TolSecond reaches End,
                // and its EndDesc is shown first if the definition has one.
                if (secret.End > 0 && World.Instance.TolSecond >= secret.End)
                {
                    SecretDef definess = null;
                    m_mapSecrets.TryGetValue(secret.ID, out definess);

                    if(definess != null && !string.IsNullOrEmpty(definess.EndDesc))
                    {
                        var placedisplayname = PlacesMgr.Instance.GetPlaceDef(secret.Place).DisplayName;
                        Wnd_StorySelect.Select(definess.Name, GameDefine.GetFixedStory(null, definess.EndDesc, null, placedisplayname));
                    }

                    lisRemove.Add(secret);
                }
            }

            // Removal happens after the loop, and each RemoveSecret raises SecretUpdate.
            foreach (var secret in lisRemove)
            {
                RemoveSecret(secret);
            }

            // Cleared so the next Step starts with an empty scratch list.
            lisRemove.Clear();
        }

        

        void LoadStories()
        {
            if(m_mapStories == null || GameWatch.Instance.ReloadSettings)
            {
                KLog.Log("Load LoadMapStories");
                m_mapStories = new Dictionary<string, MapStoryDef>();
                m_mapKind2Stories = new Dictionary<g_emExploreKind, List<string>>();

                ModsMgr.Instance.LoadXmlDefs<MapStoryDefs>("Settings/MapStories", (stories, _) =>
                {
                    foreach(var v in stories.Stories)
                    {
                        // A later definition with the same Name replaces the earlier one.
                        if (!m_mapStories.ContainsKey(v.Name))
                            m_mapStories.Add(v.Name, v);
                        else
                        {
                            var old = m_mapStories[v.Name];
                            if (old != null)
                            {
                                List<string> lisOld = null;
                                // The old name is removed from the list for the new definition's
                                // Kind and then added again below, so that list holds the name
                                // once.
                                if (m_mapKind2Stories.TryGetValue(v.Kind, out lisOld))
                                    lisOld.Remove(old.Name);
                            }

                            m_mapStories[v.Name] = v;
                        }

                        List<string> lis = null;
                        if (!m_mapKind2Stories.TryGetValue(v.Kind, out lis))
                        {
                            lis = new List<string>();
                            m_mapKind2Stories[v.Kind] = lis;
                        }

                        lis.Add(v.Name);
                    }
                });

                // Language text is applied to the merged dictionary after all definitions are
                // read.
                ModsMgr.Instance.DoXmlDefsLanguage<MapStoryDef>("Settings/MapStories", m_mapStories);
                KLog.Log("Load MapSotries Count:"+ m_mapStories.Count);
            }
        }

        /// <summary>
        /// Logs an error and returns null for an unknown ID instead of throwing.
        /// </summary>
        public SecretDef GetSecretDef(int id)
        {
            if (!m_mapSecrets.ContainsKey(id))
            {
                KLog.Err("Secret {0}", id);
                return null;
            }

            return m_mapSecrets[id];
        }

        public MapStoryDef GetStoryDef(string name)
        {
            // An unknown name fails the assert rather than returning null.
            GException.G_Assert(m_mapStories.ContainsKey(name), name);
            var story = m_mapStories[name];

            // 如果有继承，初始化
            if(!story._Init)
            {
                // Inheritance is resolved lazily on first access. The parent is fetched through
                // GetStoryDef, so it is resolved first: a chain A to B to _Base resolves B before
                // A.
                MapStoryDef parent = MapStoryDef._Base;
                if (!string.IsNullOrEmpty(story.Parent))
                {                    
                    parent = GetStoryDef(story.Parent);
                }

                // story is replaced by InheritClass's result, and that result is what gets marked
                // and returned.
                story = GameUlt.InheritClass(story, parent);

                story._Init = true;
            }

            return story;
        }

        // 随机一个故事
        public string RandomStory(g_emExploreKind kind)
        {
            // Returns null when no story has this kind; otherwise returns a random name from that
            // kind's list.
            List<string> lis = null;
            if (!m_mapKind2Stories.TryGetValue(kind, out lis))
                return null;

            return lis[World.RandomRange(0, lis.Count)];
        }

        // 触发故事
        public void TriggerStorySelection(string name, Npc npc, string placename = null, SecretData secret = null, Action<bool> CB = null, object targetObj = null, Dictionary<string, string> extxt = null)
        {
            // Any exception is logged with the story and place names, and the story global is
            // cleared so it does not leak into later Lua.
            try
            {
                // Default labels used for [SCHOOL] and [PLACE] when no place is given or the place
                // has no school.
                string schoolname = TFMgr.Get("门派");
                string placedisplayname = TFMgr.Get("此地");

                // 环境配置
                StoryLuaHelper helper = new StoryLuaHelper();
                // Published before the option display conditions run, so those scripts can read it
                // as story.
                LuaMgr.Instance.SetGlobal("story", helper);
                helper.Secret = secret;
                helper.target = targetObj;

                if (!string.IsNullOrEmpty(placename))
                {
                    helper.Place = placename;
                    PlacesMgr.PlaceData pd = PlacesMgr.Instance.GetPlaceData(placename);
                    PlaceDef def = PlacesMgr.Instance.GetPlaceDef(placename);
                    if(pd != null && pd.School > 0)
                    {
                        helper.School = pd.School;
                        schoolname = SchoolGlobleMgr.Instance.GetSchoolData(helper.School).Name;
                    }

                    // The place's produce, secret and children lists are handed to scripts through
                    // the helper.
                    helper.PlaceProduce = def.Produce;
                    helper.PlaceHighProduce = def.HighProduce;
                    helper.PlaceSecrets = def.Secrets;
                    helper.PlaceChildren = def.Children;

                    placedisplayname = def.DisplayName;
                }

                MapStoryDef story = GetStoryDef(name);

                GException.G_Assert(story != null, name);
                helper.DamageCache = story.DamageCache;
                helper.ItemCache = story.ItemCache;
                helper.ItemCache2 = story.ItemCache2;
                helper.ItemCache3 = story.ItemCache3;
                helper.ItemCache4 = story.ItemCache4;
                helper.ItemCache5 = story.ItemCache5;

                // 处理选项提示
                List<string> displays = new List<string>();
                if (story.Selections != null)
                {
                    foreach (var select in story.Selections)
                    {
                        // 检查显示条件
                        if (!string.IsNullOrEmpty(select.DisplayCondition)&& !(bool)LuaMgr.Instance.NpcDoLuaWithResult(npc, select.DisplayCondition))
                        {
                            // A hidden option still adds a null entry, so displays stays
                            // index-aligned with Selections. DidStorySelect uses the index the
                            // window returns directly into Selections.
                            displays.Add(null);
                            continue;
                        }

                        var display = select.Display;
                        // The tip is appended in orange only outside real mode.
                        if (!string.IsNullOrEmpty(select.Tip) && !World.Instance.IsRealMode)
                            display += string.Format("     <font color=#D06508>({0})</font>", select.Tip);

                        displays.Add(display);
                    }
                }

                // Cleared once the labels are built. The helper itself still goes to the window
                // below.
                LuaMgr.Instance.SetGlobal("story", null);

                // 处理文本 拓展文本
                Dictionary<string, string> dicEx = new Dictionary<string, string>()
                {
                    {"[SCHOOL]", schoolname },
                    {"[PLACE]", placedisplayname },
                };

                // extxt entries override the defaults on the same key; for example, passing
                // [PLACE] replaces the place display name.
                if (extxt != null)
                {
                    foreach (var v in extxt)
                    {
                        dicEx[v.Key] = v.Value;
                    }
                }

                Wnd_StorySelect.Select(story.DisplayName,
                    GameDefine.GetFixedStory(npc, story.Desc, null, null, dicEx),
                    (select) =>
                    {
                        bool ret = false;
                        // Runs the chosen option, reports the jump flag to CB, and returns the
                        // text the Lua produced for the window.
                        var renturn = DidStorySelect(name, npc, select, schoolname, placedisplayname, out ret, false, secret, placename);

                        if (CB != null)
                            CB.Invoke(ret);

                        return renturn;
                    }, displays, helper, npc);
            }
            catch (Exception ex)
            {
                LuaMgr.Instance.SetGlobal("story", null);
                KLog.Err(ex.ToString() + string.Format("\n{0} {1}", name, placename));
            }
        }

        /// <summary>
        /// Runs TestStory for every loaded story with the same npc and place.
        /// </summary>
        public void TestAllStory(Npc npc, string placename)
        {
            foreach(var v in m_mapStories)
            {
                TestStory(v.Key, npc, placename);
            }
        }

        // 测试故事
        public void TestStory(string name, Npc npc, string placename)
        {
            // Runs every visible option in test mode, so both success and failure Lua run
            // regardless of the condition. Only DamageCache and ItemCache are given to the helper
            // here.
            MapStoryDef story = GetStoryDef(name);
            KLog.Dbg(TFMgr.Get("开始测试 {0}！"), name);
            GException.G_Assert(story != null, name);
            string schoolname = TFMgr.Get("门派");
            string placedisplayname = TFMgr.Get("此地");

            // 环境配置
            StoryLuaHelper helper = new StoryLuaHelper();
            LuaMgr.Instance.SetGlobal("story", helper);

            if (!string.IsNullOrEmpty(placename))
            {
                PlacesMgr.PlaceData pd = PlacesMgr.Instance.GetPlaceData(placename);
                helper.Place = placename;
                PlaceDef def = PlacesMgr.Instance.GetPlaceDef(placename);
                if (pd != null && pd.School > 0)
                {
                    helper.School = pd.School;
                    schoolname = SchoolGlobleMgr.Instance.GetSchoolData(helper.School).Name;
                }

                helper.PlaceProduce = def.Produce;
                helper.PlaceHighProduce = def.HighProduce;
                helper.PlaceSecrets = def.Secrets;
                helper.PlaceChildren = def.Children;

                placedisplayname = def.DisplayName;
            }

            helper.DamageCache = story.DamageCache;
            helper.ItemCache = story.ItemCache;

            if (story.Selections != null && story.Selections.Count > 0)
            {
                int index = 0;
                foreach (var select in story.Selections)   // 每个选项测试
                {
                    // Incremented first so the log counts options from 1, while index - 1 is the
                    // position in Selections.
                    ++index;
                    // 检查显示条件
                    try
                    {
                        if (!string.IsNullOrEmpty(select.DisplayCondition) && !(bool)LuaMgr.Instance.NpcDoLuaWithResult(npc, select.DisplayCondition))
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error in a display condition is logged, and the option is still
                        // tested.
                        KLog.Err(TFMgr.Get("{0} 选项{1}显示条件报错！\n") + ex.ToString(), name, index);
                    }

                    bool ret = false;
                    DidStorySelect(name, npc, index - 1, schoolname, placedisplayname, out ret, true);
                }
            }
            else
            {
                bool ret = false;
                // A story without options is run once with index 0. DidStorySelect never indexes
                // in that case, because it checks for options first.
                DidStorySelect(name, npc, 0, schoolname, placedisplayname, out ret, true);
            }

            LuaMgr.Instance.SetGlobal("story", null);
            KLog.Dbg(TFMgr.Get("{0}测试通过！"), name);
        }

        /// <summary>
        /// Sets the npc helper's test, secret and place for the scripts, evaluates the option
        /// condition, and runs the matching result Lua. It returns the text the scripts left in
        /// GameDefine.TempDesc, with jump taken from the helper. On error it logs the failing phase
        /// and returns null.
        /// </summary>
        string DidStorySelect(string name, Npc npc, int index, string schoolname, string placename, out bool jump, bool test = false, SecretData secret = null, string place = null)
        {
            jump = false;
            int step = 0;
            try
            {
                if (npc != null)
                {
                    npc.LuaHelper.test = test;
                    npc.LuaHelper.secret = secret;
                    npc.LuaHelper.place = place;
                }
                
                // Temp text and placeholders are reset before running, so earlier runs leave
                // nothing behind.
                GameDefine.ClearTempDesc();
                GameDefine.AddFixedStoryTempDic("[SCHOOL]", schoolname);
                GameDefine.AddFixedStoryTempDic("[PLACE]", placename);
                var story = GetStoryDef(name);
                bool ok = false;
                MapStoryDef.MapStorySelection select = null;

                step = 0;
                // 故事无选项检查
                if (story.Selections == null || story.Selections.Count == 0)
                {
                    ok = true;

                }
                else
                {
                    // index comes from the window or from TestStory and must be a valid position
                    // in Selections.
                    select = story.Selections[index];
                    // 检查条件
                    if (string.IsNullOrEmpty(select.Condition))
                    {
                        ok = true;

                    }
                    else
                    {
                        ok = (bool)LuaMgr.Instance.NpcDoLuaWithResult(npc, select.Condition);
                    }
                }

                // step records the phase reached so the error log can name it: 0 is the condition,
                // 1 the success result, 2 the failure result.
                step = 1;
                // 执行成功结果
                if (ok || test)
                {
                    // The option's own result takes precedence. The story-wide result runs only
                    // when the option has none or the story has no options.
                    if (select != null && !string.IsNullOrEmpty(select.OKResult))
                    {
                        LuaMgr.Instance.NpcDoLua(npc, select.OKResult);
                    }
                    else if (!string.IsNullOrEmpty(story.GlobleOKResult))
                    {
                        LuaMgr.Instance.NpcDoLua(npc, story.GlobleOKResult);
                    }
                }

                // In test mode both branches run, success first.
                step = 2;
                // 执行失败结果
                if (!ok || test)
                {
                    if (select != null && !string.IsNullOrEmpty(select.NOResult))
                    {
                        LuaMgr.Instance.NpcDoLua(npc, select.NOResult);
                    }
                    else if (!string.IsNullOrEmpty(story.GlobleNOResult))
                    {
                        LuaMgr.Instance.NpcDoLua(npc, story.GlobleNOResult);
                    }
                }

                // Read before the clear below empties it.
                string temp = GameDefine.TempDesc;

                GameDefine.ClearTempDesc();
                GameDefine.ClearFixedStoryTempDic();

                // jump is read before the helper flags are reset, so the next script run starts
                // clean.
                if(npc != null)
                {
                    jump = npc.LuaHelper.jump;
                    npc.LuaHelper.test = false;
                    npc.LuaHelper.secret = null;
                    npc.LuaHelper.place = null;
                    npc.LuaHelper.jump = false;
                }

                return temp;
            }
            catch (Exception ex)
            {
                string stepstr = TFMgr.Get("成功条件");
                if (step == 1)
                {
                    stepstr = TFMgr.Get("成功结果");
                }
                else if (step == 2)
                {
                    stepstr = TFMgr.Get("失败结果");
                }

                if (npc != null)
                {
                    // The error path also reads jump and resets test, secret and place.
                    jump = npc.LuaHelper.jump;
                    npc.LuaHelper.test = false;
                    npc.LuaHelper.secret = null;
                    npc.LuaHelper.place = null;
                }

                KLog.Err(string.Format(TFMgr.Get("{0}执行 选项{1} 的 {2} 结果时报错\n"), name, index, stepstr) + ex.ToString());
                GameDefine.ClearTempDesc();
                GameDefine.ClearFixedStoryTempDic();

                return null;
            }
        }

        public override void Destroy()
        {
            // Only Instance is cleared; the static caches stay for the next Init.
            Instance = null;
        }
    }
}
