using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Breaking through the bottleneck the npc has touched. The neck's costs are paid on entry (a
    /// neck whose time has run out comes even unpaid) and the npc is breaking (no needs, no other
    /// orders) until the step ends:
    /// - a chance neck takes the neck's CostTime, then the break is rolled;
    /// - a gold neck gathers the golden core (gold) over CostTime at the npc's core speed on its
    ///   cell, then the break is rolled and a successful one makes the core of that value;
    /// - a thunder or god neck gathers the tribulation cloud over CostTime (waitcloud counts down
    ///   from waitcloudMax, the cloud holding the neck's ThunderValue as its ling), then the cloud
    ///   strikes until its ling is spent; who still stands has broken through (a god neck taken
    ///   as ascension ascends);
    /// - a work or explore neck only begins: it is broken through by working or exploring.
    /// Cut off midway, the break counts as failed.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilBrokenNeck : ToilBase
    {
        /// <summary>
        /// Seconds left until the tribulation cloud has gathered (0 once it strikes).
        /// </summary>
        [JsonProperty]
        public float waitcloud;
        [JsonProperty]
        public float waitcloudMax;
        /// <summary>
        /// The golden core's value gathered so far.
        /// </summary>
        [JsonProperty]
        public float gold;

        [JsonProperty]
        private bool God;
        [JsonProperty]
        private float CostTime;
        [JsonProperty]
        private bool Began;

        public ToilBrokenNeck()
        {
        }

        /// <param name="god">A god neck is taken as ascension, not as one more tribulation.</param>
        public ToilBrokenNeck(bool god)
        {
            God = god;
        }

        private NpcPractice Practice
        {
            get
            {
                return npc.PropertyMgr.Practice;
            }
        }

        private static bool IsCloud(GongStageNeck neck)
        {
            return neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God;
        }

        public override string ToilAnimation
        {
            get
            {
                return "dazuo";
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            if (Began)
            {
                npc.IsBrokenNeck = true;
                Job.CantInterruptJob = true;
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            GongStageNeck neck = Practice.CurNeck;
            if (neck == null || !Practice.TouchNeck)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            // A neck whose time has run out comes whether its costs can be paid or not.
            bool paid = Practice.CheckNeckCondition();
            if (!paid && Practice.GetNeckCountdown() != 0f)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            if (paid)
            {
                Practice.BrokenNeckCost();
            }
            Began = true;
            npc.IsBrokenNeck = true;
            Job.CantInterruptJob = true;
            CostTime = Mathf.Max(1f, neck.CostTime);
            gold = 0f;
            waitcloud = 0f;
            waitcloudMax = 0f;

            if (neck.Kind == g_emGongBottleNeckType.Work || neck.Kind == g_emGongBottleNeckType.Explore)
            {
                Practice.BeginBroken();
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
            if (IsCloud(neck))
            {
                waitcloudMax = CostTime;
                waitcloud = waitcloudMax;
                if (Practice.JieCloudID == 0)
                {
                    Practice.AddJieCloud();
                }
                FabaoBase cloud = FightMgr.Instance.FabaoMgr.GetFaBao(Practice.JieCloudID);
                if (cloud != null)
                {
                    cloud.CloudDamage = neck.ThunderValue;
                    cloud.Ling = neck.ThunderValue;
                }
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, npc);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            GongStageNeck neck = Practice.CurNeck;
            if (neck == null || npc.IsDeath)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            if (IsCloud(neck))
            {
                FabaoBase cloud = Practice.JieCloudID != 0 ? FightMgr.Instance.FabaoMgr.GetFaBao(Practice.JieCloudID) : null;
                if (waitcloud > 0f)
                {
                    waitcloud -= dt;
                    float p = Mathf.Clamp01(1f - waitcloud / waitcloudMax);
                    SetProgress(p);
                    if (cloud != null)
                    {
                        cloud.SetJieCloudProgress(p);
                    }
                    if (waitcloud <= 0f)
                    {
                        waitcloud = 0f;
                        // The cloud breaks: it strikes until its ling is spent.
                        Practice.BeginBroken();
                    }
                    return;
                }
                if (cloud == null || !cloud.IsVaild)
                {
                    Finish();
                    unit.IsFinished = true;
                    m_bDid = true;
                    return;
                }
                if (cloud.CloudDamage > 0f)
                {
                    SetProgress(1f - cloud.Ling / cloud.CloudDamage);
                }
                return;
            }
            if (neck.Kind == g_emGongBottleNeckType.Gold)
            {
                gold += Practice.GoldEffectSpeed(npc.Key) * dt;
            }
            SetProgress(unit.keeptime / CostTime);
            if (unit.keeptime >= CostTime)
            {
                Finish();
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        /// <summary>
        /// The roll at the end: success breaks the neck, failure hurts as the neck says.
        /// </summary>
        private void Finish()
        {
            GongStageNeck neck = Practice.CurNeck;
            if (neck.Kind == g_emGongBottleNeckType.Gold)
            {
                if (World.RandomRate(Practice.GetBrokenRate(0, npc.Key)))
                {
                    NpcMgr.Instance.TriggerNpcStory("GoldSucceed", npc, null, null, false);
                    Practice.MakeGold(gold);
                }
                else
                {
                    Practice.BrokenNeckFailed();
                    NpcMgr.Instance.TriggerNpcStory("GoldFailed", npc, null, null, false);
                }
                return;
            }
            if (neck.Kind == g_emGongBottleNeckType.God && God)
            {
                if (World.RandomRate(Practice.GetBrokenRate(0, npc.Key)))
                {
                    NpcMgr.Instance.TriggerNpcStory("ThunderSucceed", npc, null, null, false);
                    Practice.BrokenNeck(true);
                }
                else
                {
                    Practice.BrokenNeckFailed();
                    NpcMgr.Instance.TriggerNpcStory("ThunderFailed", npc, null, null, false);
                }
                return;
            }
            Practice.TryBrokenNeck(0);
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (!Began)
            {
                return;
            }
            Began = false;
            npc.IsBrokenNeck = false;
            Job.CantInterruptJob = false;
            if (!m_bDid && !npc.IsDeath && Practice.TouchNeck)
            {
                Practice.BrokenNeckFailed();
            }
        }

        public override string GetToilKey()
        {
            return "brokenneck";
        }

        public override string GetDesc()
        {
            GongStageNeck neck = Practice.CurNeck;
            if (neck != null && IsCloud(neck))
            {
                return waitcloud > 0f ? TFMgr.Get("劫云汇聚") : TFMgr.Get("渡劫");
            }
            if (neck != null && neck.Kind == g_emGongBottleNeckType.Gold)
            {
                return TFMgr.Get("结丹");
            }
            return TFMgr.Get("突破瓶颈");
        }
    }
}
