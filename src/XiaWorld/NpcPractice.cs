/*
 * Holds one NPC's cultivation state and drives it: progress through the stages of its GongDef,
 * bottleneck ("neck") checks and breakthroughs, tribulation clouds, the skill tree paid for with
 * TreeExp, learned esoterica, and master and apprentice links. Init must run first to bind the
 * owning Npc, because nearly every member reads it through me. Progress comes in through
 * DoPractice or AddResource and reaches AddPractice. AddPractice raises StageValue, stops at the
 * next neck by setting TouchNeck, and calls UpgradeStage once a stage is full. Step runs the
 * touched neck's countdown and starts the breakthrough, and TryBrokenNeck, BrokenNeck and
 * BrokenNeckFailed settle it. Only members marked JsonProperty are saved, so the stage-sum table,
 * the cached master and the owner are rebuilt or rebound after load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XLua;
using Newtonsoft.Json;


namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcPractice
    {
        #region Data

        /// <summary>
        /// Index into Gong.Stages; -1 means no stage has been entered, which LogicStage,
        /// GongStateLevel and CurStage all read as no cultivation yet. ChangeGong resets it to -1
        /// and UpgradeStage then steps it to 0.
        /// </summary>
        [JsonProperty]
        private int StageIndex = -1;
        /// <summary>
        /// Index of the last neck reached in the current stage, -1 before the first one.
        /// AddPractice raises it on reaching a neck, UpgradeStage and ChangeGong reset it, and
        /// BrokenNeckFailed can step it back.
        /// </summary>
        [JsonProperty]
        public int NeckIndex = -1;

        /// <summary>
        /// Backing field without its own JsonProperty; the Gong property carries the attribute, so
        /// the definition is saved through it.
        /// </summary>
        private GongDef _Gong;

        [JsonProperty]
        public float ZhuJiValue { get; private set; }
        [JsonProperty]
        public int MasterID = 0;
        [JsonProperty]
        public List<int> ApprenticeList;
        [JsonProperty]
        public List<string> EsotericaList;
        [JsonProperty]
        public int ShieldID;
        [JsonProperty]
        public float StoryBroken;
        [JsonProperty]
        public int JieCloudID;//劫数云
        /// <summary>
        /// Band (0, 1 or 2) last applied by AddZhuJi, kept so the band's modifiers are swapped only
        /// when the band changes.
        /// </summary>
        [JsonProperty]
        private int ZhujiLevel = 0;

        [JsonProperty]
        public GongDef Gong
        {
            get { return _Gong; }
            // Any new GongDef drops the cached stage-sum table, so PrevTotalStageValue rebuilds it
            // from the new stage list.
            private set
            {
                _Gong = value;
                _aryPreTotalStageValue = null;
            }
        }

        [JsonProperty]
        public float StageValue { get; private set; }
        [JsonProperty]
        public float StageValueP { get; private set; }
        [JsonProperty]
        public bool TouchNeck { get; private set; }
        [JsonProperty]
        public int NeckTryCount { get; private set; }
        [JsonProperty]
        public g_emPracticeBehaviourKind BehaviourKind { get; private set; }
        [JsonProperty]
        public float GoldLing { get; set; }
        [JsonProperty]
        public float UnderstandV { get; private set; }
        [JsonProperty]
        public float ExperiencV { get; private set; }
        [JsonProperty]
        public g_emPracticeBehaviourKind PracticeMode { get; private set; }
        [JsonProperty]
        public float GodPenalty;//天劫惩罚
        [JsonProperty]
        public int GodCount;//渡劫次数
        [JsonProperty]
        public g_emElementKind GodElement;
        /// <summary>
        /// Buffer for AddPractice: small amounts are summed here and reach StageValue only once
        /// their total is at least 0.1 in size.
        /// </summary>
        [JsonProperty]
        private float addptemp = 0;
        /// <summary>
        /// Buffer for the pause of the neck clock in Step: dt is summed here and moved into
        /// TimeEnterNeck in chunks of at least 0.1.
        /// </summary>
        [JsonProperty]
        private float addNeckTtemp = 0;
        [JsonProperty]
        public int MasterRank { get; private set; }
        [JsonProperty]
        public string MasterFlag { get; private set; }
        [JsonProperty]
        public int GoldLevel { get; private set; }
        /// <summary>
        /// World time taken as the start of the current neck. The countdown is NeckCountdown minus
        /// the time elapsed since this value, so moving it forward holds the countdown still.
        /// </summary>
        [JsonProperty]
        public float TimeEnterNeck { get; private set; }
        [JsonProperty]
        public int EsotercaCount { get; private set; }
        [JsonProperty]
        public float TreeExp { get; private set; }
        /// <summary>
        /// While positive, Potential returns this value instead of PotentialBase plus the property
        /// bonus.
        /// </summary>
        [JsonProperty]
        private float m_Potential = 0;
        /// <summary>
        /// Frozen base potential: Up2Disciple stores the computed value here, and from then on
        /// PotentialBase no longer follows age or attributes.
        /// </summary>
        [JsonProperty]
        private float m_PotentialBase = 0;
        [JsonProperty]
        public float TreeExp_TotalAdd { get; private set; }
        [JsonProperty]
        public int DaoHang { get; private set; }
        [JsonProperty]
        public List<string> DanFormulas = new List<string>();
        [JsonProperty]
        public List<string> Magics = new List<string>();
        [JsonProperty]
        public List<string> Spells = new List<string>();
        [JsonProperty]
        public List<string> LearnedTree = new List<string>();
        [JsonProperty]
        public float AccumulativeLing;

        /// <summary>
        /// Scratch sum of the five base attributes, written by PotentialBase each time it computes.
        /// </summary>
        private float FiveBaseTol;

        /// <summary>
        /// Cache for the Master property, resolved from MasterID on first use and not saved.
        /// </summary>
        private Npc _Master;
        /// <summary>
        /// Owning NPC, set by Init and not saved.
        /// </summary>
        private Npc me;


        /// <summary>
        /// Skills checked by CheckTreeActive; each counts as buyable only while its level is below
        /// 20.
        /// </summary>
        private List<g_emNpcSkillType> AddSkills = new List<g_emNpcSkillType>
        {
            g_emNpcSkillType.Medicine, g_emNpcSkillType.Manual,
            g_emNpcSkillType.Fabao, g_emNpcSkillType.FightSkill, g_emNpcSkillType.Barrier
        };

        /// <summary>
        /// Cached result of CheckTreeActive; RefuseTreeActive recomputes it.
        /// </summary>
        public bool TreeActived { get; private set; }

        #endregion



        #region Method

        public Npc Master
        {
            get
            {
                // A MasterID of 0 means this NPC has no master.
                if (MasterID == 0)
                    return null;
                // The lookup runs once and is cached; it may find nothing, which leaves null.
                if (_Master == null)
                    _Master = ThingMgr.Instance.FindThingByID(MasterID) as Npc;
                // A master who is no longer a disciple is dropped for good: the getter clears
                // MasterID as a side effect.
                if (_Master != null && !_Master.IsDisciple)
                {
                    MasterID = 0;
                    _Master = null;
                }
                return _Master;
            }
        }
        
        public int LogicStage
        {
            get
            {
                // With no gong or no stage entered, the level reads as 0.
                if (Gong == null || StageIndex == -1)
                    return 0;
                // An index past the end of the stage list, as after the GongDef's stage list got
                // shorter, is clamped to the last stage and the clamp is written back.
                if (StageIndex >= Gong.Stages.Count)
                    StageIndex = Gong.Stages.Count - 1;
                return Gong.Stages[StageIndex].Level;
            }
        }

        /// <summary>
        /// Sum of Value over all stages before the current one, taken from a prefix table built on
        /// first use. With stage values 100, 200 and 300 the table is 0, 100, 300, so at StageIndex
        /// 2 this returns 300.
        /// </summary>
        private int PrevTotalStageValue
        {
            get
            {
                if (Gong == null || StageIndex == -1)
                    return 0;
                if (_aryPreTotalStageValue == null)
                {
                    List<GongStage> stages = Gong.Stages;
                    int cnt = stages.Count;
                    _aryPreTotalStageValue = new int[cnt];
                    int total = 0;
                    for (int i = 0; i < cnt; i++)
                    {
                        _aryPreTotalStageValue[i] = total;
                        total += stages[i].Value;
                    }
                }
                return _aryPreTotalStageValue[StageIndex];
            }
        }
        /// <summary>
        /// Progress across the whole gong: with the table above, StageIndex 2 and StageValue 50
        /// give 350.
        /// </summary>
        public float TotalStageValue
        {
            get
            {
                return PrevTotalStageValue + StageValue;
            }
        }

        /// <summary>
        /// Logic level plus the fraction of the current stage already done: level 3 at 40 percent
        /// reads 3.4.
        /// </summary>
        public float LogicStageP
        {
            get
            {
                return LogicStage + StageValueP;
            }
        }

        /// <summary>
        /// Prefix sums for PrevTotalStageValue; null until first use and cleared whenever Gong is
        /// set.
        /// </summary>
        private int[] _aryPreTotalStageValue;

        /// <summary>
        /// Sets the gong, fills TreeExp with a large amount, and clears DaoHang and the learned
        /// tree units; skills, Magics and EsotericaList are left as they are.
        /// </summary>
        public void TEST_ResetTree(string gong)
        {
            Gong = PracticeMgr.Instance.GetGongDef(gong);
            TreeExp = 9999999f;
            DaoHang = 0;
            LearnedTree.Clear();
        }

        /// <summary>
        /// Cuts the master and apprentice links on both sides and dismisses any tribulation cloud;
        /// stage progress and learned content stay as they are.
        /// </summary>
        public void Reborn(float TreeExpPercent = 0)
        {
            MasterID = 0;
            _Master = null;
            // Each apprentice's cached master is cleared as well, so its Master getter cannot
            // return this NPC again.
            if (ApprenticeList != null)
            {
                foreach (int apprenticeID in ApprenticeList)
                {
                    Npc apprentice = ThingMgr.Instance.FindThingByID(apprenticeID) as Npc;
                    if (apprentice != null)
                    {
                        apprentice.PropertyMgr.Practice.MasterID = 0;
                        apprentice.PropertyMgr.Practice._Master = null;
                    }
                }
            }

            KillCloud();
        }

        /// <summary>
        /// 检查是否有天劫
        /// </summary>
        public bool HaveCloud()
        {
            // True when the neck being worked on or the next one is a God or Thunder kind; CurNeck
            // is null unless TouchNeck is set.
            GongStageNeck curNeck = CurNeck;
            GongStageNeck nextNeck = NextNeck;
            return (curNeck != null && (curNeck.Kind == g_emGongBottleNeckType.God || curNeck.Kind == g_emGongBottleNeckType.Thunder)) || (nextNeck != null && (nextNeck.Kind == g_emGongBottleNeckType.God || nextNeck.Kind == g_emGongBottleNeckType.Thunder));
        }

        /// <summary>
        /// DaoHang plus the AbilityLvAddV property. By default the sum is floored at 0, while nomax
        /// lets a negative bonus push it below zero: DaoHang 5 with a bonus of -8 gives 0, or -3
        /// with nomax.
        /// </summary>
        public int GetDaoHang(bool nomax = false)
        {
            if (nomax)
                return DaoHang + (int)me.GetProperty("AbilityLvAddV");
            return (int)Math.Max(0, DaoHang + me.GetProperty("AbilityLvAddV"));
        }

        public bool CanBeTeach(string name)
        {
            // The esoterica counts as known when it is listed directly or when a learned tree unit
            // grants it.
            if (EsotericaList != null && EsotericaList.Contains(name))
                return false;
            foreach (string treename in LearnedTree)
            {
                NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(treename);
                if (def != null && def.Esoterica == name)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks in order: not already known, the esoterica and its template exist, a teacher can
        /// pass it on, TreeExp suffices, the realm level is high enough, nothing mutually exclusive
        /// is known, and every prerequisite is known. The first failure returns false.
        /// </summary>
        public bool CheckCanLearnEsoteric(string name, Npc master = null)
        {
            if (!CanBeTeach(name))
                return false;
            EsotericaData esoteric = EsotericaMgr.Instance.GetSysEsoterica(name);
            if (esoteric == null)
                return false;
            EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(esoteric.TID);
            if (def == null)
                return false;
            // Templates with Hide 2 can't be passed on by a teacher; they are only open when no
            // master is given.
            if (master != null && def.Hide == 2)
                return false;

            // Teaching cuts the TreeExp cost to 75 percent, or to 50 percent when the teacher is
            // this NPC's own master: a base cost of 1200 becomes 900 or 600.
            float partp = 0.75f;
            if (master != null && MasterID == master.ID)
                partp = 0.5f;
            // Reads Gong.ElementKind, so the NPC must already have a gong.
            float needexp = GetTreeExpNeed(esoteric.GetRealDifficulty(Gong.ElementKind)) * partp;

            if (needexp > TreeExp)
                return false;

            if (esoteric.GLevel > GongStateLevel)
                return false;

            if (def.Mutex != null)
            {
                foreach (string ms in def.Mutex)
                {
                    if (CheckIsLearnedEsoteric(ms))
                        return false;
                }
            }

            if (def.PreNeed != null)
            {
                foreach (string ps in def.PreNeed)
                {
                    if (!CheckIsLearnedEsoteric(ps))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Practice cost per step. After the golden core (GoldLevel above 0) it is a flat 0.005;
        /// before it, 0.005 is scaled by the table entry for the current DingLu level.
        /// </summary>
        public float GetPracticeCost()
        {
            if (GoldLevel > 0)
                return 0.005f;
            else
                return 0.005f * GameDefine.DingLu2PracticeCost[GetDingLuLevel()];
        }

        /// <summary>
        /// Maps how full the accumulated ling is, as a share of GetMaxAccumulativeLing, to a level
        /// through the DingLuLevel table.
        /// </summary>
        public int GetDingLuLevel()
        {
            return GameDefine.GetValueByMap<int>(GameDefine.DingLuLevel, AccumulativeLing / GetMaxAccumulativeLing());
        }

        /// <summary>
        /// 500 per point of PotentialBase plus a property bonus: PotentialBase 6 with no bonus
        /// gives 3000.
        /// </summary>
        public float GetMaxAccumulativeLing()
        {
            return 500 * PotentialBase + me.GetProperty("MaxAccumulativeLingAddV");
        }

        /// <summary>
        /// Text twin of CheckCanLearnEsoteric: instead of stopping at the first failure it appends
        /// one localized line for each unmet condition. Missing data or a Hide 2 template under a
        /// teacher ends the text early. When every check passes nothing is appended and the result
        /// stays null.
        /// </summary>
        public string GetCheckCanLearnEsotericString(string name, Npc master = null)
        {
            string str = null;
            if (!CanBeTeach(name))
                str += String.Format(TFMgr.Get("已领悟\n"));
            EsotericaData esoteric = EsotericaMgr.Instance.GetSysEsoterica(name);
            if (esoteric == null)
            {
                str += String.Format(TFMgr.Get("秘籍异常\n"));
                return str;
            }
            EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(esoteric.TID);
            if (def == null)
            {
                str += String.Format(TFMgr.Get("秘籍异常\n"));
                return str;
            }
            if (master != null && def.Hide == 2)
            {
                str += String.Format(TFMgr.Get("自行领悟，不可传授。\n"));
                return str;
            }
            float partp = 0.75f;
            if (master != null && MasterID == master.ID)
                partp = 0.5f;

            float needexp = GetTreeExpNeed(esoteric.GetRealDifficulty(Gong.ElementKind)) * partp;

            if (needexp > TreeExp)
                str += String.Format(TFMgr.Get("参悟不足({0}/{1})\n"), needexp, TreeExp);

            if (esoteric.GLevel > GongStateLevel)
                str += String.Format(TFMgr.Get("境界不够({0}/{1})\n"), GameDefine.GongStageLevelTxt[GongStateLevel], GameDefine.GongStageLevelTxt[esoteric.GLevel]);

            if (def.Mutex != null)
            {
                foreach (string ms in def.Mutex)
                {
                    if (CheckIsLearnedEsoteric(ms))
                        str += String.Format(TFMgr.Get("不能共存：{0}\n"), EsotericaMgr.Instance.GetEsotericaTemplate(ms).DisplayName);
                }
            }

            if (def.PreNeed != null)
            {
                foreach (string ps in def.PreNeed)
                {
                    if (!CheckIsLearnedEsoteric(ps))
                        str += String.Format(TFMgr.Get("前置条件：{0}\n"), EsotericaMgr.Instance.GetEsotericaTemplate(ps).DisplayName);
                }
            }
            return str;
        }

        /// <summary>
        /// Unlike LearnedEsoterical, this also searches the learned tree units for one whose
        /// definition grants the esoterica.
        /// </summary>
        public bool CheckIsLearnedEsoteric(string name)
        {
            if (EsotericaList != null)
            {
                bool sys = EsotericaList.Contains(name);
                if (sys)
                    return true;
            }

            if (LearnedTree != null)
            {
                foreach (string treename in LearnedTree)
                {
                    NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(treename);
                    if (def != null && def.Esoterica == name)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When EsotericaList has entries, 60 percent of the time a random entry is returned.
        /// Otherwise one random tree unit is picked and its esoterica is returned only if that
        /// unit's Level is not 0. The result can be null even when something is known.
        /// </summary>
        public string RandomLearnedEsoteric()
        {
            if (EsotericaList != null && EsotericaList.Count > 0 && World.RandomRate(0.6f))
                return EsotericaList[World.RandomRange(0, EsotericaList.Count)];

            if (LearnedTree != null && LearnedTree.Count > 0)
            {
                NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(LearnedTree[World.RandomRange(0, LearnedTree.Count)]);
                if (def != null && def.Level != 0)
                    return def.Esoterica;
            }
            return null;
        }

        /// <summary>
        /// Gains are scaled by the mind-state table and the IntelligenceSkillEXPConstant property
        /// unless immediate is set, while losses apply as given so costs stay exact. Only gains add
        /// to TreeExp_TotalAdd, TreeExp is floored at 0, and the scaled amount is returned.
        /// </summary>
        public float AddTreeExp(float v, bool immediate = false)
        {
            if (v > 0 && !immediate)
                v *= GameDefine.MindState2TreeExp[me.Needs.GetNeedLevel(g_emNeedType.MindState)] * me.GetProperty("IntelligenceSkillEXPConstant");

            if (v > 0)
                TreeExp_TotalAdd += v;
            TreeExp += v;
            if (TreeExp < 0)
                TreeExp = 0;

            // Tutorial step for the player's own NPC once TreeExp reaches 2000.
            if (World.Instance.NewBee && me.IsPlayerThing && !me.IsVistor && (TreeExp >= 2000))
            {
                TeachMgr.Instance.FinishTask(22);
            }

            return v;
        }

        /// <summary>
        /// TreeExp cost for a difficulty: dif × (400 + 2 × DaoHang²), raised by the current
        /// driver's TreeExpAddtion. With dif 2, DaoHang 10 and no addition: 2 × (400 + 200) = 1200.
        /// Every purchase raises DaoHang, so later purchases cost more.
        /// </summary>
        public float GetTreeExpNeed(int dif)
        {
            int daoHang = GetDaoHang();
            return 1f * dif * (400 + 2 * (daoHang * daoHang)) * (1f + GameEventMgr.Instance.GetCurDriver().TreeExpAddtion);
        }

        /// <summary>
        /// Pays the unit's TreeExp cost times expp (0 makes it free) and raises DaoHang by the
        /// esoterica's real difficulty unless dontAddDaoHang is set. It then records the unit,
        /// completes its esoterica and raises the property-change event. Gong must be set.
        /// </summary>
        public void LearnTreeNode(NpcSkillTreeDef def, float expp = 1, bool msg = true, bool dontAddDaoHang = false)
        {
            AddTreeExp(-GetTreeExpNeed(def) * expp);

            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoterica);
            
            if (!dontAddDaoHang)
                DaoHang += esoterica.GetRealDifficulty(Gong.ElementKind);
            LearnedTree.Add(def.Name);

            EsotericaMgr.Instance.EsotericaFinish(me, def.Esoterica, msg, true);

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPropertyChange, me);
        }

        /// <summary>
        /// Draws only from EsotericaList; unlike RandomLearnedEsoteric, tree units are not
        /// considered. Null when the list is empty.
        /// </summary>
        public string GetRandomLearnedEsoterica()
        {
            if (EsotericaList == null || EsotericaList.Count == 0)
                return null;

            return EsotericaList[World.RandomRange(0, EsotericaList.Count)];
        }

        /// <summary>
        /// Buys one base level of a skill. Difficulty is ceil((level + 1) / 5), so level 7 gives 2
        /// and levels 5 to 9 share one price. A skill with love 1 costs 71 percent and one with
        /// love 2 costs 33 percent. expfix scales the final cost and 0 makes it free, but DaoHang
        /// still rises by the difficulty.
        /// </summary>
        public void LearnTreeSkillNode(g_emNpcSkillType skill, float expfix = 1)
        {
            int level = me.PropertyMgr.SkillData.GetSkillLevel(skill);
            int difficultly = Mathf.CeilToInt((level + 1) / 5f);
            float lastExp = GetTreeExpNeed(difficultly);
            
            int love = me.PropertyMgr.SkillData.GetSkillLove(skill);
            if (love == 1)
                lastExp *= 0.71f;
            if (love == 2)
                lastExp *= 0.33f;

            AddTreeExp(-lastExp * expfix);

            DaoHang += difficultly;
            me.PropertyMgr.SkillData.AddSkillBaseLevel(skill, 1, false);
            // The achievement only counts the player's own disciples.
            if (me.IsDisciple && me.IsPlayerThing && !me.IsVistor)
            {
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.DSkillLevel, me.PropertyMgr.SkillData.GetSkillLevel(skill), skill.ToString(), false);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPropertyChange, me);
        }

        public void LearnTreeEquptNode(ItemThing item)
        {
            LearnEsoterica(item);
        }

        /// <summary>
        /// A unit that grants no esoterica costs nothing; otherwise the esoterica's real difficulty
        /// for this gong's element sets the price.
        /// </summary>
        public float GetTreeExpNeed(NpcSkillTreeDef def)
        {
            if (String.IsNullOrEmpty(def.Esoterica))
                return 0;

            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoterica);

            return GetTreeExpNeed(esoterica.GetRealDifficulty(Gong.ElementKind));
        }

        public bool IsLearnedTreeUnit(string name)
        {
            return LearnedTree.Contains(name);
        }

        /// <summary>
        /// Skill pool for the free points in RandomTree; each point picks one entry uniformly.
        /// </summary>
        private static g_emNpcSkillType[] UpdateSill = new g_emNpcSkillType[]
        {
            g_emNpcSkillType.Fabao, g_emNpcSkillType.FightSkill, g_emNpcSkillType.Barrier, g_emNpcSkillType.Medicine, g_emNpcSkillType.Manual
        };

        /// <summary>
        /// Gives an NPC a plausible history in one call. If skill is set, it grants a random number
        /// of free skill levels from the range for its realm. It then counts the tree units whose
        /// esoterica fits the realm and learns a random number of learnable ones for free. Last, an
        /// NPC close to its age limit usually has that limit raised.
        /// </summary>
        public void RandomTree(bool skill = true, string gongname = null)
        {
            if (skill)
            {
                g_emGongStageLevel gl = GongStateLevel;
                if (gl > 0)
                {
                    int[] levelPoint = GameDefine.StageLevel2RandomSkillPoint[(int)gl];
                    // The row for the realm holds the lower and upper bound for the number of free
                    // skill points.
                    int rp = World.RandomRange(levelPoint[0], levelPoint[1]);
                    if (rp > 0)
                    {
                        while (rp > 0)
                        {
                            rp--;
                            LearnTreeSkillNode(UpdateSill[World.RandomRange(0, UpdateSill.Length)], 0);
                        }
                    }
                }
            }
            // Another gong's tree can be used. Its esoterica are then learned through
            // LearnEsotericaEx instead of as tree units of the current gong.
            gongname = gongname == null ? Gong.Name : gongname;
            List<string> keys = PracticeMgr.Instance.SkillTree.GetGongTree(gongname);
            int count = 0;

            foreach (string name in keys)
            {
                NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
                if (!String.IsNullOrEmpty(def.Esoterica))
                {
                    EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoterica);
                    if (esoterica.GLevel <= GongStateLevel)
                        count++;
                }
            }

            // Keeps between a third of the eligible count and all of it: with 9 eligible units the
            // range runs from 3 to 10 before the cast to int.
            count = (int)World.RandomRange((float)count / 3, count + 1);
            for (int i = 0; i < count; i++)
            {
                string name = GetRandomTreeLearnAble(gongname);
                // Stops early once no unit is learnable any more.
                if (String.IsNullOrEmpty(name))
                    return;
                if (gongname == Gong.Name)
                {
                    LearnTreeNode(PracticeMgr.Instance.SkillTree.GetDef(name), 0, true);
                }
                else
                {
                    NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
                    LearnEsotericaEx(def.Esoterica, 0, false);
                }
            }

            float MaxAge = me.MaxAge;
            // With 99 percent chance, an NPC within a year of its limit has the limit raised to
            // Age + 2: Age 79.5 with MaxAge 80 adds 1.5.
            if (me.Age >= MaxAge - 1 && World.RandomRate(0.99f))
                me.AddMaxAge(me.Age + 2 - MaxAge);
        }

        /// <summary>
        /// Starts ws steps into the list, with ws from 1 to Count, then walks Count entries,
        /// wrapping to the start, and returns the first unit that CheckTreeUnitCanLearn accepts
        /// with add set, so TreeExp is not required. Null if no unit qualifies.
        /// </summary>
        private string GetRandomTreeLearnAble(string gongname = null)
        {
            gongname = gongname == null ? Gong.Name : gongname;
            List<string> keys = PracticeMgr.Instance.SkillTree.GetGongTree(gongname);
            // List<T>.Enumerator is a struct, so wrapping is done by assigning a fresh enumerator
            // and not by resetting this one.
            List<string>.Enumerator it = keys.GetEnumerator();
            int ws = World.RandomRange(1, keys.Count + 1);
            for (int i = 0; i < ws; i++)
                it.MoveNext();

            for (int i = 0; i < keys.Count; i++)
            {
                string name = it.Current;
                if (CheckTreeUnitCanLearn(name, true) > 0)
                    return name;
                if (!it.MoveNext())
                {
                    it = keys.GetEnumerator();
                    it.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Display text for CheckTreeUnitCanLearn. A dead NPC gets a single localized message;
        /// otherwise one line is appended per unmet condition, and an empty string means nothing is
        /// missing.
        /// </summary>
        public string GetTreeUnitCanLearnString(string name)
        {
            string str = string.Empty;
            if (me.IsDeath || me.IsCorpse)
            {
                str = TFMgr.Get("角色已死亡");
                return str;
            }
            NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);

            if (def.MutexUnit != null)
            {
                foreach (string ms in def.MutexUnit)
                {
                    if (IsLearnedTreeUnit(ms))
                        str += string.Format(TFMgr.Get("\n不能共存：{0}"), PracticeMgr.Instance.SkillTree.GetDef(ms).DisplayName);
                }
            }

            if (!String.IsNullOrEmpty(def.FiveBase))
            {
                // Needs are compared with the five base properties in enum order, index i taken as
                // a g_emNpcBasePropertyType.
                int[] fb = def.GetFiveBaseNeed();
                for (int i = 0; i < fb.Length; i++)
                {
                    float p = me.PropertyMgr.BaseData.GetValue((g_emNpcBasePropertyType)i);
                    if (p < fb[i])
                        str += String.Format("\n{0}：{1:F0}/{2:F0}", GameDefine.GetBasePropertyName((g_emNpcBasePropertyType)i), p, fb[i]);
                }
            }
            if (def.GoldLevel != 0 && GoldLevel > def.GoldLevel)
                str += String.Format(TFMgr.Get("\n金丹品级不够：{0}品"), GameUlt.Num2Chinese(def.GoldLevel));
            if (me.MaxLing < def.LingMax)
                str += String.Format(TFMgr.Get("\n灵气最大值不够：{0:F0}/{1:F0}"), me.MaxLing, def.LingMax);
            if (GodCount < def.GodCount)
                str += String.Format(TFMgr.Get("\n天劫洗礼次数不够：{0:N0}/{1:N0}"), GodCount, def.GodCount);
            if (TreeExp < GetTreeExpNeed(def))
                str += String.Format(TFMgr.Get("\n参悟不足：{0:F0}/{1:F0}"), GetTreeExpNeed(def), TreeExp);
            if (def.DaoHang != 0 && DaoHang < def.DaoHang)
                str += String.Format(TFMgr.Get("\n道行不够：{0}"), def.DaoHang);

            // The required realm is the higher of the unit's Level and its esoterica's GLevel.
            g_emGongStageLevel esoLevel = def.Level;

            if (!String.IsNullOrEmpty(def.Esoterica))
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoterica);
                if (!CheckDaoHang(esoterica.GetRealDifficulty(Gong.ElementKind)))
                    str += String.Format(TFMgr.Get("\n已达到道行上限"));
                EsotericaDef etmp = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                if (etmp.PreNeed != null)
                {
                    foreach (string ps in etmp.PreNeed)
                    {
                        if (!CheckIsLearnedEsoteric(ps))
                            str += String.Format(TFMgr.Get("\n前置条件：{0}"), EsotericaMgr.Instance.GetEsotericaTemplate(ps).DisplayName);
                    }
                }
                if (etmp.Mutex != null)
                {
                    foreach (string ms in etmp.Mutex)
                    {
                        if (CheckIsLearnedEsoteric(ms))
                            str += String.Format(TFMgr.Get("\n不能共存：{0}"), EsotericaMgr.Instance.GetEsotericaTemplate(ms).DisplayName);
                    }
                }
                if (esoterica.GLevel > esoLevel)
                    esoLevel = esoterica.GLevel;
            }

            if (GongStateLevel < esoLevel)
                str += String.Format(TFMgr.Get("\n境界不够：{0}"), GameDefine.GongStageLevelTxt[esoLevel]);


            if (def.PreUnit != null)
            {
                foreach (string pu in def.PreUnit)
                {
                    if (!IsLearnedTreeUnit(pu))
                        str += string.Format(TFMgr.Get("\n前置条件：{0}"), PracticeMgr.Instance.SkillTree.GetDef(pu).DisplayName);
                }
            }

            if (def.Skills != null)
            {
                foreach (ModifierSkillData msd in def.Skills)
                {
                    if (me.PropertyMgr.SkillData.GetSkillLevel(msd.Name) < msd.Level)
                        str += string.Format(TFMgr.Get("\n{0}等级：{1}/{2}"), GameDefine.GetSkillName(msd.Name, me.IsDisciple), me.PropertyMgr.SkillData.GetSkillLevel(msd.Name), msd.Level);
                }
            }
            return str;
        }

        /// <summary>
        /// A player NPC's tree counts as active when something could be bought now: a listed skill
        /// below 20 whose next level is affordable, an equipped esoterica item within budget and
        /// realm, or a learnable unit of its gong tree. Dead, non-player and visiting NPCs are
        /// never active.
        /// </summary>
        private bool CheckTreeActive()
        {
            if (me.IsDeath || me.IsCorpse)
                return false;
            if (!me.IsPlayerThing || me.IsVistor)
                return false;
            foreach (g_emNpcSkillType st in AddSkills)
            {
                int level = me.PropertyMgr.SkillData.GetSkillLevel(st);
                if (level >= 20)
                    continue;
                float need = GetTreeExpNeed(Mathf.CeilToInt((level + 1) / 5f));
                if (need <= TreeExp)
                    return true;
            }

            g_emGongStageLevel mgs = GongStateLevel;
            // Walks every equipment slot from Tool1 up to Count and looks only at esoterica items.
            for (g_emEquipType emType = g_emEquipType.Tool1; emType < g_emEquipType.Count; emType++)
            {
                ItemThing es = me.GetEquip(emType);
                if (es == null || !es.IsEsoterica)
                    continue;
                EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(es.EsotericaID);
                float need = GetTreeExpNeed(esoterica.GetRealDifficulty(Gong.ElementKind));

                if (need <= TreeExp && mgs >= esoterica.GLevel)
                    return true;
            }

            List<string> keys = PracticeMgr.Instance.SkillTree.GetGongTree(Gong.Name);
            if (keys != null)
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    if (CheckTreeUnitCanLearn(keys[i], false) > 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputes TreeActived and raises EsotericaChanged only when the value actually changed.
        /// </summary>
        public void RefuseTreeActive()
        {
            bool old = TreeActived;
            TreeActived = CheckTreeActive();
            if (old != TreeActived)
                EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.EsotericaChanged, me);
        }

        /// <summary>
        /// Returns 1 when the unit can be learned now, 0 when it is already learned, and otherwise
        /// the negative code of the first failed check, so the order of checks decides which code
        /// is reported. With add set the TreeExp check is skipped, which lets RandomTree pick units
        /// the NPC could not afford.
        /// </summary>
        public int CheckTreeUnitCanLearn(string name, bool add = false)
        {
            if (me.IsDeath || me.IsCorpse)
                return -9;

            if (IsLearnedTreeUnit(name))
                return 0;

            NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
            // Units that grant no esoterica are not learnable through this path.
            if (String.IsNullOrEmpty(def.Esoterica))
                return -11;

            if (GongStateLevel < def.Level)
                return -1;

            if (!add && TreeExp < GetTreeExpNeed(def))
                return -8;
            if (def.GoldLevel != 0 && GoldLevel > def.GoldLevel)
                return -6;
            if (me.MaxLing < def.LingMax)
                return -5;
            if (GodCount < def.GodCount)
                return -7;
            if (DaoHang < def.DaoHang)
                return -11;

            if (!String.IsNullOrEmpty(def.Esoterica))
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoterica);
                if (esoterica.GLevel > GongStateLevel)
                    return -1;

                if (!CheckDaoHang(esoterica.Difficulty))
                    return -10;

                EsotericaDef etmp = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                if (etmp.PreNeed != null)
                {
                    foreach (string ps in etmp.PreNeed)
                    {
                        if (!CheckIsLearnedEsoteric(ps))
                            return -12;
                    }
                }
                if (etmp.Mutex != null)
                {
                    foreach (string ms in etmp.Mutex)
                    {
                        if (CheckIsLearnedEsoteric(ms))
                            return -13;
                    }
                }
            }

            if (!String.IsNullOrEmpty(def.FiveBase))
            {
                int[] fb = def.GetFiveBaseNeed();
                for (int i = 0; i < fb.Length; i++)
                {
                    float p = me.PropertyMgr.BaseData.GetValue((g_emNpcBasePropertyType)i);
                    if (p < fb[i])
                        return -9;
                }
            }

            if (def.MutexUnit != null)
            {
                foreach (string ms in def.MutexUnit)
                {
                    if (IsLearnedTreeUnit(ms))
                        return -2;
                }
            }

            if (def.PreUnit != null)
            {
                foreach (string pu in def.PreUnit)
                {
                    if (!IsLearnedTreeUnit(pu))
                        return -3;
                }
            }

            if (def.Skills != null)
            {
                foreach (ModifierSkillData msd in def.Skills)
                {
                    if (me.PropertyMgr.SkillData.GetSkillLevel(msd.Name) < msd.Level)
                        return -4;
                }
            }
            return 1;
        }


        /// <summary>
        /// Direct EsotericaList membership only; learned tree units are not counted.
        /// </summary>
        public bool LearnedEsoterical(string id)
        {
            if (EsotericaList == null)
                return false;
            return EsotericaList.Contains(id);
        }

        /// <summary>
        /// Realm level: None without a gong or stage, God2 once a God tribulation has been passed
        /// (GodCount above 0), otherwise mapped from LogicStage.
        /// </summary>
        public g_emGongStageLevel GongStateLevel
        {
            get
            {
                if (Gong == null || StageIndex == -1)
                    return g_emGongStageLevel.None;
                if (GodCount > 0)
                    return g_emGongStageLevel.God2;
                return GameDefine.GetGongStageLevel(LogicStage);
            }
        }

        public bool CheckMagic(string name)
        {
            return Magics.Contains(name);
        }

        /// <summary>
        /// Repeats are ignored; the help popup appears only the first time, and only for the
        /// player's own NPC.
        /// </summary>
        public void AddMagic(string name)
        {
            if (!Magics.Contains(name))
            {
                Magics.Add(name);
                if (me.IsPlayerThing && !me.IsVistor)
                {
                    UILogicMgr.Instance.ShowMiniHelp(35, true);
                }
            }
        }

        /// <summary>
        /// Stored penalty plus the GodPenaltyAddV property.
        /// </summary>
        public float GetPenalty()
        {
            return GodPenalty + me.GetProperty("GodPenaltyAddV");
        }

        public void AddPenalty(float v)
        {
            GodPenalty += v;
        }

        /// <summary>
        /// Factor that DoPractice applies for the master. It is 1 unless the master exists, is
        /// alive, is not a puppet or zombie, and is at least as far along: a higher logic stage, or
        /// the same one with a StageValue that is not lower. Such a master gives 1.5 with the same
        /// GongDef object, else 1.2.
        /// </summary>
        public float GetMasterEffect()
        {
            Npc master = Master;
            if (master == null || master.IsDeath || master.IsCorpse || master.IsPuppet || master.IsZombie)
                return 1;
            if (master.PropertyMgr.Practice.LogicStage < LogicStage)
                return 1;
            if (master.PropertyMgr.Practice.LogicStage == LogicStage && master.PropertyMgr.Practice.StageValue < StageValue)
                return 1;
            if (master.PropertyMgr.Practice.Gong == Gong)
                return 1.5f;
            else
                return 1.2f;
        }

        /// <summary>
        /// Adds a formula only once; returns true only when it was new.
        /// </summary>
        public bool LearnDanFormulas(string name)
        {
            if (!DanFormulas.Contains(name))
            {
                DanFormulas.Add(name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as LearnDanFormulas, for spells.
        /// </summary>
        public bool LearnSpell(string name)
        {
            if (!Spells.Contains(name))
            {
                Spells.Add(name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null before the first stage or without a gong.
        /// </summary>
        public GongStage CurStage
        {
            get
            {
                if (Gong == null || StageIndex < 0)
                    return null;
                return Gong.Stages[StageIndex];
            }
        }

        /// <summary>
        /// The cap comes straight from the MaxAbilityLv property.
        /// </summary>
        public float GetDaoHangMax()
        {
            return me.GetProperty("MaxAbilityLv");
        }

        public bool CheckDaoHang(float v)
        {
            return true;
           
        }

        /// <summary>
        /// If the esoterica belongs to a unit of the current gong's tree, learning goes through
        /// LearnTreeNode and ends there, and nothing happens when that unit is already known.
        /// Otherwise the esoterica is completed directly, its cost times expp is paid, DaoHang
        /// rises by its real difficulty unless suppressed, and it is added to EsotericaList.
        /// </summary>
        public void LearnEsotericaEx(string id, float expp = 1, bool msg = true, bool dontAddDaoHang = false)
        {
            if (!CanBeTeach(id))
                return;
            List<string> keys = PracticeMgr.Instance.SkillTree.GetGongTree(Gong.Name);
            if (keys != null)
            {
                foreach (string name in keys)
                {
                    NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
                    if (def.Esoterica == id)
                    {
                        if (!IsLearnedTreeUnit(name))
                            LearnTreeNode(def, expp, msg, dontAddDaoHang);
                        return;
                    }
                }
            }
            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(id);
            EsotericaMgr.Instance.EsotericaFinish(me, id, msg, true);
            float needexp = GetTreeExpNeed(esoterica.GetRealDifficulty(Gong.ElementKind)) * expp;

            AddTreeExp(-needexp);

            if (!dontAddDaoHang)
                DaoHang += esoterica.GetRealDifficulty(Gong.ElementKind);

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPropertyChange, me);

            me.PropertyMgr.Practice.AddEsotericaList(id);
        }

        /// <summary>
        /// Adds an id only once and creates the list if needed; EsotercaCount only counts templates
        /// whose Hide is 0 or less.
        /// </summary>
        public void AddEsotericaList(string id)
        {
            if (EsotericaList == null)
                EsotericaList = new List<string>();
            if (!EsotericaList.Contains(id))
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(id);
                EsotericaDef etd = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                if (etd.Hide <= 0)
                    EsotercaCount++;
                EsotericaList.Add(id);
            }
        }

        /// <summary>
        /// Adds study progress to the esoterica item in the Esoterica slot, and returns true at
        /// once when that slot is empty. With a teacher, the teacher must reach the esoterica's
        /// realm level. Exp is then scaled by the teacher's Intelligence × 0.25, and by 2.4 more if
        /// the item is bound to that teacher: exp 10 with Intelligence 8 gives 20, or 48 when
        /// bound.
        /// </summary>
        public bool AddEsotericaExp(float exp, Npc npc = null, g_emEsotericaType type = g_emEsotericaType.None)
        {
            ItemThing es = me.Equip.GetEquip(g_emEquipType.Esoterica);
            if (es == null)
                return true;
            EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(es.EsotericaID);
            EsotericaDef etd = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);

            if (npc != null)
            {
                if (npc.PropertyMgr.Practice.GongStateLevel < esoterica.GLevel)
                    return false;
                exp = exp * npc.PropertyMgr.Intelligence * 0.25f;
                if (es.Bind2Npc == npc.ID)
                    exp *= 2.4f;
            }

            // NpcLearnIt turns this step into the NPC's progress figure. Reaching the esoterica's
            // Exp completes it, consumes the item and switches Skill mode back to None.
            exp = esoterica.NpcLearnIt(me.ID, exp);
            if (exp >= esoterica.Exp)
            {

                if (npc != null && npc.IsPlayerThing && !npc.IsVistor)
                {
                    GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Esoterica_Count, 1);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Esoterica, 1);
                }

                EsotericaMgr.Instance.EsotericaFinish(me, es.EsotericaID, true, true);
                AddEsotericaList(es.EsotericaID);

                me.Equip.UnEquipItem(g_emEquipType.Esoterica, false);
                me.Bag.RemoveItem(es);
                ThingMgr.Instance.RemoveThing(es);

                MsgMgr.Instance.AddMsg(20, me);

                if (me.PropertyMgr.Practice.PracticeMode == g_emPracticeBehaviourKind.Skill)
                    me.PropertyMgr.Practice.ChangeMode(g_emPracticeBehaviourKind.None);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Learns at once from an item, paying the normal TreeExp cost through LearnEsotericaEx,
        /// then takes the item out of equipment, bag and world.
        /// </summary>
        public void LearnEsoterica(ItemThing mjitem)
        {
            EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(mjitem.EsotericaID);
            EsotericaDef etd = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);

            if (me.IsPlayerThing && !me.IsVistor)
            {
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Esoterica_Count, 1);
                GameWatch.Instance.BuryingPoint(BuryingPointType.Esoterica, 1);
            }

            LearnEsotericaEx(mjitem.EsotericaID);
            
            me.Equip.UnEquipItem(mjitem);
            me.Bag.RemoveItem(mjitem);
            ThingMgr.Instance.RemoveThing(mjitem);
        }

        /// <summary>
        /// Re-applies the lasting effects of past progress to the current body. Rewards of every
        /// neck already passed are granted again without messages, and every known esoterica, from
        /// the tree or the list, is completed again quietly.
        /// </summary>
        public void RefushAfterBeRobBody(bool rob = false)
        {
            GongStage curStage = CurStage;
            GongStageNeck curNeck = CurNeck;

            for (int sindex = 0; sindex <= StageIndex; sindex++)
            {
                GongStage stage = Gong.Stages[sindex];
                // In the current stage only necks up to NeckIndex count, and a neck still being
                // worked on (TouchNeck) is skipped because it has not been broken.
                if (curStage == stage && stage.Necks != null)
                {
                    for (int nindex = 0; nindex <= NeckIndex; nindex++)
                    {
                        GongStageNeck neck = stage.Necks[nindex];
                        if (TouchNeck && neck == curNeck)
                            continue;
                        GetBronkenNeckRewards(neck, false);
                    }
                }
                else if (stage.Necks != null)
                {
                    foreach (GongStageNeck neck in stage.Necks)
                        GetBronkenNeckRewards(neck, false);
                }
            }

            if (LearnedTree != null)
            {
                foreach (string unit in LearnedTree)
                {
                    NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(unit);
                    if (def != null && !String.IsNullOrEmpty(def.Esoterica))
                        EsotericaMgr.Instance.EsotericaFinish(me, def.Esoterica, false, false);
                }
            }

            if (EsotericaList != null)
            {
                foreach (string esoterica in EsotericaList)
                    EsotericaMgr.Instance.EsotericaFinish(me, esoterica, false, false);
            }

            // A cloud is kept only while the current neck is a God or Thunder one; otherwise it is
            // dismissed.
            if (JieCloudID != 0)
            {
                if (curNeck == null || (curNeck.Kind != g_emGongBottleNeckType.God && curNeck.Kind != g_emGongBottleNeckType.Thunder))
                {
                    FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                    if (jieCloud != null)
                        jieCloud.CloudKillSelf();
                    JieCloudID = 0;
                }
            }

            // With rob set and a cloud still recorded, a new cloud is created for this body and
            // its ID replaces the old one.
            if (rob && JieCloudID != 0)
            {
                AddJieCloud();
            }
        }
        #endregion

        #region 瓶颈

        /// <summary>
        /// Null at the last stage or without a gong; at StageIndex -1 this is the first stage.
        /// </summary>
        public GongStage NextStage
        {
            get
            {
                if (Gong == null)
                    return null;
                if (StageIndex == (Gong.Stages.Count - 1))
                    return null;
                return Gong.Stages[StageIndex + 1];
            }
        }

        /// <summary>
        /// Non-null only while TouchNeck is true; it is necks[NeckIndex] of the current stage.
        /// </summary>
        public GongStageNeck CurNeck
        {
            get
            {
                if (Gong == null || NeckIndex < 0)
                    return null;
                if (!TouchNeck)
                    return null;
                List<GongStageNeck> necks = Gong.Stages[StageIndex].Necks;
                if (NeckIndex >= necks.Count)
                    return null;
                return necks[NeckIndex];
            }
        }

        /// <summary>
        /// The neck after NeckIndex in the current stage, or null once the last one has been
        /// reached: with two necks and NeckIndex -1 this is necks[0].
        /// </summary>
        public GongStageNeck NextNeck
        {
            get
            {
                if (Gong == null)
                    return null;
                List<GongStageNeck> necks = Gong.Stages[StageIndex].Necks;
                if (NeckIndex >= necks.Count - 1)
                    return null;
                return necks[NeckIndex + 1];
            }
        }

        /// <summary>
        /// Same 25000 threshold that AddZhuJi uses as its cap.
        /// </summary>
        public bool IsZhuJi
        {
            get
            {
                return ZhuJiValue >= 25000f;
            }
        }

        /// <summary>
        /// A positive m_Potential takes precedence; otherwise the base value plus the
        /// PotentialOfBasepracticeAddValue property.
        /// </summary>
        public float Potential
        {
            get
            {
                if (m_Potential > 0)
                {
                    return m_Potential;
                }

                return PotentialBase + me.GetProperty("PotentialOfBasepracticeAddValue");
            }
        }

        /// <summary>
        /// Until Up2Disciple freezes m_PotentialBase this follows the NPC: 60 / Age plus a tenth of
        /// the five base attributes. Age 20 with attributes summing to 30 gives 3 + 3 = 6.
        /// </summary>
        public float PotentialBase
        {
            get
            {
                if (m_PotentialBase > 0)
                { 
                    return m_PotentialBase;
                }

                FiveBaseTol = me.PropertyMgr.Perception + me.PropertyMgr.Physique + me.PropertyMgr.Charisma + me.PropertyMgr.Intelligence + me.PropertyMgr.Luck;
                return 60 / me.Age + (FiveBaseTol / 10);
            }
        }
        #endregion

        /// <summary>
        /// Binds the owning NPC and must run before other calls, after a load as well. While
        /// loading, the stage value and its percentage are reconciled, and an NPC sitting at a neck
        /// is pinned to that neck's point.
        /// </summary>
        public void Init(Npc n, bool resetmaster = false)
        {
            me = n;
            if (LearnedTree == null)
                LearnedTree = new List<string>();
            if (WorldMgr.Instance.IsLoading && Gong != null)
            {
                if (CurStage != null)
                {
                    // For saves with LoadVersion up to this threshold the percentage is derived
                    // from the stored value. Above it, the value is rebuilt from the percentage,
                    // so relative progress survives a changed stage Value.
                    if (GameWatch.Instance.LoadVersion <= 0.9419f)
                        StageValueP = StageValue / CurStage.Value;
                    else
                        StageValue = StageValueP * CurStage.Value;
                }
                GongStageNeck neck = CurNeck;
                if (neck != null && TouchNeck)
                {
                    // Location is a fraction of the stage: Location 0.5 in a stage of Value 1000
                    // pins StageValue at 500.
                    StageValue = neck.Location * CurStage.Value;
                }
            }

            // Points every apprentice's MasterID at this NPC's current ID and clears their cached
            // master.
            if (resetmaster && ApprenticeList != null)
            {
                foreach (int apprenticeID in ApprenticeList)
                {
                    Npc apprentice = ThingMgr.Instance.FindThingByID(apprenticeID) as Npc;
                    if (apprentice != null)
                    {
                        apprentice.PropertyMgr.Practice.MasterID = me.ID;
                        apprentice.PropertyMgr.Practice._Master = null;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when JieCloudID is 0; otherwise dismisses the cloud if it still exists and
        /// forgets its ID.
        /// </summary>
        public void KillCloud()
        {
            if (JieCloudID != 0)
            {
                FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                if (jieCloud != null)
                    jieCloud.CloudKillSelf();
                JieCloudID = 0;
            }
        }

        /// <summary>
        /// Seconds left at the current neck, floored at 0, or -1 when not at a neck or when the
        /// neck has no countdown.
        /// </summary>
        public float GetNeckCountdown()
        {
            if (TouchNeck)
            {
                GongStageNeck neck = CurNeck;
                if (neck.NeckCountdown > 0)
                {
                    return Mathf.Max(0, neck.NeckCountdown + me.GetProperty("NeckCountdownAddV") - (World.Instance.TolSecond - TimeEnterNeck));
                }
            }
            return -1;
        }

        /// <summary>
        /// Countdown seen on the previous Step, used to detect crossing the 600 mark; not saved, so
        /// it starts at 0 after a load.
        /// </summary>
        private float old_t = 0;

        /// <summary>
        /// Per-frame update that runs the countdown of a touched neck and starts the breakthrough
        /// when it runs out.
        /// </summary>
        public void Step(float dt)
        {
            if (me.IsDeath || me.IsCorpse || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
                return;
            // While the NPC can't act, or has GodCount above 0 and the FLAG_PRACTIVING flag,
            // TimeEnterNeck moves forward with time, which holds the countdown still.
            if ((!me.CanDoAction || (GodCount > 0 && me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING))))
            {
                addNeckTtemp += dt;
                if (addNeckTtemp >= 0.1f)
                {
                    TimeEnterNeck += addNeckTtemp;
                    addNeckTtemp = 0;
                }
            }

            if (TouchNeck)
            {
                if (!me.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
                {
                    GongStageNeck neck = CurNeck;
                    if (neck != null && neck.NeckCountdown > 0)
                    {
                        // nt is the total countdown including its property bonus; countdown is the
                        // time left.
                        float nt = neck.NeckCountdown + me.GetProperty("NeckCountdownAddV");
                        float countdown = nt - (World.Instance.TolSecond - TimeEnterNeck);
                        FabaoBase jieCloud = null;
                        if (JieCloudID != 0)
                        {
                            jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID); 
                            if (jieCloud != null)
                            {
                                // In the last 600 seconds the cloud's progress rises linearly from
                                // 0 to 1: with nt 3000 and 300 left, 300/600 gives 0.5. A
                                // countdown shorter than 600 uses nt as the span instead.
                                if (countdown < 600f)
                                {
                                    jieCloud.SetJieCloudProgress(Mathf.Lerp(1, 0, countdown / Mathf.Min(600f, nt)));
                                }
                                else
                                {
                                    jieCloud.SetJieCloudProgress(0);
                                }
                            }
                            else
                            {
                                // The cloud no longer exists, so its ID is forgotten.
                                JieCloudID = 0;
                            }
                        }
                        // Fires once, on the step where the countdown goes from 600 or more to 600
                        // or less.
                        if (countdown <= 600 && old_t >= 600 && !MessageMgr.UseOldMessage)
                        {
                            MessageMgr.Instance.AddMessage(36, new List<Thing> { me });
                        }
                        if (countdown <= 0)
                        {
                            if (!me.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
                            {
                                // An NPC able to act starts a JobBrokenNeck job on its own tile;
                                // one that can't act begins the breakthrough directly.
                                if (me.CanDoAction)
                                {
                                    Thing brokenAt = me.map.Things.GetThingAtGrid(me.Key, g_emThingType.Building);

                                    Command cmd = me.AddCommand("BrokenNeck", me.Key, brokenAt);

                                    JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd);
                                    me.JobEngine.BeginJob(job);
                                    if (MessageMgr.UseOldMessage)
                                    {
                                        MsgMgr.Instance.AddMsg(21, me, null, 0, true);
                                    }
                                    else
                                    {
                                        MessageMgr.Instance.AddMessage(37, new List<Thing> { me });
                                    }

                                    EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
                                }
                                else
                                {
                                    BeginBroken();
                                }
                            }
                        }
                        old_t = countdown;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a tribulation cloud fabao with a very large MaxLing and records its ID. Its
        /// element comes from ReverseElementContraryMap for the gong's element, overridden by
        /// GodElement when that is set.
        /// </summary>
        public void AddJieCloud()
        {
            if (me.IsDeath || me.IsCorpse)
                return;

            ItemThing item = ItemRandomMachine.CreateJieCloud();
            item.Fabao.SetProperty(g_emFaBaoP.MaxLing, 9999999f);

            g_emElementKind kind = g_emElementKind.None;
            if (Gong.ElementKind != 0)
                kind = (g_emElementKind)GameDefine.ReverseElementContraryMap[(int)Gong.ElementKind];
            if (GodElement != 0)
                kind = GodElement;

            item.SetElementKind(kind);
            FabaoBase foabo = FightMgr.Instance.FabaoMgr.CreateJieCloud(item, me);
            JieCloudID = foabo.ID;
        }

        public bool IsWaitReceive()
        {
            return me.HasSpecialFlag(g_emNpcSpecailFlag.WaitReceive);
        }

        /// <summary>
        /// Withdraws a pending apprenticeship: it finds the master's ReceiveApprentice command that
        /// names this NPC, finishes it, and clears the master link. Nothing happens if the master
        /// is missing, dead or invalid.
        /// </summary>
        public void CancelApprentice()
        {
            if (Master == null || Master.IsDeath || !Master.IsValid)
                return;
            List<Command> cmds = Master.CheckCommand("ReceiveApprentice");
            if (cmds == null)
                return;
            Command cmd = cmds.Find((Command c) =>
            {
                CommandReceiveApprentice cra = c as CommandReceiveApprentice;
                return cra != null && cra.NpcID == me.ID;
            });
            if (cmd != null)
                cmd.FinishCommand(true, false);
            MasterID = 0;
            _Master = null;
        }

        public void SetBehavourKind(g_emPracticeBehaviourKind k)
        {
            BehaviourKind = k;
        }

        /// <summary>
        /// Routes a resource gain. Reaching 500 Understand breaks the current neck at once, and
        /// Stage goes through AddPractice so necks and stage ups are handled.
        /// </summary>
        public void AddResource(g_emPracticeResourceType t, float v)
        {
            switch (t)
            {
                case g_emPracticeResourceType.Ling: me.AddLing(v); break;
                case g_emPracticeResourceType.Age: me.AddMaxAge(v); break;
                case g_emPracticeResourceType.Experience: ExperiencV += v; break;
                case g_emPracticeResourceType.Understand:
                    {
                        UnderstandV += v;
                        if (UnderstandV >= 500f)
                            BrokenNeck();
                    }
                    break;
                case g_emPracticeResourceType.Stage: AddPractice(v); break;
                default: GException.G_Assert(false); break;
            }
        }

        /// <summary>
        /// Age passes only when the remaining lifespan is strictly greater than v; the other
        /// resources pass at v or more.
        /// </summary>
        public bool CheckResource(g_emPracticeResourceType t, float v)
        {
            switch (t)
            {
                case g_emPracticeResourceType.Ling: return me.LingV >= v;
                case g_emPracticeResourceType.Age: return (me.MaxAge - me.Age) > v;
                case g_emPracticeResourceType.Experience: return ExperiencV >= v;
                case g_emPracticeResourceType.Understand: return UnderstandV >= v;
                case g_emPracticeResourceType.Stage: return StageValue >= v;
                default: GException.G_Assert(false); break;
            }
            return false;
        }

        private void CostResource(g_emPracticeResourceType t, float v)
        {
            switch (t)
            {
                case g_emPracticeResourceType.Ling: me.AddLing(-v); break;
                case g_emPracticeResourceType.Age: me.AddMaxAge(-v); break;
                case g_emPracticeResourceType.Experience: ExperiencV -= v; break;
                case g_emPracticeResourceType.Understand: UnderstandV -= v; break;
                // Stage is reduced through SetStageValue, so it floors at 0 and StageValueP stays
                // in step.
                case g_emPracticeResourceType.Stage: SetStageValue(StageValue - v); break;
                default: GException.G_Assert(false); break;
            }
        }

        /// <summary>
        /// Pays the current neck's resource costs and one of each listed item from the bag without
        /// checking first; CheckNeckCondition is the check.
        /// </summary>
        public void BrokenNeckCost()
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
                return;
            if (neck.ResourceCost != null)
            {
                foreach (GongStageNeck.BottleNeckCost cost in neck.ResourceCost)
                {
                    CostResource(cost.kind, cost.value);
                }
            }
            if (neck.ItemCost != null)
            {
                foreach (ItemCostData data in neck.ItemCost)
                {
                    me.Bag.CostItem(data.name, 1, data.tag, data.minlevel, data.maxlevel);
                }
            }
        }

        /// <summary>
        /// False without a current neck. Every resource must suffice, and every item must be in the
        /// bag or be found on the map by FindItems.
        /// </summary>
        public bool CheckNeckCondition()
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
                return false;
            if (neck.ResourceCost != null)
            {
                foreach (GongStageNeck.BottleNeckCost cost in neck.ResourceCost)
                {
                    if (!CheckResource(cost.kind, cost.value))
                        return false;
                }
            }

            if (neck.ItemCost != null)
            {
                foreach (ItemCostData data in neck.ItemCost)
                {
                    int index;
                    var item = me.Bag.FindItem(data.name, 1, out index, false, data.tag, data.minlevel, data.maxlevel);
                    if (item != null)
                        continue;
                    List<ItemThing> its = me.map.Things.FindItems(me, 9999, data.count, data.name, 0, data.tag, data.minlevel, data.maxlevel);
                    if (its == null)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With a master, marks this NPC as waiting, queues a ReceiveApprentice command on the
        /// master and records MasterID, plus the gong when one is named. Without a master, the NPC
        /// becomes the root of a new line, gets the gong and starts the feeling job.
        /// </summary>
        public void PreApprentice(string gongname, Npc master = null)
        {
            if (master != null)
            {
                me.SetSpecialFlag(g_emNpcSpecailFlag.WaitReceive, 1);
                master.AddCommand("ReceiveApprentice", me);
                MasterID = master.ID;
                if (!String.IsNullOrEmpty(gongname))
                    Gong = PracticeMgr.Instance.GetGongDef(gongname);
            }
            else
            {
                Apprentice(null);
                Gong = PracticeMgr.Instance.GetGongDef(gongname);
                Up2DiscipleBefore();
            }
        }

        /// <summary>
        /// Finds the relation key between two lineage flags. A root's flag is "0", and each
        /// apprentice puts its index at the master in front of the master's flag. A length gap
        /// above 2 gives a fixed key in each direction, and different last characters give null.
        /// Otherwise level starts at 1 if any trailing character matches, adds the longer length
        /// minus the position of the last mismatch, is clamped to 0..4, and is read from row leg.
        /// "10" against "20" gives 1 + 2 - 1 = 2.
        /// </summary>
        public string GetApprenticeRelation(Npc to)
        {
            string other = to.PropertyMgr.Practice.MasterFlag;
            if (MasterFlag == null || other == null)
                return null;
            int leg = MasterFlag.Length - other.Length;
            if (leg > 2)
                return "PracticeOtherChildChild";
            if (leg < -2)
                return "PracticeOtherMasterMaster";
            if (MasterFlag[MasterFlag.Length - 1] != other[other.Length - 1])
                return null;
            int level = 0;
            int chk = Mathf.Min(MasterFlag.Length, other.Length);
            int sk = chk;
            for (int i = 0; i < chk; i++)
            {
                if (MasterFlag[MasterFlag.Length - i - 1] == other[other.Length - i - 1])
                    level = 1;
                else
                    sk = i;
            }
            level += Mathf.Max(MasterFlag.Length, other.Length) - sk;
            level = Mathf.Clamp(level, 0, 4);
            return GameDefine.ApprenticeRelations[leg][level];
        }

        /// <summary>
        /// Sets relations both ways between this disciple and every other valid player disciple,
        /// skipping roots with flag "0". It then repeats this for the master, climbing the line
        /// until an NPC with no master.
        /// </summary>
        public void UpdateApprenticeFlag()
        {
            List<Npc> ns = me.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            foreach (Npc n in ns)
            {
                if (ReferenceEquals(n, me) || !n.IsValid || !n.IsDisciple || !me.IsDisciple || n.IsVistor)
                    continue;
                if (n.PropertyMgr.Practice.MasterFlag == "0")
                    continue;
                me.PropertyMgr.RelationData.AddRelationShip(n, n.PropertyMgr.Practice.GetApprenticeRelation(me));
                n.PropertyMgr.RelationData.AddRelationShip(me, GetApprenticeRelation(n));
            }
            if (Master != null)
                Master.PropertyMgr.Practice.UpdateApprenticeFlag();
        }

        /// <summary>
        /// Leading digit of the flag, which is this NPC's index at its master, or 0 for a root; 9
        /// when no flag is set.
        /// </summary>
        public int GetApprenticeIndex()
        {
            if (string.IsNullOrEmpty(MasterFlag))
                return 9;
            return int.Parse(MasterFlag[0].ToString());
        }

        /// <summary>
        /// With a master: MasterRank is one more than the master's, and the flag is built from the
        /// master's. Relations are set with the master, with the other non-root disciples and for
        /// this NPC's own apprentices, and then the line is refreshed. Without a master: the NPC
        /// becomes a root with flag "0" and the highest rank among player disciples.
        /// </summary>
        public void Apprentice(Npc master)
        {
            if (master != null)
            {
                MasterID = master.ID;
                // Master resolves the MasterID set on the line above.
                MasterRank = Master.PropertyMgr.Practice.MasterRank + 1;
                SchoolMgr.Instance.NewApprenticeLevel(MasterRank);
                // The index is the master's apprentice count at the moment of this call: with 2
                // listed apprentices and master flag "0", this NPC gets "20".
                int addindex = master.PropertyMgr.Practice.ApprenticeList == null ? 0 : master.PropertyMgr.Practice.ApprenticeList.Count;
                MasterFlag = addindex.ToString() + master.PropertyMgr.Practice.MasterFlag;
                List<Npc> ns = me.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
                foreach (Npc n in ns)
                {
                    if (ReferenceEquals(n, me) || !n.IsValid || n.Rank != g_emNpcRank.Disciple || n.IsVistor)
                        continue;
                    if (!ReferenceEquals(n, master) && n.PropertyMgr.Practice.MasterFlag == "0")
                        continue;
                    me.PropertyMgr.RelationData.AddRelationShip(n, n.PropertyMgr.Practice.GetApprenticeRelation(me));
                    n.PropertyMgr.RelationData.AddRelationShip(me, GetApprenticeRelation(n));
                }
                if (ApprenticeList != null && ApprenticeList.Count > 0)
                {
                    foreach (int rid in ApprenticeList)
                    {
                        Npc a = ThingMgr.Instance.FindThingByID(rid) as Npc;
                        if (a != null)
                        {
                            foreach (Npc n in ns)
                            {
                                if (ReferenceEquals(n, a) || !n.IsValid || !n.IsDisciple || n.IsVistor)
                                    continue;
                                a.PropertyMgr.RelationData.AddRelationShip(n, n.PropertyMgr.Practice.GetApprenticeRelation(a));
                                n.PropertyMgr.RelationData.AddRelationShip(a, GetApprenticeRelation(n));
                            }
                        }
                    }
                }
                UpdateApprenticeFlag();
            }
            else
            {
                MasterRank = GetMaxApprenticeLevel();
                SchoolMgr.Instance.NewApprenticeLevel(MasterRank);
                MasterFlag = "0";
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);

            if (master != null)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(22, me, master.GetName());
                }
                else
                {
                    MessageMgr.Instance.AddMessage(40, new List<Thing> { me }, master.GetName());
                }
            }
        }

        /// <summary>
        /// Only an NPC that has no rank yet gets one.
        /// </summary>
        public void AdjustSetCampNpcMasterRank()
        {
            if (MasterRank > 0)
                return;
            MasterRank = GetMaxApprenticeLevel();
            SchoolMgr.Instance.NewApprenticeLevel(MasterRank);
        }

        /// <summary>
        /// Highest MasterRank among the player's disciples on the current map, or 0 when there is
        /// none.
        /// </summary>
        public int GetMaxApprenticeLevel()
        {
            World w = World.Instance;
            int rank = 0;
            foreach (Npc n in w.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
            {
                if (n.IsDisciple)
                {
                    if (n.PropertyMgr.Practice.MasterRank > rank)
                        rank = n.PropertyMgr.Practice.MasterRank;
                }
            }
            return rank;
        }

        /// <summary>
        /// Appends without checking for a duplicate.
        /// </summary>
        public void ReceiveApprentice(Npc npc)
        {
            if (ApprenticeList == null)
                ApprenticeList = new List<int>();
            ApprenticeList.Add(npc.ID);
        }

        /// <summary>
        /// Interrupts any running Up2Disciple job and starts the feeling job.
        /// </summary>
        public void Up2DiscipleBefore()
        {
            me.JobEngine.InterruptJob("Up2Disciple", true);
            me.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobPracticeFeeling", null));
        }

        /// <summary>
        /// Makes the NPC a disciple of the given gong. It fills ZhuJi, changes the rank, resets
        /// progress through ChangeGong, converts skills, optionally advances llevel stages, picks a
        /// shield, freezes PotentialBase and adds practice need by age. ChangeGong has to come
        /// before the steps below that read Gong.
        /// </summary>
        public void Up2Disciple(string gongname, int llevel = 0)
        {
            if (!IsZhuJi)
            {
                AddZhuJi(25000f);
            }
            if (me.Rank != g_emNpcRank.Disciple)
            {
                me.ChangeRank(g_emNpcRank.Disciple);
            }
            ChangeGong(gongname);
            if (me.IsPlayerThing && !me.IsVistor)
            {
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.SelectGong, GetFiveBaseEfficiency(), Gong.Name, false);
                GameWatch.Instance.BuryingPoint(BuryingPointType.Up2Disciple, gongname);
            }
            if (me.IsPlayerThing)
            {
                SchoolMgr.Instance.AddDiscipleCount(me);
            }
            me.TryRecordBecomePlayerDiscipleTime();
            // Medicine and Manual keep a share of their level scaled by DanQi. DanQi 10 gives
            // factor 0.4, so Medicine 12 becomes 12 × 0.4 + 0.5 = 5.3, truncated to 5, and its exp
            // is cleared.
            float factor = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.DanQi) * 0.04f;
            int exp = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Medicine);
            exp = (int)(exp * factor + 0.5f);
            NpcSkillData.NpcSkillUnit skill = me.PropertyMgr.SkillData.GetSkill(g_emNpcSkillType.Medicine);
            if (skill != null)
            {
                skill.Exp = 0;
                skill.BaseLevel = exp;
            }
            exp = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual);
            exp = (int)(exp * factor + 0.5f);
            skill = me.PropertyMgr.SkillData.GetSkill(g_emNpcSkillType.Manual);
            if (skill != null)
            {
                skill.Exp = 0;
                skill.BaseLevel = exp;
            }

            // Each DouFa level becomes one base level in a randomly chosen skill among the three
            // types starting at enum value 13.
            int dou = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.DouFa);
            while (dou > 0)
            {
                dou--;
                me.PropertyMgr.SkillData.AddSkillBaseLevel((g_emNpcSkillType)(13 + World.RandomRange(0, 3)), 1, true);
            }

            // Extra stages are granted without stage events.
            for (int llevelI = 0; llevelI < llevel; llevelI++)
                UpgradeStage(true);
            // The shield is drawn at random, and the gong's element and the NPC's sex can then
            // replace that pick.
            if (World.RandomRate(0.3f))
                ShieldID = 90011;
            else
                ShieldID = World.RandomRange(90007, 90011);
            if (Gong.ElementKind != 0 && World.RandomRate(0.5f))
            {
                ShieldID = 90000 + (int)Gong.ElementKind;
            }
            if (((me.Sex == g_emNpcSex.Female && World.RandomRate(0.3f))) || ((me.Sex == g_emNpcSex.Male && World.RandomRate(0.01f))))
            {
                ShieldID = 90012;
            }
            me.RemoveModifier("BasePracticeAchievements1");
            me.RemoveModifier("BasePracticeAchievements2");
            me.RemoveModifier("BasePracticeAchievements3");
            me.AddMood("BecomeDisciple");

            if (World.Instance.NewBee && me.IsPlayerThing && !me.IsVistor)
            {
                TeachMgr.Instance.FinishTask(6);
            }
            MsgMgr.Instance.RemoveMsgByThing(me);
            // Freezes the potential at its current value, so later changes of age or attributes no
            // longer move it.
            m_PotentialBase = PotentialBase;
            if (me.Race.RaceType == g_emNpcRaceType.Wisdom && me.Needs != null)
            {
                float age = me.Age;
                // Practice need by age, continuous at each break: age 25 gives 30 + 7 × 8 = 86,
                // age 30 gives 110 + 2 × 20 = 150, age 40 gives 310 + 2 × 40 = 390.
                if (age < 18)
                {
                    me.Needs.AddNeedValue(g_emNeedType.Practice, 30);
                }
                else if (age < 28)
                {
                    me.Needs.AddNeedValue(g_emNeedType.Practice, 30 + ((age - 18) * 8));
                }
                else if (age < 38)
                {
                    me.Needs.AddNeedValue(g_emNeedType.Practice, 110 + ((age - 28) * 20));
                }
                else
                {
                    me.Needs.AddNeedValue(g_emNeedType.Practice, 310 + ((age - 38) * 40));
                }
            }
            me.TargetMode = 2;

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
            MessageMgr.Instance.RemoveMessage(28, new List<Thing> { me });
            MessageMgr.Instance.RemoveMessage(29, new List<Thing> { me });
            MessageMgr.Instance.RemoveMessage(30, new List<Thing> { me });
            MessageMgr.Instance.RemoveMessage(31, new List<Thing> { me });
        }

        /// <summary>
        /// Switches to the named gong, or keeps the current one when the name is null or empty.
        /// Naming the current gong returns early with nothing reset. Otherwise progress is cleared
        /// and UpgradeStage moves StageIndex from -1 to 0.
        /// </summary>
        public void ChangeGong(string name)
        {
            if (!String.IsNullOrEmpty(name))
            {
                if (Gong != null && Gong.Name == name)
                    return;
                Gong = PracticeMgr.Instance.GetGongDef(name);
            }

            StageIndex = -1;
            SetStageValue(0);
            NeckIndex = -1;
            NeckTryCount = 0;

            UpgradeStage();

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
        }

        /// <summary>
        /// Grants one neck's rewards (a modifier, property bonuses, practice need and esoterica)
        /// and collects a description, shown in a window when msg is set. noaward skips all
        /// rewards, but a God neck still adds one god count to each equipped attack fabao. Teach
        /// mode forces msg off.
        /// </summary>
        private void GetBronkenNeckRewards(GongStageNeck neck, bool msg = true, bool noaward = false)
        {
            if (GameMain.Instance.TeachMode)
            {
                msg = false;
            }
            if (neck != null)
            {
                string mounstr = string.Empty;
                if (!noaward)
                {
                    if (!String.IsNullOrEmpty(neck.AddModifier))
                    {
                        float fluc = 1;

                        ModifierBase mb = me.PropertyMgr.AddModifier(neck.AddModifier, fluc, true);
                        if (mb != null)
                        {
                            mounstr = mb.ModifierDesc + "\n";
                        }
                    }
                    if (neck.AddEsotericaMax != 0)
                    {
                        mounstr += PropertyMgr.Instance.GetPropertyAddtionDesc("EsotericaNum", me, neck.AddEsotericaMax, 0, 0, 0) + "\n";
                        me.PropertyMgr.ModifierProperty("EsotericaNum", (float)neck.AddEsotericaMax, 0, 0, 0);
                    }
                    //突破瓶颈获得的灵气吸收速度因子
                    if (neck.AddLingAbsorbSpeed != 0)
                    {
                        mounstr += PropertyMgr.Instance.GetPropertyAddtionDesc("LingAbsorbSpeed", me, neck.AddLingAbsorbSpeed, 0, 0, 0) + "\n";
                        me.PropertyMgr.ModifierProperty("LingAbsorbSpeed", neck.AddLingAbsorbSpeed, 0, 0, 0);
                    }
                    if (neck.AddLingMax != 0)
                    {
                        mounstr += PropertyMgr.Instance.GetPropertyAddtionDesc("NpcLingMaxValue", me, neck.AddLingMax, 0, 0, 0) + "\n";
                        me.PropertyMgr.ModifierProperty("NpcLingMaxValue", neck.AddLingMax, 0, 0, 0);
                    }
                    if (neck.AddMaxAge != 0)
                    {
                        mounstr += PropertyMgr.Instance.GetPropertyAddtionDesc("MaxAge", me, neck.AddMaxAge, 0, 0, 0) + "\n";
                        me.PropertyMgr.ModifierProperty("MaxAge", neck.AddMaxAge, 0, 0, 0);
                    }
                    if (neck.AddPracticeNeed != 0)
                    {
                        mounstr += String.Format(TFMgr.Get("{1}{0:F0} 精元\n"), neck.AddPracticeNeed, neck.AddPracticeNeed >= 0 ? "+" : "-");

                        me.Needs.AddNeedValue(g_emNeedType.Practice, neck.AddPracticeNeed);
                    }
                    if (neck.Esoterocas != null)
                    {
                        foreach (string m in neck.Esoterocas)
                        {
                            EsotericaData esodata = EsotericaMgr.Instance.GetSysEsoterica(m);
                            EsotericaMgr.Instance.EsotericaFinish(me, esodata.Name, msg, true);
                            me.PropertyMgr.Practice.AddEsotericaList(esodata.Name);
                        }
                    }
                }

                if (neck.Kind == g_emGongBottleNeckType.God)
                {
                    foreach (g_emEquipType emT in GameDefine.AtkFabaoEquipTypes)
                    {
                        ItemThing item = me.GetEquip(emT);
                        if (item != null)
                            item.Fabao.AddGodCount(1);
                    }
                }

                if (msg && !String.IsNullOrEmpty(mounstr))
                    Wnd_Message.Show(mounstr, title: String.Format(TFMgr.Get("{0}瓶颈突破成功"), me.GetName()));
            }
        }

        /// <summary>
        /// 适用各种灵气的季节增益
        /// </summary>
        public float Season2Practice(g_emElementKind kind = g_emElementKind.None, float day = -1)
        {
            // Without a kind the gong's element is used, and no element at all gives factor 1. The
            // whole part of the season point picks a table column and its fraction blends toward
            // the next one: point 1.25 lands a quarter of the way from column 1 to column 2.
            if (kind == g_emElementKind.None)
                kind = Gong.ElementKind;
            if (kind == g_emElementKind.None)
                return 1;
            float v = me.world.Weather.GetSeasonPoint(day);
            int i = (int)v;
            float lerp = v - i;
            float[] arys = GameDefine.mapSeasonPractice[(int)kind - 1];
            float rv = Mathf.Lerp(arys[i], arys[i + 1], lerp);
            return rv;
        }

        /// <summary>
        /// Advances practice by dt. The rate is 0.4 times five-base efficiency and (0.7 + ling /
        /// 250), times the mind-state, element, master, property and season factors, then the
        /// event, building and golden-core boosts. With every factor at 1 and ling 75 this is 0.4
        /// per second. Unless justvalue is set, it also restores rest and adds moods.
        /// </summary>
        public void DoPractice(float dt, bool justvalue = false)
        {
            Npc me = this.me;
            float llv = 0;
            float eep = 1;

            if ((int)me.PropertyMgr.Practice.Gong.ElementKind != 0)
            {
                llv = me.map.GetElementPower(me.Key, me.PropertyMgr.Practice.Gong.ElementKind);
                eep = GameDefine.GetValueByMap<float>(GameDefine.ElementPower2PracticeEfficiency, llv);
            }
            float ling = me.map.GetLing(me.Key);
            float fp = 0.4f * me.PropertyMgr.Practice.GetFiveBaseEfficiency() * (0.7f + ling / 250) * me.GetProperty("EmotionEfficiency") * GameDefine.MindState2PracticeSpeed[me.Needs.GetNeedLevel(g_emNeedType.MindState)] * eep * me.PropertyMgr.Practice.GetMasterEffect() * me.GetProperty("DeepPracticeSpeedSpecialCoefficient") * Season2Practice();

            fp *= 1f + GameEventMgr.Instance.GetCurDriver().PracticeAddp;

            float restP = 1;
            // In a building the rate takes the building's practice factor, and rest uses its
            // RestEffectiveness when that is positive. Outside, the terrain's
            // PracticeEffectiveness becomes the rest factor.
            if (me.InBuilding != null)
            {
                fp *= me.InBuilding.PracticeEffectiveness;
                if (me.InBuilding.RestEffectiveness > 0f)
                {
                    restP = me.InBuilding.RestEffectiveness;
                }
            }
            else
            {
                TerrainDef td = me.map.Terrain.GetTerrain(me.Key);
                restP = td.PracticeEffectiveness;
            }
            if (GoldLevel > 0)
                fp *= 1f + GameEventMgr.Instance.GetCurDriver().GoldAddtion;

            AddPractice(fp * dt);
            if (!justvalue)
            {
                me.Needs.AddNeedValue(g_emNeedType.Rest, 0.417f * restP * dt * me.GetProperty("FatigueRecoveryConstant"));

                if (restP >= 1.2f)
                    me.AddMood("SitCrosslegged2");

                if (me.InBuilding == null)
                    me.AddMood("SitCrosslegged1");
                me.AddMood(GameDefine.GetValueByMap<string>(GameDefine.PracticeLing2MoonNameMap, ling));
                if ((int)me.PropertyMgr.Practice.Gong.ElementKind != 0)
                {
                    me.AddMood(GameDefine.GetValueByMap<string>(GameDefine.PracticeElement2MoonNameMap, llv));
                }
            }
        }

        /// <summary>
        /// The first god count clears every mood.
        /// </summary>
        public void AddGodCount(int v)
        {
            GodCount += v;
            if (GodCount == 1)
            {
                me.PropertyMgr.MoodData.RemoveAllMood();
            }
        }

        /// <summary>
        /// Settles the current neck as passed; returns false with no neck or a Die neck. Once
        /// GodCount is above 0, rewards and their message are skipped. A God neck keeps the NPC at
        /// the neck: with god set the NPC ascends, otherwise GodCount rises and a new cloud and
        /// countdown start. Other kinds clear TouchNeck and upgrade the stage if the neck sat at
        /// its end.
        /// </summary>
        public bool BrokenNeck(bool god = false)
        {

            KLog.Dbg("BrokenNeck");
            JieCloudID = 0;
            GongStageNeck neck = CurNeck;
            if (neck == null || neck.Kind == g_emGongBottleNeckType.Die)
                return false;
            if (neck != null)
            {
                GameWatch.Instance.BuryingPoint(BuryingPointType.BrokenNeck, 1);
                GetBronkenNeckRewards(neck, GodCount <= 0, GodCount > 0);

                me.PropertyMgr.MoodData.RemoveMoodByGroup("BottleNeck");
                if (neck.Kind == g_emGongBottleNeckType.Thunder)
                {
                    me.AddMood("ThunderDisaster2");
                    if (JieCloudID != 0)
                    {
                        FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                        if (jieCloud != null)
                            jieCloud.CloudKillSelf();
                        JieCloudID = 0;
                    }
                }
                else if (neck.Kind == g_emGongBottleNeckType.Gold)
                {
                    me.AddMood("Dan2");
                    if (GoldLevel <= 3)
                        me.AddMood("Dan3");
                    else if (GoldLevel >= 4 && GoldLevel <= 6)
                        me.AddMood("Dan4");
                }
                else if (neck.Kind == g_emGongBottleNeckType.God)
                {
                    if (god)
                    {
                        GameWatch.Instance.BuryingPoint(BuryingPointType.God, Gong.Name);
                        GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.God_Count, 1);
                        if (me.IsPlayerThing && !me.IsVistor)
                        {
                            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.God, 0, Gong.Name, false);
                        }
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.RemoveMsg(16, me);
                            MsgMgr.Instance.RemoveMsg(8, me);
                            MsgMgr.Instance.RemoveMsg(4, me);
                            MsgMgr.Instance.RemoveMsg(5, me);
                        }
                        else
                        {
                            me.InvokeMessageRemoveEven();
                        }
                        // Ascension: the NPC becomes a corpse, any building on its tile is
                        // dismantled, and a Building_YiTui is built there and named and described
                        // after the NPC.
                        me.ChangeToCorpse(true);
                        BuildingThing bt = me.map.Things.GetThingAtGrid(me.Key, g_emThingType.Building) as BuildingThing;
                        if (bt != null)
                            bt.DoDismantle();
                        bt = ThingMgr.Instance.AddBuildingThing(0, "Building_YiTui", me.map);
                        bt.SetElementKind(me.PropertyMgr.Practice.Gong.ElementKind);

                        bt.SetPostion(me.Key);
                        (bt.Helper as BuildingHelperYiTui).SetNpc(me);

                        bt.Bag.RemoveBeg();
                        bt.BuildFinish(true);

                        bt.SetName(me.GetName() + bt.GetName());
                        bt.SetDesc(String.Format(TFMgr.Get("仙人{0}经过无量劫难，度{1}重天劫，于天苍历{2}年{3}斩断尘缘，以{4}证得天仙之境。"), me.GetName(), GameUlt.Num2Chinese(me.PropertyMgr.Practice.GodCount), 246 + World.Instance.YearCount, GameDefine.sessontxt[(int)World.Instance.Weather.GetSeason()], me.PropertyMgr.Practice.Gong.DisplayName));
                        me.SetBed(null);
                        me.SetPracticePlace(null);
                        me.PickUp();

                        GameEventMgr.Instance.TriggerEvent(10018, me, null, null, false);
                    }
                    else
                    {
                        me.AddMood("ThunderDisaster2");
                        if (JieCloudID != 0)
                        {
                            FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                            if (jieCloud != null)
                                jieCloud.CloudKillSelf();
                            JieCloudID = 0;
                        }
                        AddGodCount(1);
                        GameWatch.Instance.BuryingPoint(BuryingPointType.GodCount, GodCount);
                        GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.GroundGod, GodCount);
                        StoryBroken = 0;
                        MsgMgr.Instance.RemoveMsg(26, me);
                        me.AddMood("ThunderDisaster1");
                        GodElement = (g_emElementKind)World.RandomRange(1, 6);
                        AddJieCloud();
                        TimeEnterNeck = World.Instance.TolSecond;

                        EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
                    }
                    return true;
                }
                else
                    me.AddMood("BottleNeck1");

                // An extra mood when the neck lasted at least 8400 seconds.
                if (World.Instance.TolSecond - TimeEnterNeck >= 8400)
                    me.AddMood("BottleNeck4");

                if (neck.Kind == g_emGongBottleNeckType.Work)
                {
                    WorkBrokenFinish();
                }
            }
            TouchNeck = false;
            NeckTryCount = 0;

            // A neck at Location 1 leaves StageValue at the stage's end, so passing it completes
            // the stage.
            if (StageValue >= CurStage.Value)
                UpgradeStage();

            StoryBroken = 0;
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(23, me, null, 0, true);
            }
            else
            {
                MessageMgr.Instance.AddMessage(43, new List<Thing> { me }, null, 0);
            }

            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(26, me);//修为到达瓶颈
            }
            else
            {
                MessageMgr.Instance.RemoveMessage(35, new List<Thing> { me });
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);

            return true;
        }//end

        /// <summary>
        /// Moves to the next stage unless already at the last. Without noevent,
        /// LogicStateUpgradeEvent runs once for each logic level from the old level up to one below
        /// the new level. StageValue and neck state are reset and any cloud is dismissed.
        /// </summary>
        public void UpgradeStage(bool noevent = false)
        {
            if (StageIndex >= Gong.Stages.Count - 1)
                return;

            KLog.Dbg("UpgradeStage");
            int oldLevel = 0;
            if (CurStage != null)
                oldLevel = CurStage.Level;
            StageIndex++;
            int curLevel = CurStage.Level;
            if (!noevent)
            {
                for (int i = oldLevel; i < curLevel; i++)
                {
                    LogicStateUpgradeEvent(i);
                }
            }

            SetStageValue(0);
            NeckIndex = -1;
            NeckTryCount = 0;

            if (StageIndex > 0)
                me.AddMood("StageUp");

            if (JieCloudID != 0)
            {
                FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                if (jieCloud != null)
                    jieCloud.CloudKillSelf();
                JieCloudID = 0;
            }

            if (me.IsPlayerThing && !me.IsVistor && GongStateLevel == g_emGongStageLevel.Dan1)
            {
                TeachMgr.Instance.FinishTask(26);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
        }

        public void ChangeMode(g_emPracticeBehaviourKind mode)
        {
            PracticeMode = mode;
        }

        /// <summary>
        /// 天时效果
        /// </summary>
        public float GetSeasonEffectBroken()
        {
            // Same season interpolation as Season2Practice, over the mapSeasonBroken table; 0 for
            // a gong without element.
            if ((int)Gong.ElementKind == 0)
                return 0;
            float v = me.world.Weather.GetSeasonPoint(-1);
            int i = (int)v;
            float lerp = v - i;
            float[] arys = GameDefine.mapSeasonBroken[(int)Gong.ElementKind - 1];
            float rv = Mathf.Lerp(arys[i], arys[i + 1], lerp);
            return rv;
        }

        /// <summary>
        /// 日影效果
        /// </summary>
        public float GetLightEffectBroken()
        {
            // Light of 0 to 100 becomes 0 to 1. Huo and Mu gain in daylight (-0.04 dark, +0.04 in
            // full light), and Shui and Jin the reverse. Tu or no element peak at 0.08 at half
            // light and fall to 0 at either end, while Chaos is a flat 0.08.
            if (Gong.ElementKind == g_emElementKind.Chaos)
                return 0.08f;
            float light = me.world.Weather.GetLight() / 100;
            if (Gong.ElementKind == g_emElementKind.Huo || Gong.ElementKind == g_emElementKind.Mu)
            {
                return -0.04f + light * 0.08f;
            }
            if (Gong.ElementKind == g_emElementKind.Shui || Gong.ElementKind == g_emElementKind.Jin)
            {
                return 0.04f - light * 0.08f;
            }
            if (Gong.ElementKind == g_emElementKind.Tu || (int)Gong.ElementKind == 0)
                return 0.08f - Mathf.Abs(light - 0.5f) * 0.16f;
            return 0;
        }

        /// <summary>
        /// 风雨雷雪
        /// </summary>
        public float GetWeatherEffectBroken()
        {
            // The map property is picked by adding 12 to the element's value.
            return me.map.GetMapProperty((g_emMapProperty)(12 + (int)Gong.ElementKind));

        }

        /// <summary>
        /// Grows with each failed attempt: NeckTryCount times the neck's FailedChangeAdd value.
        /// </summary>
        public float FailedEffectBroken(int sub = 0)
        {
            return NeckTryCount * GameDefine.GetValueFromSting(CurNeck.FailedChangeAdd, me);
        }

        public float MindStateEffectBroken()
        {
            return GameDefine.MindState2BrokenNeck[me.Needs.GetNeedLevel(g_emNeedType.MindState)];
        }

        public float DanEffectBroken()
        {
            // An AddP property adds to a factor of 1, as its kin are read: no elixir taken leaves the rate as it is.
            return 1 + me.GetProperty("PracticeRateAddPFromDan");
        }

        public float FengshuiEffectBroken()
        {
            // Without a school there is no feng shui bonus.
            if (!SchoolMgr.Instance.Created)
                return 0;
            return GameDefine.SchoolFengShuiEffect[(int)SchoolMgr.Instance.FengShui][0];
        }

        public float LingEffectBroken(int key)
        {
            // Ling 300 on the tile adds 0.1.
            return me.map.GetLing(key) / 3000;
        }

        public float ElementEffectBroken(int key)
        {
            float ep = 0;
            if ((int)Gong.ElementKind != 0)
                ep = GameDefine.GetValueByMap<float>(GameDefine.ElementPower2BrokenRate, me.map.GetElementPower(key, Gong.ElementKind));
            return ep;
        }

        /// <summary>
        /// Luck 0 gives 0.8 and Luck 4 gives 1.1.
        /// </summary>
        public float LuckEffectBroken()
        {
            return 0.8f + 0.075f * me.PropertyMgr.Luck;
        }

        /// <summary>
        /// Success chance for the current neck. For Chance and Gold necks: base chance plus failure
        /// bonus, times the luck, mind-state and elixir factors, plus the feng shui, light, weather
        /// and season terms. The ling and element terms are added when a tile key is given, and the
        /// golden-core factor multiplies the whole. Thunder and God necks start at 1 and Die at 0,
        /// and every result is multiplied by the Consciousness body function and clamped to 0..1.
        /// </summary>
        public float GetBrokenRate(int subcount = 0, int key = 0)
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
                return 0;
            float v = 0;
            if (neck.Kind == g_emGongBottleNeckType.Chance || neck.Kind == g_emGongBottleNeckType.Gold)
            {
                v = GameDefine.GetValueFromSting(neck.SuccessChange, me);
                v += FailedEffectBroken(subcount);
                v *= LuckEffectBroken();
                v *= MindStateEffectBroken();
                v *= DanEffectBroken();
                v += FengshuiEffectBroken();
                v += GetLightEffectBroken();
                v += GetWeatherEffectBroken();
                v += GetSeasonEffectBroken();
                if (key != 0)
                {
                    v += LingEffectBroken(key);
                    v += ElementEffectBroken(key);
                }
                v *= GlodDanEffectBroken();
            }
            else if (neck.Kind == g_emGongBottleNeckType.Gold)
                v = 1;
            else if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
                v = 1;
            else if (neck.Kind == g_emGongBottleNeckType.Die)
                v = 0;
            return Mathf.Clamp(v * me.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Consciousness), 0, 1);
        }


        /// <summary>
        /// 开始炼制 黄金金丹
        /// </summary>
        public void MakeGold(float v)
        {
            // Records the core's ling and its level from the GoldDanLevel table, raises
            // NpcLingMaxValue by 1.5 percent of v through ModifierProperty, then breaks the neck.
            GoldLing = v;
            GoldLevel = (int)GameDefine.GetValueByMap<float>(GameDefine.GoldDanLevel, v);
            me.PropertyMgr.ModifierProperty("NpcLingMaxValue", 0, 0, v * 0.015f, 0);

            BrokenNeck();
        }

        /// <summary>
        /// Factor 1 without a core; otherwise the GoldLevel row of the table, column 0 up to logic
        /// stage 9 and column 1 above.
        /// </summary>
        public float GlodDanEffectBroken()
        {
            if (GoldLevel <= 0)
                return 1f;
            float[] func = GameDefine.GlodDanEffectBroken[GoldLevel];
            if (LogicStage <= 9)
                return func[0];
            return func[1];
        }

        /// <summary>
        /// Each gold factor is 1 plus five times the matching break term, so a light term of 0.04
        /// gives 1.2; the weather factor is capped at 1.6.
        /// </summary>
        public float ElementEffectGold(int key)
        {
            if (key <= 0)
                return 1;
            return 1f + ElementEffectBroken(key) * 5;
        }

        public float LightEffectGold()
        {
            return 1f + GetLightEffectBroken() * 5;
        }

        public float SeasonEffectGold()
        {
            return 1f + GetSeasonEffectBroken() * 5;
        }

        public float WeatherEffectGold()
        {
            return Mathf.Min(1.6f, 1f + GetWeatherEffectBroken() * 5);
        }

        public float LuckEffectGold()
        {
            return 0.8f + 0.075f * me.PropertyMgr.Luck;
        }

        public float MindStateEffectGold()
        {
            return GameDefine.MindState2GoldDan[me.Needs.GetNeedLevel(g_emNeedType.MindState)];
        }

        /// <summary>
        /// Ling drawn: tile ling × Lerp(1, 3, element power / 4 + 0.5) / 40, floored at 0, times
        /// LingAbsorbSpeed. Power 0 gives the middle factor 2, so ling 200 yields 10 before the
        /// speed. 0 when key is not positive.
        /// </summary>
        public float LingAbsorbEffectGold(int key)
        {
            if (key <= 0)
                return 0;
            float absorbAdd = me.GetProperty("LingAbsorbSpeed");

            float v = Mathf.Max(me.map.GetLing(key) * Mathf.Lerp(1f, 3f, me.map.GetElementPower(key, Gong.ElementKind) / 4f + 0.5f) / 40f, 0) * absorbAdd;
            return v;
        }

        public float BaseAbsorbEffectGold()
        {
            return 30;
        }

        /// <summary>
        /// Base 30 plus ling / 50, times efficiency and the gold factors: ling 100 gives 32 before
        /// the factors.
        /// </summary>
        public float GoldEffectSpeed(int key)
        {
            return (BaseAbsorbEffectGold() + me.map.GetLing(key) / 50) * GetFiveBaseEfficiency() * LuckEffectGold() * MindStateEffectGold() * LightEffectGold() * WeatherEffectGold() * SeasonEffectGold() * ElementEffectGold(key);
        }

        /// <summary>
        /// Rolls once against GetBrokenRate at the NPC's tile, triggers the matching success or
        /// failure story, settles through BrokenNeck or BrokenNeckFailed, and returns whether it
        /// succeeded.
        /// </summary>
        public bool TryBrokenNeck(int subcount = 1)
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
                return false;
            float bp = GetBrokenRate(subcount, me.Key);
            if (World.RandomRate(bp))
            {
                if (neck.Kind == g_emGongBottleNeckType.Gold)
                {
                    NpcMgr.Instance.TriggerNpcStory("GoldSucceed", me, null, null, false);
                }
                else if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
                {
                    NpcMgr.Instance.TriggerNpcStory("ThunderSucceed", me, null, null, false);
                }
                else
                {
                    NpcMgr.Instance.TriggerNpcStory("BrokenSucceed", me, null, null, false);
                }
                BrokenNeck(false);
                return true;
            }
            else
            {
                BrokenNeckFailed();
                if (neck.Kind == g_emGongBottleNeckType.Gold)
                {
                    NpcMgr.Instance.TriggerNpcStory("GoldFailed", me, null, null, false);
                }
                else if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
                {
                    NpcMgr.Instance.TriggerNpcStory("ThunderFailed", me, null, null, false);
                }
                else
                {
                    NpcMgr.Instance.TriggerNpcStory("BrokenFailed", me, null, null, false);
                }
                return false;
            }
        }//end

        /// <summary>
        /// Settles a failed attempt: dismisses the cloud, raises NeckTryCount (which raises later
        /// chances), restarts the countdown for all but Chance necks, and applies random damage.
        /// Thunder and God failures add lightning, thunder damage and a modifier, and an NPC that
        /// survives a God failure is killed outright.
        /// </summary>
        public void BrokenNeckFailed()
        {
            if (JieCloudID != 0)
            {
                FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                if (jieCloud != null)
                    jieCloud.CloudKillSelf();
                JieCloudID = 0;
            }
            NeckTryCount++;
            GongStageNeck neck = CurNeck;
            if (neck.Kind != g_emGongBottleNeckType.Chance)
                TimeEnterNeck = World.Instance.TolSecond;
            GameDefine.RandomDamage(me, CurNeck.Damages, World.RandomRange(0.1f, 0.8f), TFMgr.Get("瓶颈突破失败"), false);
            if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
            {
                me.map.StrikePoint(me.Key, 200, 0.2f);
                me.AddDamage("TheWholeBody", "Jin_ThunderDamage", 0.8f, false);
                me.AddMood("ThunderDisaster3");
                me.AddModifier("SysPracticeDie", 1, false);
                if (me.IsDeath)
                {
                    GameWatch.Instance.Achievement.UnLockAchievement(2005);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Thunder, 1);
                }
                else
                {
                    if (neck.Kind == g_emGongBottleNeckType.God)
                    {
                        me.PropertyMgr.BodyData.Kill(TFMgr.Get("天劫"));
                        GameWatch.Instance.BuryingPoint(BuryingPointType.Thunder, 1);
                    }
                    else
                    {
                        GameWatch.Instance.BuryingPoint(BuryingPointType.Thunder, 0);
                        GameWatch.Instance.Achievement.UnLockAchievement(2006);
                    }
                }
            }
            else
                me.AddMood("BottleNeck2");

            if (!String.IsNullOrEmpty(neck.FailModifier))
                me.AddModifier(neck.FailModifier, 1);
            // If StageValue has fallen below the neck's point, the neck is released and NeckIndex
            // stepped back, so AddPractice has to reach it again; both sides are truncated to
            // whole numbers before comparing.
            if ((int)StageValue < (int)(CurNeck.Location * CurStage.Value))
            {
                TimeEnterNeck = 0;
                NeckIndex--;
                TouchNeck = false;
            }
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(24, me, null, 0, true);
            }
            else
            {
                MessageMgr.Instance.AddMessage(43, new List<Thing> { me }, null, 1);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me, true);

            GameWatch.Instance.BuryingPoint(BuryingPointType.BrokenNeck, 0);
        }

        /// <summary>
        /// Only a smart race at logic stage 0 gains ZhuJi. Gains stop at 25000, the value floors at
        /// 0, and going past 25000 clamps it and sends a message. The share picks a band: up to 0.5
        /// none, up to 0.9 band 1, above that band 2. 20000 is 0.8, so band 1; modifiers change
        /// only when the band does.
        /// </summary>
        public void AddZhuJi(float v)
        {

            if (!me.IsSmartRace)
                return;
            if (LogicStage > 0)
                return;
            if (ZhuJiValue >= 25000f && v > 0)
            {
                return;
            }
            ZhuJiValue += v;
            if (ZhuJiValue < 0)
                ZhuJiValue = 0;
            if (ZhuJiValue > 25000f)
            {
                ZhuJiValue = 25000f;
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(25, me, null, 0, true);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(34, new List<Thing> { me });
                }
            }
            float p = ZhuJiValue / 25000f;
            int level = 0;
            if (p <= 0.5f)
                level = 0;
            else if (p <= 0.9f)
                level = 1;
            else
                level = 2;
            if (level != ZhujiLevel)
            {
                me.RemoveModifier("BasePracticeAchievements1");
                me.RemoveModifier("BasePracticeAchievements2");
                if (level == 1)
                {
                    me.AddModifier("BasePracticeAchievements1", 1, false);
                }
                else if (level == 2)
                {
                    me.AddModifier("BasePracticeAchievements2", 1, false);
                }
                ZhujiLevel = level;
            }
        }

        /// <summary>
        /// Floors at 0 and keeps StageValueP in step; without a current stage the percentage is
        /// left as it was.
        /// </summary>
        public void SetStageValue(float v)
        {
            StageValue = v;
            if (StageValue < 0)
                StageValue = 0;
            if (CurStage != null)
                StageValueP = StageValue / CurStage.Value * 1f;
        }

        /// <summary>
        /// Gains are ignored at a neck or with FLAG_PRACTICEDIE, while losses always apply, and
        /// amounts are buffered until their total is at least 0.1 in size. When a next neck exists
        /// and its point is reached, the value is clamped there, NeckIndex rises, TouchNeck is set
        /// and kind-specific setup runs. With no next neck, reaching the stage's Value upgrades the
        /// stage.
        /// </summary>
        public void AddPractice(float v)
        {
            if (v == 0)
                return;
            if (v >= 0)
            {
                if (TouchNeck || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
                    return;
            }
            addptemp += v;
            if (Mathf.Abs(addptemp) < 0.1f)
                return;
            v = addptemp;
            addptemp = 0;

            SetStageValue(StageValue + v);
            GongStageNeck neck = NextNeck;
            if (neck != null)
            {
                // Stage Value 1000 with a neck at 0.5: a jump from 480 to 520 stops at 500.
                if (StageValue >= neck.Location * CurStage.Value)
                {
                    KLog.Dbg(TFMgr.Get("遇到瓶颈"));
                    if (me.IsPlayerThing && !me.IsVistor)
                    {
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(26, me, null, 0, true);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(35, new List<Thing> { me });
                        }

                        UILogicMgr.Instance.ShowMiniHelp(30, true);
                    }

                    NeckIndex++;
                    SetStageValue(neck.Location * CurStage.Value);
                    TimeEnterNeck = World.Instance.TolSecond;
                    TouchNeck = true;

                    // StoryBroken becomes ExploreValue × 600 × the
                    // ExperienceNeckTimeCostCoefficient property, at least 100: ExploreValue 2
                    // with coefficient 1 gives 1200.
                    if (neck.Kind == g_emGongBottleNeckType.Explore)
                        StoryBroken = Mathf.Max(100, neck.ExploreValue * 600 * me.GetProperty("ExperienceNeckTimeCostCoefficient"));

                    if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
                    {
                        me.AddMood("ThunderDisaster1");
                        if (neck.Kind == g_emGongBottleNeckType.God)
                        {
                            // God element: random after the first God tribulation; before it, the
                            // counter element of the gong's own element, or none for a gong
                            // without element.
                            if (GodCount > 0)
                                GodElement = (g_emElementKind)World.RandomRange(1, 6);
                            else if ((int)Gong.ElementKind != 0)
                                GodElement = (g_emElementKind)GameDefine.ReverseElementContraryMap[(int)Gong.ElementKind];
                            else
                                GodElement = g_emElementKind.None;
                        }
                        AddJieCloud();
                    }
                    else if (neck.Kind == g_emGongBottleNeckType.Gold)
                    {
                        me.AddMood("Dan1");
                    }
                    // Plain Practice mode ends when a neck is reached.
                    if (PracticeMode == g_emPracticeBehaviourKind.Practice)
                        ChangeMode(g_emPracticeBehaviourKind.None);

                    EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
                }
            }
            else
            {
                if (StageValue >= CurStage.Value)
                    UpgradeStage();
            }
        }

        /// <summary>
        /// Starts the breakthrough for the current neck's kind, and needs a current neck. Work
        /// necks turn the NPC into a worker, and Thunder and God necks clear the countdown bonus
        /// and set their cloud going, creating one if needed. Explore necks refresh the world
        /// window.
        /// </summary>
        public void BeginBroken()
        {
            GongStageNeck neck = CurNeck;
            if (neck.Kind == g_emGongBottleNeckType.Work)
            {
                BeginWorkBroken();
            }
            if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
            {
                me.PropertyMgr.CleanModifierProperty("NeckCountdownAddV");
                if (JieCloudID == 0)
                    AddJieCloud();
                FabaoBase jieCloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                jieCloud.BeginJieCloud();
            }
            else if (neck.Kind == g_emGongBottleNeckType.Explore)
            {
                Wnd_World.Instance.ShowOrUpdate();
            }
        }

        /// <summary>
        /// The NPC holds Worker rank until WorkBrokenFinish; UnderstandV restarts at 0, and
        /// AddResource breaks the neck once it reaches 500.
        /// </summary>
        private void BeginWorkBroken()
        {
            me.AddSpecialFlag(g_emNpcSpecailFlag.WorkBroken);
            UnderstandV = 0;
            me.ChangeRank(g_emNpcRank.Worker);
            me.AddModifier("Sys_WorkBroken", 1, false);
        }

        private void WorkBrokenFinish()
        {
            me.RemoveModifier("Sys_WorkBroken");
            UnderstandV = 0;
            me.ChangeRank(g_emNpcRank.Disciple);
            me.RemoveSpecialFlag(g_emNpcSpecailFlag.WorkBroken);
        }

        public float GetFiveBaseEfficiency()
        {
            return GetFiveBaseEfficiency(Gong, me);
        }

        /// <summary>
        /// Compares the five attributes with the gong's needs, skipping negative needs. Each point
        /// short costs 0.2 and each point over adds 0.04, meeting every need adds 0.25, and the
        /// result is floored at 0.5. Needs 5,5,-1,5,5 against 6,3,x,5,7: 3 over and 2 short, so 1 -
        /// 0.4 + 0.12 = 0.72.
        /// </summary>
        public static float GetFiveBaseEfficiency(GongDef g, Npc npc)
        {
            int[] fbn = g.GetFiveBaseNeed();
            float[] fchr = new float[5] { npc.PropertyMgr.Perception, npc.PropertyMgr.Physique, npc.PropertyMgr.Charisma, npc.PropertyMgr.Intelligence, npc.PropertyMgr.Luck };
            float fcsub = 0;
            float fcadd = 0;
            for (int i = 0; i < 5; i++)
            {
                float vchr = fchr[i];
                int vfbn = fbn[i];
                if (vfbn < 0)
                    continue;
                if (vchr > vfbn)
                    fcadd += vchr - vfbn;
                else
                    fcsub += vfbn - vchr;
            }
            return Mathf.Max(0.5f, 1f - 0.2f * fcsub + 0.04f * fcadd + 0.25f * (fcsub == 0 ? 1 : 0));
        }

        #region Story
        private void LogicStateUpgradeEvent(int level)
        {
        }

        #endregion

        public void BeginJieNan(g_emGongJieNan type)
        {
        }
    }
}
