/*
 * Keeps all per-NPC character state: sex, age, name parts, base attributes, skills, cultivation
 * practice, mood, relations, body, backstories, features, experiences and active modifiers. It
 * also computes the NPC's numeric properties. Property deltas are stored per name hash as
 * PropertyExData and resolved through the global PropertyMgr, with results cached in
 * TempProperties until the end of each Step. JSON serializes the opt-in fields, while GetSaveData
 * and LoadSaveData carry the rest. AfterLoad must then run, because it calls Init and rebuilds
 * modifiers and sub-systems from the data stashed by LoadSaveData. Step runs once per tick and
 * advances age, the sub-systems and the modifiers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XiaWorld;
using System.Linq;
using XLua;
using DG.Tweening;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcPropertyMgr : SLClassDataAddion<SL_NpcPropertyMgr>
    {
        /// <summary>
        /// String-keyed map kept for loading older saves; AfterLoad moves every entry into
        /// m_mapPropertyExDatas_Int under the key's GetHashCode and then empties it.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, PropertyExData> m_mapPropertyExDatas = new Dictionary<string, PropertyExData>();

        /// <summary>
        /// Property deltas keyed by name.GetHashCode(), the same key the string overloads below
        /// compute. An entry is removed whenever all its deltas are zero and it has no overwrite.
        /// </summary>
        [JsonProperty]
        private Dictionary<int, PropertyExData> m_mapPropertyExDatas_Int = new Dictionary<int, PropertyExData>();

        /// <summary>
        /// Skill types whose Exp and BaseLevel are copied from the donor in BeRobBody.
        /// </summary>
        private static List<g_emNpcSkillType> RobMoveSkill = new List<g_emNpcSkillType>
        {
            g_emNpcSkillType.Medicine,
            g_emNpcSkillType.Manual,
            g_emNpcSkillType.Fabao,
            g_emNpcSkillType.FightSkill,
            g_emNpcSkillType.Barrier,
        };

        /// <summary>
        /// Ban counter per job kind. A job counts as banned while its count is above zero, so every
        /// BanJob(job) needs a matching BanJob(job, false) before the job is allowed again.
        /// </summary>
        [JsonProperty]
        public Dictionary<g_emBehaviourWorkKind, int> BanJobMap = new Dictionary<g_emBehaviourWorkKind, int>();

        [JsonProperty]
        public NpcBaseProperty BaseData;

        [JsonProperty]
        public g_emNpcSex Sex { get; private set; }

        [JsonProperty]
        public float Age { get; set; }

        /// <summary>
        /// Owner NPC, race definition and race name; none are serialized, and Init sets them on
        /// construction and again in AfterLoad.
        /// </summary>
        public Npc me { get; private set; }
        public RaceDef racedef { get; private set; }
        public string Race { get; private set; }

        [JsonProperty]
        public string PrefixName { get; set; }

        [JsonProperty]
        public string SuffixName { get; set; }

        /// <summary>
        /// Display name is the plain concatenation of the prefix and suffix parts.
        /// </summary>
        public string Name { get { return PrefixName + SuffixName; } }

        /// <summary>
        /// Shortcut getters that read the current value of one base attribute, passing null as the
        /// second argument.
        /// </summary>
        public float Charisma { get { return this.BaseData.GetValue(g_emNpcBasePropertyType.Charisma,null); } }
        public float Intelligence { get { return this.BaseData.GetValue(g_emNpcBasePropertyType.Intelligence, null); } }
        public float Luck { get { return this.BaseData.GetValue(g_emNpcBasePropertyType.Luck, null); } }
        public float Perception { get { return this.BaseData.GetValue(g_emNpcBasePropertyType.Perception, null); } }
        public float Physique { get { return this.BaseData.GetValue(g_emNpcBasePropertyType.Physique, null); } }

        [JsonProperty]
        public NpcSkillData SkillData { get; private set; }


        [JsonProperty]
        public NpcPractice Practice { get; private set; }

        public NpcRelation RelationData { get; private set; }

        public NpcMoodMgr MoodData { get; private set; }

        public NpcBodyData BodyData { get; private set; }

        /// <summary>
        /// Slot index is the story's Grades value (see EffectStory); an empty slot is saved as ID 0
        /// and stays null on load.
        /// </summary>
        public NpcBackstoryData[] BackStory = new NpcBackstoryData[3];

        public List<NpcFeatureDef> FeatureList = new List<NpcFeatureDef>();

        /// <summary>
        /// AddModifier only adds modifiers whose def.MaxStack is above zero to this list; others
        /// get Enter and are returned but are not tracked or stepped here.
        /// </summary>
        public List<Modifier.ModifierBase> m_lisModifiers = new List<Modifier.ModifierBase>();

        public List<NpcExperienceDef> ExperienceList = new List<NpcExperienceDef>();
        public NpcPropertyMgr()
        {
        }
        /// <summary>
        /// Constructor for a freshly created NPC; Init builds new skill, base and practice objects
        /// only when the world is not loading.
        /// </summary>
        public NpcPropertyMgr(Npc npc, RaceDef race)
        {
            Init(npc, race);
        }

        /// <summary>
        /// Per-tick caches: FunctonTemp for GetBodyFunction and TempProperties for _GetProperty.
        /// Step clears both at its end, and property writes remove single keys from TempProperties.
        /// </summary>
        private Dictionary<int, float> FunctonTemp = new Dictionary<int, float>();
        private Dictionary<int, float> TempProperties = new Dictionary<int, float>();
        public bool IsJobBan(g_emBehaviourWorkKind kind)
        {
            // ContainsKey is checked first so that an unknown kind returns false instead of making
            // the indexer throw.
            return BanJobMap.ContainsKey(kind) && BanJobMap[kind] > 0;
        }

        /// <summary>
        /// Reused scratch list for Step, so that invalid modifiers are removed after the loop
        /// rather than while m_lisModifiers is being walked.
        /// </summary>
        private List<Modifier.ModifierBase> lisRemove = new List<Modifier.ModifierBase>();
        /// <summary>
        /// Makes this NPC take over another NPC's cultivation. It takes the donor's Practice object
        /// and re-binds it to this NPC, then copies Exp and BaseLevel for each RobMoveSkill type
        /// that both NPCs have. The practice is refreshed only after the skills are copied. A God
        /// or Thunder bottleneck then gets a tribulation cloud through AddJieCloud. Relations are
        /// merged last, and the disciple count is updated.
        /// </summary>
        public void BeRobBody(NpcPropertyMgr from)
        {
            me.RemoveModifier("SysGodMonsterModifier");
            Practice = from.Practice;
            Practice.Init(me, true);
            foreach (var k in RobMoveSkill)
            {
                var fromskill = from.SkillData.GetSkill(k);
                var tskill = me.PropertyMgr.SkillData.GetSkill(k);
                if (tskill != null && fromskill != null)
                {
                    tskill.Exp = fromskill.Exp;
                    tskill.BaseLevel = fromskill.BaseLevel;
                }
            }
            Practice.RefushAfterBeRobBody(true);
            if (Practice.CurNeck != null)
            {
                if (Practice.CurNeck.Kind == g_emGongBottleNeckType.God
                 || Practice.CurNeck.Kind == g_emGongBottleNeckType.Thunder)
                {
                    Practice.AddJieCloud();
                }
            }
            RelationData.BeRobBody(from.RelationData);
            SchoolMgr.Instance.AddDiscipleCount(me);
        }

        //重生
        public void Reborn(Npc from)
        {
            // The first named modifier is removed through Kill, which defers removal to Step,
            // while the second is removed immediately with Leave.
            RemoveModifier("SysGodMonsterModifier", false);
            RemoveModifier("Modifier_Sys_Magic_Prophesy", true);

            // The current practice is reset before it is replaced by the donor's, and each object
            // taken from the donor is then re-bound to this NPC through its Init or Mgr.
            Practice.Reborn(0);
            Practice = from.PropertyMgr.Practice;
            Practice.Init(me, false);
            m_mapPropertyExDatas = from.PropertyMgr.m_mapPropertyExDatas;
            m_mapPropertyExDatas_Int = from.PropertyMgr.m_mapPropertyExDatas_Int;
            this.Age = from.PropertyMgr.Age;
            SkillData = from.PropertyMgr.SkillData;
            SkillData.Init(this);
            BaseData = from.PropertyMgr.BaseData;
            BaseData.Init(me);
            BodyData = from.PropertyMgr.BodyData;
            BodyData.Mgr = this;
            MoodData.Reborn();
            RelationData.Reborn();


            // Drops every modifier: each one is unregistered and the list is cleared, without
            // calling Leave.
            RemoveAllModifier();

        }

        /// <summary>
        /// A null or empty argument keeps that name part unchanged; relations are told only about a
        /// prefix change.
        /// </summary>
        public void ChangeName(string pname, string sname)
        {
            if (!string.IsNullOrEmpty(pname))
            {
                this.PrefixName = pname;
                RelationData.ChangePName();
            }
            if (!string.IsNullOrEmpty(sname))
            {
                this.SuffixName = sname;
            }
        }


        /// <summary>
        /// Returns an empty save object when there is no owner or the NPC is in a tomb. Otherwise
        /// it saves body, mood and relations, backstories as IDs with 0 for empty slots, features
        /// and experiences by Name, and modifiers by ID.
        /// </summary>
        public override SL_NpcPropertyMgr GetSaveData()
        {
            var saveData = new SL_NpcPropertyMgr();

            if (me != null && !me.InTomb)
            {
                BodyData.GetSaveData(saveData);
                MoodData.GetSaveData(saveData);
                RelationData.GetSaveData(saveData);
                foreach (var b in BackStory)
                {
                    if (b != null)
                    {
                        saveData.BackStory.Add(b.ID);
                    }
                    else
                    {
                        saveData.BackStory.Add(0);
                    }
                }
                foreach (var k in this.FeatureList)
                {
                    saveData.Feature.Add(k.Name);
                }
                foreach (var k in this.ExperienceList)
                {
                    saveData.Experience.Add(k.Name);
                }
                foreach (var k in this.m_lisModifiers)
                {
                    saveData.Modifier.Add(k.ID);
                }
            }
            return saveData;
        }

        /// <summary>
        /// Only resolves backstory, feature and experience defs here; the data is also stashed in
        /// tempdata, because body, mood, relation and modifier restoration waits for AfterLoad,
        /// which needs the owner NPC.
        /// </summary>
        public override void LoadSaveData(SL_NpcPropertyMgr data)
        {
            this.tempdata = data;

            for (int i = 0; i < data.BackStory.Count; i++)
            {
                // ID 0 marks an empty slot, so that slot stays null.
                if (data.BackStory[i] > 0)
                {
                    this.BackStory[i] = NpcMgr.Instance.GetStory(data.BackStory[i]);
                }
            }
            foreach (var b in data.Feature)
            {
                this.FeatureList.Add(NpcMgr.Instance.FeatureMgr.GetDef(b));
            }
            if (data.Experience != null)
            {
                foreach (var b in data.Experience)
                {
                    this.ExperienceList.Add(NpcMgr.Instance.ExperienceMgr.GetDef(b));
                }
            }
            else
            {
                // Saves that have no experience list load with an empty list.
                this.ExperienceList = new List<NpcExperienceDef>();
            }
        }

        SL_NpcPropertyMgr tempdata;
        /// <summary>
        /// Second load phase and the required follow-up to LoadSaveData. Init runs while WorldMgr
        /// reports loading, so the deserialized SkillData, BaseData and Practice are kept and only
        /// re-bound. Body data is always restored. Mood, relations and modifiers are restored only
        /// for non-corpses. Each modifier ID is looked up in ModifierMgr and bound with AfterLoad,
        /// and failures are logged and skipped.
        /// </summary>
        public void AfterLoad(Npc npc, RaceDef race)
        {
            Init(npc, race);

            BodyData.AfterLoad(tempdata);

            if (!me.IsCorpse)
            {
                MoodData.AfterLoad(tempdata);
                RelationData.AfterLoad(tempdata);

                foreach (var k in tempdata.Modifier)
                {
                    var m = ModifierMgr.Instance.FindByID(k);
                    if (m != null)
                    {
                        m_lisModifiers.Add(m);
                        m.AfterLoad(this);
                    }
                    else
                    {
                        KLog.Err("Load Modifier Failed:" + k);
                    }
                }
            }
            this.tempdata = null;
            if (this.m_mapPropertyExDatas.Count > 0)
            {
                foreach (var v in this.m_mapPropertyExDatas)
                {
                    // Legacy string keys are re-keyed with GetHashCode so that GetProperty(string)
                    // finds them.
                    this.m_mapPropertyExDatas_Int[v.Key.GetHashCode()] = v.Value;
                }
                this.m_mapPropertyExDatas.Clear();
            }
        }

        XLua.LuaTable PropertyTable;

        /// <summary>
        /// Body, mood, relation and the Lua table are always created new. Skill, base and practice
        /// objects are created only outside loading, so on load the deserialized ones are kept and
        /// then initialized.
        /// </summary>
        private void Init(Npc npc, RaceDef race)
        {
            me = npc;
            this.racedef = race;
            Race = race.Name;
            BodyData = new NpcBodyData(this, race.Body);
            if (!WorldMgr.Instance.IsLoading)
            {
                SkillData = new NpcSkillData();
                BaseData = new NpcBaseProperty();
                Practice = new NpcPractice();
            }
            Practice.Init(me, false);
            BaseData.Init(me);
            SkillData.Init(this);
            MoodData = new NpcMoodMgr(this);

            RelationData = new NpcRelation(this);
            this.InitLua();

            // Sets base value 0 for type index 6 and 1 for indices 7 through 11.
            for (int i = 6; i < 12; i++)
            {
                if (i != 6)
                {
                    BaseData.SetBaseValue((g_emNpcBasePropertyType)i, 1);
                }
                else
                {
                    BaseData.SetBaseValue((g_emNpcBasePropertyType)i, 0);
                }
            }
        }

        /// <summary>
        /// Returns true only when the ban state actually flips. For example, ban twice gives count
        /// 2, and the first unban leaves count 1 and returns false. The second unban removes the
        /// entry and returns true. Only a flip is forwarded to the job engine, and only once that
        /// engine is initialized.
        /// </summary>
        public bool BanJob(g_emBehaviourWorkKind job, bool ban = true)
        {
            bool ch = false;
            if (ban)
            {
                if (BanJobMap.ContainsKey(job))
                {
                    BanJobMap[job]++;
                }
                else
                {
                    BanJobMap[job] = 1;
                    ch = true;
                }
            }
            else
            {
                BanJobMap[job]--;
                if (BanJobMap[job] == 0)
                {
                    BanJobMap.Remove(job);
                    ch = true;
                }
            }
            if (ch && me.JobEngine.Inited)
            {
                me.JobEngine.ChangeBehaviourBan(job, this.IsJobBan(job));
            }
            return ch;
        }

        /// <summary>
        /// Applies a backstory's bonuses: it stores it in the slot given by its Grades, replacing
        /// any earlier story there. Element i of BaseProperty, SkillLevel and SkillLove applies to
        /// base property or skill type i. Its non-empty feature names go through AddFeature and its
        /// checks. A null story does nothing.
        /// </summary>
        public void EffectStory(NpcBackstoryData story, bool oncreate = false)
        {
            if (story == null)
                return;
            BackStory[(int)story.Grades] = story;
            for (int i = 0; i < story.BaseProperty.Length; i++)
            {
                this.BaseData.AddAddion((g_emNpcBasePropertyType)i, story.BaseProperty[i]);
            }
            for (int i = 0; i < story.SkillLevel.Length; i++)
            {
                this.SkillData.AddSkillBaseLevel((g_emNpcSkillType)i, story.SkillLevel[i], oncreate);
            }

            for (int i = 0; i < story.SkillLove.Length; i++)
            {
                this.SkillData.AddSkillLove((g_emNpcSkillType)i, story.SkillLove[i], oncreate);
            }
            for (int i = 0; i < story.Features.Length; i++)
            {
                var name = story.Features[i];
                if (!string.IsNullOrEmpty(name))
                {
                    AddFeature(name);
                }
            }
        }

        /// <summary>
        /// Age is re-rolled only while it lies outside the race's generate range, at most 100
        /// times, after which the last roll stands. The roll is normally distributed with mean 0.37
        /// and spread 0.15 of the maximum age. For example, a max of 100 gives mean 37 and spread
        /// 15. Wisdom races also get a 10% chance of a small age from RandomRange(1, 10).
        /// </summary>
        public void RandomAgeSexAndName(g_emNpcSex sex = g_emNpcSex.None, bool randomname = true)
        {
            int v = 0;
            while ((Age < racedef.GenerateMinAge || Age > racedef.GenerateMaxAge) && v < 100)
            {
                Age = (int)GMathUtl.GetNumberInNormalDistribution(racedef.GenerateMaxAge * 0.37f, racedef.GenerateMaxAge * 0.15f);
                if (racedef.RaceType == g_emNpcRaceType.Wisdom
                    && World.RandomRate(0.1f))
                {
                    Age = World.RandomRange(1, 10);
                }
                v++;
            }
            // Subtracts a random fraction so that generated ages are not whole numbers.
            Age -= World.RandomRange(0.1f, 0.9f);
            if (sex == g_emNpcSex.None)
            {
                Sex = (g_emNpcSex)World.RandomRange(1, 3);
            }
            else
            {
                Sex = sex;
            }
            // Hair ID range depends on sex, so Sex must be set first.
            me.HairID = World.RandomRange(1, Sex == g_emNpcSex.Male ? 11 : 6);

            me.ScaleAdd = World.RandomRange(-0.1f, 0.1f);

            if (randomname)
            {
                PrefixName = NpcMgr.Instance.GetRandomPrefixName(Race, Sex);
                SuffixName = NpcMgr.Instance.GetRandomSuffixName(Race, Sex);
            }

            if (Sex == g_emNpcSex.Male && Age > 30 && World.RandomRate(0.4f))
            {
                me.HuziID = World.RandomRange(1, 6);
            }

            // Falls back to a nick built from the race's sex-specific name and display name when
            // either name part is empty.
            if (string.IsNullOrEmpty(PrefixName) ||
               string.IsNullOrEmpty(SuffixName))
            {
                me.Nick = string.Format("{0}{1}",
                    Sex == g_emNpcSex.Male ? racedef.MaleName : racedef.FemaleName, racedef.DisplayName);
            }

            // Base attributes come from the race table by sex and whole-number age, so they are
            // set after Age and Sex are final.
            var bpvs = racedef.GetBaseProperties(Sex, (int)Age);
            for (int i = 0; i < bpvs.Length; i++)
            {
                BaseData.SetBaseValue((g_emNpcBasePropertyType)i, bpvs[i]);
            }
        }

        /// <summary>
        /// Consults only the Mutex lists of features already held; the new feature's own Mutex list
        /// is not checked here.
        /// </summary>
        private bool CheckFeatureMutex(string name)
        {
            for (int i = 0; i < FeatureList.Count; i++)
            {
                var f = FeatureList[i];
                if (f.Mutex != null && f.Mutex.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the def by name and tests membership in FeatureList; null or empty names give
        /// false.
        /// </summary>
        public bool CheckFeature(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            var f = NpcMgr.Instance.FeatureMgr.GetDef(name);
            if (FeatureList.Contains(f))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs place and secret unlocks listed by each held feature, but not while a saved game is
        /// being loaded.
        /// </summary>
        public void OnPutDown()
        {
            if (!GameMain.Instance.LoadGame)
            {
                //解锁场景
                foreach (var i in FeatureList)
                {
                    if (i.PlaceUnlock != null)
                    {
                        foreach (var k in i.PlaceUnlock)
                        {
                            PlacesMgr.Instance.UnLockPlace(k, 0, true);
                        }
                    }
                    if (i.SecretUnlock != null)
                    {
                        foreach (var k in i.SecretUnlock)
                        {
                            MapStoryMgr.Instance.AddSecret(k, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores empty names and experiences already held. It attaches the experience's modifier
        /// if it has one, and raises NpcSlotChanged with the positive slot value; the name overload
        /// of RemoveExperience raises the negative value.
        /// </summary>
        public void AddExperience(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            var f = NpcMgr.Instance.ExperienceMgr.GetDef(name);
            if (ExperienceList.Contains(f))
            {
                return;
            }
            ExperienceList.Add(f);
            if (f.ModifierDef != null)
            {
                AddModifier(f);
            }

            if (f.NpcSlot != 0)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.NpcSlotChanged, me, new object[] { f.NpcSlot });
            }
        }

        public void RemoveExperience(string name)
        {
            var f = ExperienceList.Find(ff => ff.Name == name);
            if (f != null)
            {
                // The def overload removes the "_E_"-prefixed modifier at once; only this name
                // overload raises the slot event.
                RemoveExperience(f);
                if (f.NpcSlot != 0)
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.NpcSlotChanged, me, new object[] { -f.NpcSlot });
                }
            }
        }

        /// <summary>
        /// Returns false for an experience that is already held, whose non-empty Group is already
        /// held, or whose Mutex names any held experience.
        /// </summary>
        public bool CheckExperienceVaild(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            var e = NpcMgr.Instance.ExperienceMgr.GetDef(name);
            if (ExperienceList.Contains(e))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(e.Group) && ExperienceList.Find(ek => ek.Group == e.Group) != null)
            {
                return false;
            }

            if (e.Mutex != null)
            {
                foreach (var k in e.Mutex)
                {
                    if (ExperienceList.Find(ek => ek.Name == k) != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Logs and returns when the def is not held. Otherwise it removes the def and immediately
        /// removes the modifier named "_E_" plus the def name.
        /// </summary>
        public void RemoveExperience(NpcExperienceDef def)
        {
            if (!ExperienceList.Contains(def))
            {
                KLog.Err("RemoveExperience failed:" + def.Name);
                return;
            }
            ExperienceList.Remove(def);
            if (def.ModifierDef != null)
            {
                RemoveModifier(def, true);
            }
        }

        /// <summary>
        /// Checks run in order: empty name, mutex with held features, duplicate, then sex
        /// requirement (None means any sex). Only then is the feature added, its modifier attached,
        /// and the hair set to ID 8 for males or 6 for females when NoHair is set.
        /// </summary>
        public void AddFeature(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            if (CheckFeatureMutex(name))
            {
                return;
            }
            var f = NpcMgr.Instance.FeatureMgr.GetDef(name);
            if (FeatureList.Contains(f))
            {
                return;
            }
            if (f.SexNeed != g_emNpcSex.None && f.SexNeed != me.Sex)
            {
                return;
            }
            FeatureList.Add(f);
            if (f.ModifierDef != null)
            {
                this.AddModifier(f);
            }

            if (f.NoHair > 0)
            {
                if (me.Sex == g_emNpcSex.Male)
                {
                    me.HairID = 8;
                }
                else if (me.Sex == g_emNpcSex.Female)
                {
                    me.HairID = 6;
                }
            }
        }

        public void RemoveFeature(string name)
        {
            var f = FeatureList.Find(ff => ff.Name == name);
            if (f != null)
            {
                RevemoFeature(f);
            }
        }

        /// <summary>
        /// Asserts the feature is held, then removes it and immediately removes its "_F_"-prefixed
        /// modifier.
        /// </summary>
        public void RevemoFeature(NpcFeatureDef f)
        {
            GException.G_Assert(FeatureList.Contains(f));
            FeatureList.Remove(f);
            if (f.ModifierDef != null)
            {
                RemoveModifier(f, true);
            }
        }

        /// <summary>
        /// Returns the first held modifier with this def name that also passes the optional
        /// predicate, or null.
        /// </summary>
        public Modifier.ModifierBase FindModifier(string name, Func<Modifier.ModifierBase, bool> Func = null)
        {
            var ret = m_lisModifiers.Find(mb => mb.def.Name == name && (Func == null || Func(mb)));
            return ret;
        }

        /// <summary>
        /// Kill is called on each valid fight modifier; the list itself changes only later, when
        /// Step removes modifiers that are no longer valid.
        /// </summary>
        public void ClearFightModifier()
        {
            var li = m_lisModifiers.FindAll(mb => mb.FightModifier && mb.IsVaild);
            if (li != null)
            {
                foreach (var v in li)
                {
                    v.Kill();
                }
            }
        }
        /// <summary>
        /// Removes at once every valid modifier whose def has an empty FromExperience. FindAll
        /// returns a separate list, so removing from m_lisModifiers inside the loop is fine.
        /// </summary>
        public void ClearNormalModifier()
        {
            var li = m_lisModifiers.FindAll(mb => mb.IsVaild &&
            string.IsNullOrEmpty(mb.def.FromExperience) && string.IsNullOrEmpty(mb.def.FromExperience));
            if (li != null)
            {
                foreach (var v in li)
                {
                    RemoveModifier(v.ID, true);
                }
            }
        }

        /// <summary>
        /// For a non-additional Buff whose def is already active and valid, a different scale kills
        /// the old one and the new one is added. An equal scale instead adds stacks to the existing
        /// one, or only refreshes its time once m.Stack reaches MaxStack, and returns the existing
        /// one, discarding m. Otherwise m gets its scale, enters, receives stack - 1 extra stacks,
        /// and is tracked and registered only if MaxStack is above zero.
        /// </summary>
        public Modifier.ModifierBase AddModifier(Modifier.ModifierBase m, float scale = 1, bool makedesc = false, int stack = 1)
        {
            if (m == null)
                return null;
            if (!m.IsAdditional && m.def.Type == g_emModifierType.Buff)
            {
                var n = m_lisModifiers.Find(mb => mb.def == m.def && mb.IsVaild);
                if (n != null)
                {
                    if (n.Scale != scale)
                    {
                        n.Kill();
                    }
                    else
                    {
                        if (m.Stack < m.def.MaxStack)
                        {
                            n.UpdateStack(stack);
                        }
                        else
                        {
                            n.UpdateTime();
                        }
                        return n;
                    }
                }
            }
            m.Scale = scale;
            m.Enter(this, makedesc);
            if (stack > 1)
            {
                m.UpdateStack(stack - 1);
            }
            if (m.def.MaxStack > 0)
            {
                m_lisModifiers.Add(m);
                XiaWorld.ModifierMgr.Instance.RegisterModifier(m);
            }
            return m;
        }

        /// <summary>
        /// Builds a new modifier from its def name; returns null for an empty name or when
        /// ModifierMgr cannot create it.
        /// </summary>
        public Modifier.ModifierBase AddModifier(string name, float scale = 1, bool makedesc = false, int stack = 1)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Modifier.ModifierBase m = ModifierMgr.Instance.NewModifier(name);
            if (m == null)
                return null;

            return AddModifier(m, scale, makedesc, stack);
        }
        /// <summary>
        /// Feature and experience modifiers are marked IsAdditional after being added; they are
        /// later removed by name, with the "_F_" or "_E_" prefix.
        /// </summary>
        private Modifier.ModifierBase AddModifier(NpcFeatureDef f)
        {
            Modifier.ModifierBase m = ModifierMgr.Instance.NewModifier(f);
            if (m == null)
                return null;

            var ret = AddModifier(m, 1, false);
            ret.IsAdditional = true;
            return ret;
        }

        private Modifier.ModifierBase AddModifier(NpcExperienceDef e)
        {
            Modifier.ModifierBase m = ModifierMgr.Instance.NewModifier(e);
            if (m == null)
                return null;

            var ret = AddModifier(m, 1, false);
            ret.IsAdditional = true;
            return ret;
        }

        /// <summary>
        /// im false only calls Kill and leaves removal to Step; im true calls Leave and removes and
        /// unregisters the modifier now. Only the first modifier with the ID is affected.
        /// </summary>
        public void RemoveModifier(int id, bool im = false)
        {
            var m = m_lisModifiers.Find(mo => mo.ID == id);
            if (m != null)
            {
                if (!im)
                {
                    m.Kill();
                }
                else
                {
                    this.RemoveModifier(m);
                }
            }
        }

        /// <summary>
        /// Works on a copy while unregistering each modifier, then clears the list; Leave is not
        /// called on any of them.
        /// </summary>
        public void RemoveAllModifier()
        {
            if (m_lisModifiers == null || m_lisModifiers.Count == 0)
                return;
            List<Modifier.ModifierBase> temp = new List<Modifier.ModifierBase>();
            temp.AddRange(m_lisModifiers);

            foreach (var def in temp)
            {
                if (def != null)
                {
                    XiaWorld.ModifierMgr.Instance.UnRegisterModifier(def);
                }
            }
            m_lisModifiers.Clear();
            
           
        }

        /// <summary>
        /// Affects every modifier with this def name, not just the first. FindAll gives a separate
        /// list, so immediate removal inside the loop does not disturb the iteration.
        /// </summary>
        public void RemoveModifier(string name, bool im = false)
        {
            if (string.IsNullOrEmpty(name))
                return;
            var m = m_lisModifiers.FindAll(mo => mo.def.Name == name);
            if (m != null)
            {
                foreach (var i in m)
                {
                    if (!im)
                    {
                        i.Kill();
                    }
                    else
                    {
                        this.RemoveModifier(i);
                    }
                }
            }
        }

        private void RemoveModifier(NpcFeatureDef f, bool im = false)
        {
            var name = "_F_" + f.Name;
            this.RemoveModifier(name, im);
        }

        private void RemoveModifier(NpcExperienceDef f, bool im = false)
        {
            var name = "_E_" + f.Name;
            this.RemoveModifier(name, im);
        }

        /// <summary>
        /// Immediate removal: asserts membership, runs Leave, then drops the modifier from the list
        /// and from ModifierMgr.
        /// </summary>
        public void RemoveModifier(Modifier.ModifierBase m)
        {
            GException.G_Assert(m_lisModifiers.Contains(m));
            m.Leave();
            m_lisModifiers.Remove(m);
            ModifierMgr.Instance.UnRegisterModifier(m);
        }

        /// <summary>
        /// Creates a Lua table whose "self" field points at this manager; OnDestroy disposes it.
        /// </summary>
        private void InitLua()
        {
            LuaEnv luaEnv = LuaMgr.Instance.Env;
            PropertyTable = luaEnv.NewTable();
            PropertyTable.Set<string, NpcPropertyMgr>("self", this);
        }

        #region
        public void OnDestroy()
        {
            PropertyTable.Dispose();
            PropertyTable = null;
        }




        #endregion
        #region 属性方法
        /// <summary>
        /// Reads the base attribute value once per tick per type and serves repeats from
        /// FunctonTemp until Step clears it.
        /// </summary>
        public float GetBodyFunction(g_emNpcBasePropertyType type)
        {
            float ret = 0;
            if (this.FunctonTemp.TryGetValue((int)type, out ret))
            {
                return ret;
            }

            ret = this.BaseData.GetValue(type, null);
            this.FunctonTemp[(int)type] = ret;
            return ret; ;
        }


        /// <summary>
        /// Maps a race base-property kind to a property name through racedef.BaseProperties and
        /// reads that property; an unknown kind is logged and gives 0.
        /// </summary>
        public float GetBaseProperty(string name)
        {
            return GetBasePropertyImmediately(name);
        }

        public float GetProperty(int name, bool noow = false, bool noadd = false)
        {
            return _GetProperty(name, noow, noadd);
        }
        public float GetProperty(string name, bool noow = false, bool noadd = false)
        {
            return _GetProperty(name.GetHashCode(), noow, noadd);
        }

        /// <summary>
        /// The per-tick cache is used only when both flags are false. Otherwise a stored overwrite
        /// wins unless noow is set. Without one, the global PropertyMgr computes the value from the
        /// additive and percent deltas (zeroed under noadd) and the base deltas. A property with no
        /// entry gets all-zero deltas. Results are cached only while the game is running and noadd
        /// is false.
        /// </summary>
        private float _GetProperty(int name, bool noow = false, bool noadd = false)
        {
            float retv = 0;
            if (!noow && !noadd && this.TempProperties != null
               && this.TempProperties.TryGetValue(name, out retv))
            {

            }
            else
            {
                if (m_mapPropertyExDatas_Int.TryGetValue(name, out PropertyExData exdata)
                && exdata != null)
                {
                    if (exdata.ow != null && exdata.ow.HasValue && !noow)
                    {
                        retv = exdata.ow.Value;
                    }
                    else
                    {
                        retv = PropertyMgr.Instance.GetProperty(name, this.me, noadd ? 0 : exdata.addv, noadd ? 0 : exdata.addp, exdata.basev, exdata.basep);
                    }

                }
                else
                {
                    retv = PropertyMgr.Instance.GetProperty(name, this.me, 0, 0, 0, 0);
                }

                if (MainManager.Instance.Runing && !noadd)
                {
                    this.TempProperties[name] = retv;
                }
            }
            return retv;
        }

        /// <summary>
        /// Returns the stored delta entry for a property, or null when it has none.
        /// </summary>
        public PropertyExData GetGetPropertyData(string name)
        {
            return GetGetPropertyData(name.GetHashCode());
        }
        public PropertyExData GetGetPropertyData(int name)
        {
            PropertyExData ret;
            if (m_mapPropertyExDatas_Int.TryGetValue(name, out ret))
            {
                return ret;
            }
            return null;
        }
        /// <summary>
        /// Drops all deltas and any overwrite for the property in one step.
        /// </summary>
        public void CleanModifierProperty(string name)
        {
            CleanModifierProperty(name.GetHashCode());
        }
        public void CleanModifierProperty(int name)
        {
            m_mapPropertyExDatas_Int.Remove(name);
        }
        public void ModifierProperty(string name, float addv, float addp = 0, float basev = 0, float basep = 0)
        {
            ModifierProperty(name.GetHashCode(), addv, addp, basev, basep);
        }

        /// <summary>
        /// Adds to the stored deltas, creating the entry if needed, and drops the entry once every
        /// delta is zero and there is no overwrite. For example, +5 then -5 on addv with no other
        /// deltas removes it. It then invalidates the cached value, raises NpcPropertyChange with
        /// the readable name, and tells the equipment.
        /// </summary>
        public void ModifierProperty(int name, float addv, float addp = 0, float basev = 0, float basep = 0)
        {
            if (!m_mapPropertyExDatas_Int.TryGetValue(name, out var data))
            {
                data = new PropertyExData();
                m_mapPropertyExDatas_Int[name] = data;
            }
            data.addv += addv;
            data.addp += addp;
            data.basev += basev;
            data.basep += basep;

            if (data.addv == 0 && data.addp == 0 && data.ow == null && data.basev == 0 && data.basep == 0)
            {
                m_mapPropertyExDatas_Int.Remove(name);
            }

            TempProperties.Remove(name);
            var strname = PropertyMgr.Instance.HashCode2PName(name);
            EventMgr.Instance.EventTrigger<object>(g_emEvent.NpcPropertyChange, me, new object[] { strname });

            me.Equip.OnPropertyModify(name);
        }

        /// <summary>
        /// Sets a fixed value that _GetProperty returns in place of the computed one unless noow is
        /// passed; unlike ModifierProperty, it raises no change event.
        /// </summary>
        public void SetPropertyOverwrite(int name, float v)
        {
            if (!m_mapPropertyExDatas_Int.TryGetValue(name, out var data))
            {
                data = new PropertyExData();
                m_mapPropertyExDatas_Int[name] = data;
            }
            data.ow = v;
            TempProperties.Remove(name);
            if (data.addv == 0 && data.addp == 0 && data.ow == null && data.basev == 0 && data.basep == 0)
            {
                m_mapPropertyExDatas_Int.Remove(name);
            }
        }
        public void SetPropertyOverwrite(string name, float v)
        {
            SetPropertyOverwrite(name.GetHashCode(), v);
        }

        public void RemovePropertyOverwrite(string name)
        {
            RemovePropertyOverwrite(name.GetHashCode());
        }
        /// <summary>
        /// Clears the overwrite and drops the entry when no deltas remain, so a property without an
        /// entry ends up with none.
        /// </summary>
        public void RemovePropertyOverwrite(int name)
        {
            if (!m_mapPropertyExDatas_Int.TryGetValue(name, out var data))
            {
                data = new PropertyExData();
                m_mapPropertyExDatas_Int[name] = data;
            }
            data.ow = null;
            TempProperties.Remove(name);
            if (data.addv == 0 && data.addp == 0 && data.ow == null && data.basev == 0 && data.basep == 0)
            {
                m_mapPropertyExDatas_Int.Remove(name);
            }
        }

        private float GetBasePropertyImmediately(string kind)
        {
            string j = null;
            if (racedef.BaseProperties.TryGetValue(kind, out j)
            && !string.IsNullOrEmpty(j))
            {
                return GetProperty(j);
            }
            KLog.Err("Cant find BaseProperty:" + kind);
            return 0;
        }
        #endregion

        /// <summary>
        /// Zero is a no-op. Otherwise it raises MaxAge and then runs AddAge with 0 so that the
        /// dying-mood and death checks see the new limit at once.
        /// </summary>
        public void AddMaxAge(float v)
        {
            if (v == 0)
                return;
            ModifierProperty("MaxAge", v, 0);
            this.AddAge(0, true);
        }
        /// <summary>
        /// Positive steps are scaled by AgeCostSpeed when costspeed is true. Beard rolls, and the
        /// Age change event, fire only when the whole-year part of Age increases. Death checks run
        /// on every call. For example, with MaxAge 80, age 79.2 is within one year, so disciples
        /// and WorkBroken NPCs get the dying mood, and age 80 kills the body. Otherwise that mood
        /// group is removed.
        /// </summary>
        public void AddAge(float v, bool costspeed = true)
        {
            int age = (int)Age;
            if (v > 0 && costspeed)
            {
                v *= me.GetProperty("AgeCostSpeed");
            }
            Age += v;
            if ((int)Age > age)
            {
                if ((int)Age == 30 && Sex == g_emNpcSex.Male && World.RandomRate(0.4f))
                {
                    me.HuziID = World.RandomRange(1, 6);
                }
                if ((int)Age == 40 && me.HuziID == 0 && Sex == g_emNpcSex.Male && World.RandomRate(0.7f))
                {
                    me.HuziID = World.RandomRange(1, 6);
                }
                EventMgr.Instance.EventTrigger<object>(g_emEvent.NpcPropertyChange, me, new object[] { "Age" });
            }
            float MaxAge = GetProperty("MaxAge");
            if (MaxAge - Age <= 1f)
            {
                if (me.Rank == g_emNpcRank.Disciple || me.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
                {
                    me.AddMood("Iamdying", string.Empty);
                }
                if (Age >= MaxAge)
                {
                    KLog.Log(KLogLevel.Die, TFMgr.Get("阳寿已尽") + me.Name);
                    BodyData.Kill(TFMgr.Get("阳寿已尽"));
                }
            }
            else if (me.Rank == g_emNpcRank.Disciple || me.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
            {
                this.me.PropertyMgr.MoodData.RemoveMoodByGroup("Iamdying");
            }
        }

        /// <summary>
        /// Time accumulated toward the next 0.001-year age step; it is serialized so partial
        /// progress survives saving.
        /// </summary>
        [JsonProperty]
        private double Ageadd;
        /// <summary>
        /// Per-tick update. Puppets, zombies and gods do not age. Living Wisdom NPCs that are
        /// neither puppets nor zombies also step mood, relations and practice, and the body and all
        /// modifiers step every tick. Modifiers that become invalid are removed after the loop.
        /// Both property caches are cleared last, so the next tick recomputes.
        /// </summary>
        public void Step(float dt)
        {
            lisRemove.Clear();

            if (!me.IsPuppet && !me.IsZombie && !me.IsGod)
            {
                Ageadd += dt;
                // The threshold is YearLength * 600 * 0.001, one thousandth of a year. For
                // example, YearLength 4 gives 2.4, which adds 0.001 years. Resetting to 0 drops
                // any time beyond the threshold.
                if (Ageadd >= me.world.Weather.YearLength * 600 * 0.001f)
                {
                    Ageadd = 0;
                    AddAge(0.001f);
                }
            }

           

            if (me.Race.RaceType == g_emNpcRaceType.Wisdom && !me.IsDeath && !me.IsPuppet && !me.IsZombie)
            {
                MoodData.Step(dt);
                RelationData.Step(dt);
                Practice.Step(dt);

            }
            BodyData.Step(dt);
            for (int i = 0; i < m_lisModifiers.Count; i++)
            {
                this.m_lisModifiers[i].Step(dt);
                if (!this.m_lisModifiers[i].IsVaild)
                {
                    lisRemove.Add(this.m_lisModifiers[i]);
                }
            }

            for (int i = 0; i < lisRemove.Count; i++)
            {
                RemoveModifier(lisRemove[i]);
            }
            lisRemove.Clear();
            FunctonTemp.Clear();
            TempProperties.Clear();
        }

        /// <summary>
        /// Only replaces Sex; hair, beard and base attributes set earlier from the old sex are left
        /// as they are.
        /// </summary>
        public void SetSex(g_emNpcSex emNpcSex)
        {
            Sex = emNpcSex;
        }
    }
}
