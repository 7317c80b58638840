/*
 * Holds the achievement definitions and each one's unlocked state, and records unlocks and
 * progress counters in GlobleDataMgr under "Achievement_ID_<id>" and "A_<kind>" keys. Init loads
 * definitions from the settings table, overlays translated names and descriptions, reads persisted
 * unlocks, and then asks Steam or Rail for theirs; the other methods rely on Init having filled
 * Achievements. AddCount raises a counter and passes the new total to CheckAchievement, which
 * unlocks every matching entry through UnLockAchievement. That method persists the unlock, shows
 * it and forwards it to the active platform.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace XiaWorld
{
    public class AchievementMgr
    {
        /// <summary>
        /// One definition row from the settings table; UnLock is the only field changed after
        /// loading.
        /// </summary>
        public class AchievementData
        {
            public int ID;
            public string Name;
            public string SteamID;//Steam对应成就的ID
            public g_emAchievementCountKind Event;
            public float fParam;//达成的数值
            public string sParam;//达成的选项  |分隔   
            public string Desc;//显示的描述  
            public string Icon;//显示的图标
            public bool UnLock;//是否取得成就
            public bool HardCore;//困难模式才触发
            public bool Hide;//是否不提示成就打开界面
        }
        public Dictionary<int, AchievementData> Achievements = new Dictionary<int, AchievementData>();
        public AchievementMgr()
        {
        }
        public void Init()
        {
            Achievements.Clear();
            String fn = GFileUtil.LocateFile("Settings/World/Achievement.txt");
            string str = GFileUtil.ReadTXT(fn.Replace("\\", "/"), true);
            var objReader = KTabReader.OpenString(str, Encoding.UTF8);
            // Data starts at row 3, so rows 1 and 2 are never read as achievements. Rows whose ID
            // is 0 or negative are skipped, and a repeated ID makes Dictionary.Add throw.
            for (int i = 3; i <= objReader.Row; i++)
            {
                int id = objReader.GetValue<int>(i, "ID");
                if (id <= 0)
                    continue;
                AchievementData achievement = new AchievementData();
                achievement.ID = id;
                achievement.Name = objReader.GetValue<string>(i, "Name");
                achievement.SteamID = objReader.GetValue<string>(i, "SteamID");
                achievement.fParam = objReader.GetValue<float>(i, "fParam");
                achievement.sParam = objReader.GetValue<string>(i, "sParam");
                achievement.Event = objReader.GetValue<g_emAchievementCountKind>(i, "Event");
                achievement.Desc = objReader.GetValue<string>(i, "Desc");
                achievement.Icon = objReader.GetValue<string>(i, "Icon");
                achievement.Hide = objReader.GetValue<int>(i, "Hide")>0;
                achievement.HardCore = objReader.GetValue<int>(i, "HardCore") > 0;
                achievement.UnLock = IsUnLockAchievement(id);
                Achievements.Add(id, achievement);
            }
            // 显示文本 替换
            var objReaderLanguage = ModsMgr.Instance.OpenTableLanguage("Settings/World/Achievement.txt");
            if (objReaderLanguage != null)
            {
                // Only IDs already loaded above are updated, and only their Name and Desc. A
                // failing row is logged with its row number and the loop moves on to the next row.
                for (int i = 3; i <= objReaderLanguage.Row; i++)
                {
                    try
                    {
                        int id = objReaderLanguage.GetValue<int>(i, "ID");
                        if (id == 0)
                            continue;
                        AchievementData achievement = null;
                        if (Achievements.TryGetValue(id, out achievement))
                        {
                            achievement.Name = objReaderLanguage.GetValue<string>(i, "Name", achievement.Name);
                            achievement.Desc = objReaderLanguage.GetValue<string>(i, "Desc", achievement.Desc);
                        }
                    }
                    catch (Exception ex)
                    {
                        KLog.Err("Settings/World/Achievement.txt\nROW:" + i + "\n" + ex.ToString());
                    }
                }
            }
            // Runs after persisted flags are read, so platform unlocks reported here are added on
            // top of the local state.
            GetAchievements();
        }
        public AchievementData GetAchievementData(int id)
        {
            AchievementData data = null;
            Achievements.TryGetValue(id, out data);
            return data;
        }
        // 成就系统的统计根据进度达成
        public void CheckAchievement(g_emAchievementCountKind kind, float fV=0, string sV = null,  bool eq=false)
        {
            // Because && binds before ||, this returns when there is no world, or when the game is
            // neither in HardCore mode nor on the test map.
            if (World.Instance == null || World.Instance.GameMode != g_emGameMode.HardCore && !GameMain.Instance.TestMap)
                return;
            List<string> ls = new List<string>();
            foreach(var pair in Achievements)
            {
                if (pair.Value.UnLock || pair.Value.Event != kind)
                    continue;
                bool cont = true;
                // A positive fParam acts as a threshold. With fParam 100, a value of 120 unlocks
                // unless eq is true, which demands exactly 100. An fParam of 0 or less skips the
                // numeric test.
                if(pair.Value.fParam>0)
                {
                    if (eq && fV != pair.Value.fParam)
                        cont = false;
                    if (fV < pair.Value.fParam)
                        cont = false;
                }
                // sParam lists accepted values separated by '|'. With "a|b", an sV of "b" passes
                // while null or "c" fails. Both tests must pass for the unlock.
                if(!string.IsNullOrEmpty(pair.Value.sParam))
                {
                    ls = new List<string>(pair.Value.sParam.Split('|'));
                    if (!ls.Contains(sV))
                        cont = false;
                }
                if (cont)
                {
                    // Entries already unlocked and entries of other kinds were skipped above, so
                    // one call can unlock several achievements of the same kind.
                    UnLockAchievement(pair.Key);
                }
            }
        }
        // 成就系统的统计累加
        public void AddCount(g_emAchievementCountKind kind, float v = 1)
        {
            if (World.Instance == null || World.Instance.GameMode != g_emGameMode.HardCore && !GameMain.Instance.TestMap)
                return;
            // With a stored total of 4 and v of 1, this saves 5 and checks achievements against 5.
            // A v of 0 returns before touching storage.
            if (v == 0)
                return;
            string str = "A_" + kind.ToString();
            float fv = GlobleDataMgr.Instance.GetFloat(str, 0);
            GlobleDataMgr.Instance.SetFloat(str, fv + v);
            CheckAchievement(kind, fv + v);
        }
        public float GetCount(g_emAchievementCountKind kind)
        {
            string str = "A_" + kind.ToString();
            return GlobleDataMgr.Instance.GetFloat(str, 0);
        }
        /// <summary>
        /// Pushes unlocks to Steam at most once per saved data. The flag is set only after the
        /// loop, and only when Steam mode is active and initialized, so any other case tries again
        /// on the next call.
        /// </summary>
        public void FixSteamAchievment()
        {
            if (GlobleDataMgr.Instance.FixSteamA)
                return;
            if(GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
            {
                foreach (var pair in Achievements)
                {
                    if (pair.Value.UnLock && !string.IsNullOrEmpty(pair.Value.SteamID))
                    {
                        SteamManager.Instance.UnlockAchievement(pair.Value.SteamID);
                    }
                }
                GlobleDataMgr.Instance.FixSteamA = true;
            }
        }
        public void UnLockAchievement(int id)
        {
            if (World.Instance == null)
                return;
            var data = GetAchievementData(id);
            // HardCore-only achievements are refused outside HardCore unless the test map is on.
            // The persisted key, not the UnLock field, decides whether the unlock already
            // happened.
            if (data.HardCore && World.Instance.GameMode != g_emGameMode.HardCore && !GameMain.Instance.TestMap)
                return;
            if(IsUnLockAchievement(id))
                return;
            var key = "Achievement_ID_" + id;
            GlobleDataMgr.Instance.SetInt(key, 1);
            Achievements[id].UnLock = true;
            Wnd_AchievementShow.AchievementShow(id);
            // Steam receives the SteamID only when one is set; Rail receives the numeric id
            // converted to a string.
            if (GameWatch.Instance.gmod == GameWatch.GMode.ST && !string.IsNullOrEmpty(data.SteamID))
            {
                // Steam系统
                if(SteamManager.Initialized)
                {
                    SteamManager.Instance.UnlockAchievement(data.SteamID);
                }
            }
            else if(GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
            {
                RailManager.Instance.UnlockAchievement(id+"");
            }
            KLog.Dbg("UnLockAchievement " + id);
        }

        public bool IsUnLockAchievement(int id)
        {
            var key = "Achievement_ID_" + id;
            // Only a stored value of exactly 1 counts as unlocked; a missing key reads as 0.
            return GlobleDataMgr.Instance.GetInt(key, 0) == 1;
        }
        public void ClearAll()
        {
            // Removes the counter for each kind from _CountBegin up to but not including
            // _CountEnd, then every unlock key. It then saves and reruns Init to rebuild the table
            // from settings.
            for (var t = g_emAchievementCountKind._CountBegin; t < g_emAchievementCountKind._CountEnd; t++)
            {
                string str = "A_" + t.ToString();
                GlobleDataMgr.Instance.DeleteKey(str);
            }
            foreach (var pair in Achievements)
            {
                var key = "Achievement_ID_" + pair.Key;
                GlobleDataMgr.Instance.DeleteKey(key);
            }
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG && SteamManager.Initialized)
            {
                
                SteamManager.Instance.CleanAllAchievement();
            }
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
            {
                
            }
            GlobleDataMgr.SaveData();
            Init();
        }
        public void OnAchievementPlayerAchievementReceived(rail.RAILEventID id, rail.EventBase data)
        {
            // A failed result leaves the table untouched. A successful one overwrites every
            // entry's UnLock with Rail's answer, so entries Rail reports as not achieved become
            // locked in memory.
            if (data.result != rail.RailResult.kSuccess)
            {
                return;
            }
            
            foreach(var pair in Achievements)
            {
                pair.Value.UnLock = RailManager.Instance.CheckAchievement(pair.Key.ToString());
            }
        }
        public void GetAchievements()
        {
            //获取一次成就
            if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
            {
                foreach (var pair in Achievements)
                {
                    if (SteamManager.Instance.GetAchievement(pair.Value.SteamID))
                    {
                        pair.Value.UnLock = true;
                    }
                }
            }
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
            {
                RailManager.Instance.RegisterCallback(rail.RAILEventID.kRailEventAchievementPlayerAchievementReceived, OnAchievementPlayerAchievementReceived);
                RailManager.Instance.UpdateAchievement();
            }
        }
    }
}
