/*
 * Tracks an NPC's active moods and turns them into a mood score. Each mood is indexed twice: by
 * running ID in m_mapId2Mood, and by group (def.Group, or else def.Name) in MoodList; AddMood and
 * RemoveMood keep both in step. Adding a mood adds its scaled value to m_fMoodValue, and removing
 * it subtracts the value again. Step runs once per tick with the elapsed time. It rolls random
 * moods, deepens lasting moods, expires timed ones and moves RealMoodValue toward CurMoodValue.
 * For player NPCs it also posts threshold messages and the "NegativeTime" modifier. GetSaveData
 * and AfterLoad persist this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XiaWorld
{
    public class NpcMoodMgr
    {
        /// <summary>
        /// One active mood instance. KeepTime counts seconds toward expiry, LastDeepen holds the
        /// TolSecond of the last deepen step, Stack counts deepen steps, and IsVaild turns false
        /// once removed so a second removal is ignored.
        /// </summary>
        public class NpcMood
        {
            public int ID;
            public string Group;
            public NpcMoodDef def;
            public float KeepTime;
            public float LastDeepen;
            public string ExDesc;
            public bool IsVaild = true;
            public int Stack = 1;
        }

        /// <summary>
        /// Next ID to hand out, post-incremented per added mood; it is saved and restored so new
        /// IDs do not collide with loaded ones.
        /// </summary>
        int MID = 1;
        NpcPropertyMgr Mgr;
        /// <summary>
        /// GetMoodLastF and LastRMood cache CurMoodValue so it is computed at most once per world
        /// frame.
        /// </summary>
        int GetMoodLastF = 0;

        float LastRMood = 0;

        /// <summary>
        /// Displayed mood that Step eases toward the target. It starts at 60 and is the value the
        /// thresholds of 30, 40 and 45 are tested against.
        /// </summary>
        public float RealMoodValue { get; private set; }
        public float CurMoodValue
        {
            get
            {
                var f = World.Instance.FrameCount;
                if (GetMoodLastF == f)
                    return LastRMood;
                // Target equals the base property times (1 + driver BaseMood), plus the summed
                // mood values times the amplification factor. For example, base 40, BaseMood 0,
                // m_fMoodValue 20 and factor 1 give 60.
                LastRMood = Mgr.GetProperty("BaseEmotionAddV") * (1 + GameEventMgr.Instance.GetCurDriver().BaseMood) + m_fMoodValue * Mgr.me.GetProperty("EmotionAmplificationFactor");
                GetMoodLastF = f;
                return LastRMood;
            }
        }
        /// <summary>
        /// Running sum of every applied mood contribution, before amplification.
        /// </summary>
        float m_fMoodValue;
        Dictionary<int, NpcMood> m_mapId2Mood = new Dictionary<int, NpcMood>();
        public Dictionary<string, List<NpcMood>> MoodList { get; private set; }

        /// <summary>
        /// Per def name, the running total of negative contributions: grown when a negative mood is
        /// applied, shrunk back when one is removed.
        /// </summary>
        public Dictionary<string, float> MoodValueTol = new Dictionary<string, float>();

        /// <summary>
        /// Scratch buffer, because RemoveMood edits the very group list that RemoveMoodByGroup
        /// would otherwise iterate.
        /// </summary>
        List<NpcMood> lisRemoveMood = new List<NpcMood>();

        /// <summary>
        /// Seconds accumulated since the last random-mood roll.
        /// </summary>
        float randomtime;

        public NpcMoodMgr(NpcPropertyMgr mgr)
        {
            Mgr = mgr;
            RealMoodValue = 60;
            // 60 - 40 = 20 for the starting sum.
            m_fMoodValue = RealMoodValue - 40;

            MoodList = new Dictionary<string, List<NpcMood>>();
        }
        /// <summary>
        /// Flattens every group list into one list. The MoodValueTol dictionary is handed over by
        /// reference, not copied.
        /// </summary>
        public void GetSaveData(SaveLoad.SL_NpcPropertyMgr data)
        {
            SaveLoad.SL_NpcMoodData sl = new SaveLoad.SL_NpcMoodData();
            sl.MID = MID;
            data.MoodData = sl;
            sl.RValue = RealMoodValue;
            sl.CValue = m_fMoodValue;
            foreach (var item in MoodList)
            {
                foreach (var it in item.Value)
                {
                    sl.Moods.Add(it);
                }
            }

            sl.MoodValueTol = MoodValueTol;
        }

        /// <summary>
        /// Moods are copied out first because RemoveMood deletes from m_mapId2Mood during the loop.
        /// Unlike RemoveAllMood, the mood values are not reset here.
        /// </summary>
        public void Reborn()
        {
            List<NpcMood> lis = new List<NpcMood>();
            foreach (var item in m_mapId2Mood)
            {
                lis.Add(item.Value);
            }
            foreach (var item in lis)
            {
                RemoveMood(item);
            }
        }

        /// <summary>
        /// With no saved mood data, only MoodValueTol is ensured non-null; everything else stays as
        /// constructed. Otherwise both indexes are rebuilt from the flat list, grouped by each
        /// mood's saved Group.
        /// </summary>
        public void AfterLoad(SaveLoad.SL_NpcPropertyMgr data)
        {
            var sm = data.MoodData;
            if (sm != null)
                MoodValueTol = sm.MoodValueTol;
            if (MoodValueTol == null)
                MoodValueTol = new Dictionary<string, float>();


            if (sm != null)
                MID = sm.MID;
            if (sm != null)
            {
                RealMoodValue = sm.RValue;
                m_fMoodValue = sm.CValue;
                foreach (var it in sm.Moods)
                {
                    if (!MoodList.ContainsKey(it.Group))
                        MoodList[it.Group] = new List<NpcMood>();

                    MoodList[it.Group].Add(it);
                    m_mapId2Mood[it.ID] = it;
                }
            }
        }
        /// <summary>
        /// Returns null when the NPC's GodCount is positive, when a mutex feature is present, or
        /// when a non-group mood is already at MaxStack (that copy's timer is refreshed first). A
        /// feature whose MoodBranch maps this name redirects, recursively, to the branch's New
        /// name.
        /// </summary>
        public NpcMood AddMood(string name, string ex = null)
        {
            if (Mgr.me.PropertyMgr.Practice.GodCount > 0)
                return null;

            foreach (var fea in Mgr.FeatureList)
            {
                if (fea.MoodBranch != null)
                {
                    var branch = fea.MoodBranch.Find((d) =>
                    {
                        return d.Old == name;
                    });
                    if (branch != null)
                        return AddMood(branch.New, ex);
                }
            }

            NpcMoodDef def = NpcMgr.Instance.GetMoodDef(name);
            // Any feature on the NPC whose name appears in the def's MutexFeatures blocks the mood
            // entirely.
            if (def.MutexFeatures != null && def.MutexFeatures.Count > 0 && Mgr.me.PropertyMgr.FeatureList.Exists((deff) => { return def.MutexFeatures.Contains(deff.Name); }))
            {
                return null;
            }

            string group = def.Name;
            bool isGroup = false;
            if (!string.IsNullOrEmpty(def.Group))
            {
                isGroup = true;
                group = def.Group;
            }

            List<NpcMood> lis = null;
            if (!MoodList.TryGetValue(group, out lis))
            {
                lis = new List<NpcMood>();
                MoodList[group] = lis;
            }

            // E.g. MaxStack 1 with one copy present: the copy's timer restarts and no new copy is
            // added.
            if (!isGroup && lis.Count >= def.MaxStack)
            {
                lis[0].KeepTime = 0;   //刷新持续时间
                return null;
            }

            // Within a group only one def can be active: a different def wipes the group, while
            // the same def at MaxStack returns the existing mood instead of null.
            if (isGroup && lis.Count > 0)
            {
                if (lis[0].def != def)    //情绪替换
                {
                    for (int i = lis.Count - 1; i >= 0; i--)
                    {
                        RemoveMood(lis[i]);
                    }

                    lis.Clear();
                }
                else if (lis.Count >= def.MaxStack)
                {
                    lis[0].KeepTime = 0;    //刷新持续时间
                    return lis[0];
                }
            }


            NpcMood nm = new NpcMood();
            if (def.Deepen > 0)
            {
                // Deepening moods start their interval clock at creation.
                nm.LastDeepen = World.Instance.TolSecond;
            }

            nm.def = def;
            nm.Group = group;
            nm.ExDesc = ex;
            nm.ID = MID++;
            lis.Add(nm);

            m_mapId2Mood[nm.ID] = nm;

            // Applied after the list insert, so Count - 1 equals the number of copies that were
            // already present.
            ApplyMood(def, group);

            EventMgr.Instance.EventTrigger(g_emEvent.ModifierMood, Mgr.me);

            return nm;
        }

        /// <summary>
        /// A normal apply adds def.Value * StackRatio^(copies - 1); for Value 10 and StackRatio
        /// 0.5, the third copy adds 2.5. A deepen apply adds the full Value, ignores group, and
        /// notifies player NPCs.
        /// </summary>
        private void ApplyMood(NpcMoodDef def, string group, bool Deepon = false)
        {
            float v = def.Value;
            if (!Deepon)
            {
                int eh = this.MoodList[group].Count - 1;
                v = def.Value * UnityEngine.Mathf.Pow(def.StackRatio, eh);
            }
            else
            {
                if (Mgr.me.IsPlayerThing)
                {
                    if (MessageMgr.UseOldMessage)
                        MsgMgr.Instance.AddMsg(g_emMsgType.NpcDeepen, Mgr.me, def.DisplayName);
                    else
                        MessageMgr.Instance.AddMessage(g_emMessage.NpcDeepen, new List<Thing> { Mgr.me }, def.DisplayName);
                }
            }
            m_fMoodValue += v;
            if (v < 0)
            {
                if (!MoodValueTol.ContainsKey(def.Name))
                    MoodValueTol[def.Name] = v;
                else
                    MoodValueTol[def.Name] += v;
            }
        }


        /// <summary>
        /// RemoveMood calls this after dropping the mood from its list, so Count is the number of
        /// remaining copies. With two copies of Value 10 and ratio 0.5, removing one leaves Count 1
        /// and subtracts 5. When Stack is above 1, Value * Stack is subtracted instead.
        /// </summary>
        private void UnApplyMood(NpcMoodDef def, string group, int DeepStack = 0)
        {
            float v = def.Value * DeepStack;
            if (DeepStack <= 1)
            {
                int eh = this.MoodList[group].Count;
                v = def.Value * UnityEngine.Mathf.Pow(def.StackRatio, eh);
            }

            m_fMoodValue -= v;

            // v is negative, so subtracting it moves the stored total back toward zero; names with
            // no total are skipped.
            if (v < 0 && MoodValueTol.ContainsKey(def.Name))
                MoodValueTol[def.Name] -= v;
        }

        /// <summary>
        /// An unknown group does nothing; a known group is left in MoodList as an empty list.
        /// </summary>
        public void RemoveMoodByGroup(string name)
        {
            List<NpcMood> lis = null;
            if (!MoodList.TryGetValue(name, out lis))
                return;

            lisRemoveMood.AddRange(lis);
            for (int i = 0; i < lisRemoveMood.Count; i++)
            {
                RemoveMood(lisRemoveMood[i]);
            }

            lisRemoveMood.Clear();
        }

        /// <summary>
        /// Filter t: 0 takes any mood, 1 only positive values, 2 only negative values. The
        /// enumerator is advanced a random number of steps, then scans up to Count entries,
        /// wrapping to the start. Null means no match.
        /// </summary>
        public NpcMoodDef GetRandomMood(int t = 0)
        {
            int idx = World.RandomRange(1, m_mapId2Mood.Count + 1);
            var e = m_mapId2Mood.GetEnumerator();
            for (int i = 0; i < idx; i++)
            {
                e.MoveNext();
            }

            for (int i = 0; i < m_mapId2Mood.Count; i++)
            {
                var def = e.Current.Value.def;
                if (t == 0)
                    return def;
                if (t == 1 && def.Value > 0)
                    return def;
                else if (t == 2 && def.Value < 0)
                    return def;

                if (!e.MoveNext())
                {
                    e = m_mapId2Mood.GetEnumerator();
                    e.MoveNext();
                }
            }

            return null;
        }

        /// <summary>
        /// Restarts the expiry timer of the mood with this ID; false when the ID is unknown.
        /// </summary>
        public bool UpdateMood(int id)
        {
            if (m_mapId2Mood.ContainsKey(id))
            {
                m_mapId2Mood[id].KeepTime = 0;
                return true;
            }
            return false;
        }

        public void RemoveMood(int id)
        {
            if (m_mapId2Mood.ContainsKey(id))
            {
                RemoveMood(m_mapId2Mood[id]);
            }
        }

        /// <summary>
        /// Only moods with a positive Duration are removed; lasting moods stay.
        /// </summary>
        public void RemoveTimeMood()
        {
            List<NpcMood> lis = new List<NpcMood>();
            foreach (var item in m_mapId2Mood)
            {
                if (item.Value.def.Duration > 0)
                    lis.Add(item.Value);
            }

            foreach (var item in lis)
            {
                RemoveMood(item);
            }
        }

        /// <summary>
        /// Besides removing every mood, restores the starting 60 and 20.
        /// </summary>
        public void RemoveAllMood()
        {
            List<NpcMood> lis = new List<NpcMood>();
            foreach (var item in m_mapId2Mood)
            {
                lis.Add(item.Value);
            }

            foreach (var item in lis)
            {
                RemoveMood(item);
            }

            RealMoodValue = 60;
            m_fMoodValue = RealMoodValue - 40;
        }

        /// <summary>
        /// Removed from both indexes before UnApplyMood runs, so the list count seen there excludes
        /// this mood. The ModifierMood event fires per removal.
        /// </summary>
        public void RemoveMood(NpcMood mood)
        {
            if (!mood.IsVaild)
                return;

            GException.G_Assert(MoodList.ContainsKey(mood.Group), mood.Group);
            GException.G_Assert(MoodList[mood.Group].Contains(mood), mood.ID.ToString());

            MoodList[mood.Group].Remove(mood);
            m_mapId2Mood.Remove(mood.ID);
            mood.IsVaild = false;

            UnApplyMood(mood.def, mood.Group, mood.Stack);

            EventMgr.Instance.EventTrigger(g_emEvent.ModifierMood, Mgr.me);
        }

        List<NpcMood> lisRemove = new List<NpcMood>();
        /// <summary>
        /// Skipped entirely in TeachMode.
        /// </summary>
        public void Step(float dt)
        {
            if (GameMain.Instance.TeachMode)
                return;
            randomtime += dt;
            // The timer keeps accumulating while health is not Good, so a roll happens on the
            // first tick after recovery.
            if (randomtime >= 60 && Mgr.me.HealthState == g_emNpcHealthState.Good)
            {
                randomtime = 0;
                var def = NpcMgr.Instance.GetRandomMood();
                if (def != null)
                    AddMood(def.Name);
            }

            var tol = World.Instance.TolSecond;

            bool isDeepen = false;
            foreach (var item in MoodList)
            {
                var lis = item.Value;
                for (int i = 0; i < lis.Count; i++)
                {
                    var mood = lis[i];
                    // Deepening applies only to lasting moods (Duration <= 0) with a positive
                    // interval, MaxStack <= 1 and Stack below DeeponMax. E.g. with Deepen 120,
                    // TolSecond 1000 and LastDeepen 880, one step is added.
                    if (mood.def.Duration <= 0 && mood.def.Deepen > 0 && mood.Stack < mood.def.DeeponMax)
                    {
                        if (mood.def.MaxStack <= 1)
                        {
                            if (tol - mood.LastDeepen >= mood.def.Deepen)
                            {
                                mood.LastDeepen = tol;
                                mood.Stack++;
                                ApplyMood(mood.def, null, true);
                                isDeepen = true;
                            }
                        }
                    }

                    if (mood.def.Duration <= 0)
                        continue;

                    mood.KeepTime += dt;
                    // Duration is scaled by 600, so Duration 1 expires after 600 accumulated
                    // seconds.
                    if (mood.KeepTime >= mood.def.Duration * 600)
                    {
                        lisRemove.Add(mood);
                    }
                }
            }

            // Expired moods are removed only after the scan, because RemoveMood alters the lists
            // being iterated.
            for (int i = 0; i < lisRemove.Count; i++)
            {
                var mood = lisRemove[i];
                RemoveMood(mood);
            }
            // Deepening fires one event per step, however many moods deepened.
            if(isDeepen)
                EventMgr.Instance.EventTrigger(g_emEvent.ModifierMood, Mgr.me);
            lisRemove.Clear();

            var oldMood = RealMoodValue;
            var targetMood = UnityEngine.Mathf.Clamp(CurMoodValue, 0, 200);
            // Speed is 6% of the gap per second, floored at 0.1. For target 100 and current 60
            // that is 2.4 per second, halved while sleeping or below 40.
            float v = UnityEngine.Mathf.Max(UnityEngine.Mathf.Abs(targetMood - RealMoodValue) * 0.06f, 0.1f);
            if (Mgr.me.IsSleeping || RealMoodValue < 40)      //心情低下的时候，睡眠时间心情恢复减慢
            {
                v = v / 2;
            }
            // A sleeping player-owned non-visitor only drifts upward; anyone else moves either
            // way. FLAG_NOMOOD freezes the value.
            if (!Mgr.me.IsSleeping || Mgr.me.IsVistor || !Mgr.me.IsPlayerThing || targetMood > RealMoodValue)
            {
                //NPC没有以下特征 自动改变心情
                if (!Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOMOOD))
                    RealMoodValue = UnityEngine.Mathf.MoveTowards(RealMoodValue, targetMood, v * dt);
            }

            if (!Mgr.me.IsPlayerThing)
                return;

            if (Mgr.me.IsDeath || Mgr.me.IsCorpse || Mgr.me.Rank == g_emNpcRank.Disciple)
                return;

            // Fires only on the tick the value crosses from 40 or above to below 40.
            if (RealMoodValue < 40 && oldMood >= 40)
            {
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(g_emMsgType.NpcMoodLow, Mgr.me);
                else
                    MessageMgr.Instance.AddMessage(g_emMessage.NpcMoodLow, new List<Thing> { Mgr.me });

                UILogicMgr.Instance.ShowMiniHelp((int)g_emMiniHelp.NpcMoodLow);
            }

            if (RealMoodValue > 40 && oldMood < RealMoodValue)
            {
                MessageMgr.Instance.RemoveMessage(g_emMessage.NpcMoodLow, new List<Thing> { Mgr.me });
            }

            // Below 30, unless a flag exempts the NPC, it gets the modifier, its current job is
            // interrupted and warnings are shown. Clearing needs 45, so between 30 and 45 a
            // flagged NPC stays flagged.
            if (RealMoodValue < 30 && !Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NEGATIVETIME) && !Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOTNEGATIVE) && !Mgr.me.IsVistor)   //严重抑郁
            {
                Mgr.me.AddModifier("NegativeTime");
                Mgr.me.JobEngine.InterruptJob(TFMgr.Get("怠工"));
                UILogicMgr.Instance.ShowMiniHelp((int)g_emMiniHelp.NpcMoodCors);
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(g_emMsgType.NpcMoodCritical, Mgr.me);           //严重抑郁
                else
                    MessageMgr.Instance.AddMessage(g_emMessage.NpcMoodCritical, new List<Thing> { Mgr.me });
            }

            if (RealMoodValue >= 45 && Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NEGATIVETIME))
            {
                Mgr.me.RemoveModifier("NegativeTime");
                MessageMgr.Instance.RemoveMessage(g_emMessage.NpcMoodCritical, new List<Thing> { Mgr.me });
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(g_emMsgType.NpcMoodCriticalClear, Mgr.me);
                else
                    MessageMgr.Instance.AddMessage(g_emMessage.NpcMoodCriticalClear, new List<Thing> { Mgr.me });
            }

        }

    }
}
