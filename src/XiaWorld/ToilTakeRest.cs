/*
 * Puts an NPC to sleep, optionally as treatment, raising its Rest need each step at a rate set by
 * the bed's rest effectiveness and a recovery property. Sleep ends when rest reaches 100, on a
 * nightmare, when the bed becomes invalid, or, for player-owned Wisdom-race NPCs outside the Sleep
 * or Event time plan, once the returned rest value passes 30. In treatment mode, poor health keeps
 * the NPC asleep past every end except the invalid bed. Along the way it adds moods for shared
 * beds, disturbance, temperature, dreams and a missing bed or room, and it listens for a global
 * disturbance event while the toil is active.
 */
using XiaWorld.SaveLoad;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilTakeRest : ToilBase
    {
        /// <summary>
        /// Bed in use. It is saved as an ID and resolved again after load, and on entry it is taken
        /// from the building the NPC is in if that building is a bed.
        /// </summary>
        BuildingThing SleepBuilding;
        [JsonProperty]
        float dreamtime;
        [JsonProperty]
        bool dream;
        [JsonProperty]
        bool isDisturbed;
        [JsonProperty]
        bool treat;
        public ToilTakeRest()
        { }
        public ToilTakeRest(bool treatrest = false)
        {
            treat = treatrest;
        }

        public override string ToilAnimation
        {
            get
            {
                if(npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                {
                    if (World.RandomRate(0.6f))
                        return "sleep001";
                    return "sleep002";
                }    
                else
                    return "Sleep";
            }
        }
        protected override void OnGetSaveData(SL_Toil data)
        {
            if(SleepBuilding != null)
                data.nP1 = SleepBuilding.ID;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            SleepBuilding = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as BuildingThing; 
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            Job.NeedCMD = false;
            npc.IsSleeping = true;
            dreamtime = World.RandomRange(30f, 100f);

            if(treat)
                npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_TREATSLEEP, 1);

            if (npc.InBuilding != null && npc.InBuilding.def.Building.IsBed > 0 && SleepBuilding == null)
                SleepBuilding = npc.InBuilding;
            if (SleepBuilding != null)
            {
                // Result codes as handled here: 0 marks the sleep disturbed with SleepWithWhat,
                // and 2 or 3 add SleepWithSpouse or SleepWithLover naming the first other owner of
                // the bed. Other values add nothing.
                int sharedresult = GameDefine.CanShareThisBed(SleepBuilding, npc);
                if (sharedresult == 0)
                {
                    isDisturbed = true;
                    npc.AddMood("SleepWithWhat", string.Empty);
                }
                if (sharedresult == 2 || sharedresult == 3)
                {
                    Npc otherowner = null;
                    foreach (Npc o in SleepBuilding.Owners)
                    {
                        if (o != npc)
                        {
                            otherowner = o;
                            break;
                        }
                    }
                    if (sharedresult == 2)
                        npc.AddMood("SleepWithSpouse", (otherowner as Npc).GetName());
                    if (sharedresult == 3)
                        npc.AddMood("SleepWithLover", (otherowner as Npc).GetName());
                }
            }
            // Registered on entry and paired with the RemoveEvent call in OnLeaveToil.
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcSleepBeDisturbed, OnSleepBeDisturbed);
        }
        private void OnSleepBeDisturbed(Thing t, object[] objs)
        {
            // The event is global, so events for other things are ignored, as are events for this
            // NPC when its health state is not Normal.
            if (t != npc || npc.HealthState != g_emNpcHealthState.Normal)
                return;
            npc.AddMood("Sleep3", string.Empty);
            isDisturbed = true ;
        }

        private float damagecheck;
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // keeptreat holds the NPC asleep in treatment mode. It is set while the health state
            // is not Normal, in which case the job also cannot be interrupted, or while the health
            // value is below 0.7.
            bool keeptreat = false;
            if(treat)
            {
                if(npc.HealthState != g_emNpcHealthState.Normal)
                {
                    Job.CantInterruptJob = true;
                    keeptreat = true;
                }
                else
                {
                    Job.CantInterruptJob = false;
                    if (npc.HealthValue< 0.7f)
                        keeptreat = true;
                }
            }
            // Progress shows the Rest need on a 0 to 100 scale, e.g. 45 shows as 0.45. It is not
            // updated while treatment keeps the NPC asleep.
            if (!keeptreat)
                SetProgress(npc.Needs.GetNeedValue(g_emNeedType.Rest) / 100f);

            // A bed that became invalid ends the sleep as completed, even in treatment mode, with
            // a disturbed mood.
            if ((SleepBuilding != null && !SleepBuilding.IsValid))
            {
                isDisturbed = true;
                npc.AddMood("Sleep3", string.Empty);
                unit.IsFinished = true;
                m_bDid = true;
                SleepBuilding = null;
                return;
            }
            damagecheck += dt;
            // The bad-room roll runs once dt accumulates past 1, and only at night inside a room.
            // Its per-roll chances are 0.0001, 0.0002 and 0.0005 for Bad, VeryBad and Worst feng
            // shui.
            if(damagecheck > 1f)
            {
                damagecheck = 0f;
                if (npc.AtRoom != null && World.Instance.IsNight())
                {
                    float damagechance = 0f;
                    g_emFengshuiRank fr = npc.AtRoom.FengShui;
                    if (fr == g_emFengshuiRank.Bad)
                        damagechance = 0.0001f;
                    if (fr == g_emFengshuiRank.VeryBad)
                        damagechance = 0.0002f;
                    if (fr == g_emFengshuiRank.Worst)
                        damagechance = 0.0005f;
                    if (damagechance > 0f && World.RandomRate(damagechance))
                    {
                        if (npc.IsDisciple)
                        {
                            npc.PropertyMgr.BodyData.RandomDamage(1f, "LingSpillsInjury", g_emBodyPartKind.Meridian, TFMgr.Get("凶宅"));
                        }
                        else
                        {
                            npc.PropertyMgr.BodyData.AddDamage("Heart", "Palpitation", 1f, from: TFMgr.Get("凶宅"));
                        }
                    }
                }
            }


            // Sleeping without a bed, or on a bed with no positive effectiveness, recovers at 0.7.
            float restPointEffectiveness = 0.7f;
            if (SleepBuilding != null && SleepBuilding.RestEffectiveness > 0f)
                restPointEffectiveness = SleepBuilding.RestEffectiveness;
            float temp = npc.map.GetTemperature(npc.Key);
            // Cold disturbs only at 10 below ComfyTMin, while heat disturbs as soon as ComfyTMax
            // is exceeded. Both re-add their mood on every step the condition holds.
            if (temp < npc.GetProperty("ComfyTMin") - 10f)
            {
                isDisturbed = true;
                npc.AddMood("Sleep4", string.Empty);
            }
            if (temp > npc.GetProperty("ComfyTMax"))
            {
                isDisturbed = true;
                npc.AddMood("Sleep5", string.Empty);
            }
            // Example: effectiveness 1, dt 0.5 and a recovery constant of 2 add 0.417 × 1 × 0.5 ×
            // 2 ≈ 0.417 rest.
            float realget = npc.Needs.AddNeedValue(g_emNeedType.Rest, 0.417f * restPointEffectiveness * dt * npc.GetProperty("FatigueRecoveryConstant"));
            if (realget >= 100f && !keeptreat)
            {
                if (!isDisturbed)
                    npc.AddMood("Sleep1", string.Empty);
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
            // The dream roll happens once per toil. A nice dream and a nightmare can both fire in
            // the same roll; the nightmare is applied last and leaves isDisturbed true. Each
            // chance adds the NPC property to entry 5 or 4 of the school feng shui table.
            if (!dream && unit.keeptime >= dreamtime)
            {
                dream = true;
                float extNDP = 0f;
                float extND = 0f;
                if (World.RandomRate(npc.GetProperty("NiceDreamHappenPercent") + extNDP + GameDefine.SchoolFengShuiEffect[(int)SchoolMgr.Instance.FengShui][5]))
                {
                    isDisturbed = false;
                    npc.AddMood("Sleep8", string.Empty);
                }
                if (World.RandomRate(npc.GetProperty("NightmareHappenPercent") + extND + GameDefine.SchoolFengShuiEffect[(int)SchoolMgr.Instance.FengShui][4]))
                {
                    isDisturbed = true;
                    npc.AddMood("Sleep2", string.Empty);
                    if (!keeptreat)
                    {
                        unit.IsFinished = true;
                        m_bDid = true;
                        return;
                    }
                }
            }

            // Player-owned Wisdom NPCs are woken outside the Event and Sleep time plans once rest
            // passes 30, unless treatment holds them.
            if(npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                g_emTimePlanning timeplanning = SchoolMgr.Instance.GetTimePlanning();
                if (!keeptreat && timeplanning != g_emTimePlanning.Event && timeplanning != g_emTimePlanning.Sleep && realget>30f)
                {
                    unit.IsFinished = true;
                    m_bDid = true;
                    return;
                }
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // Leaving clears the treatment flag and the sleeping state, takes the NPC out of any
            // building and unregisters the disturbance handler. Sleeping without a bed or outside
            // a room adds further moods, and an unfinished sleep adds Sleep3.
            npc.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_TREATSLEEP);
            npc.IsSleeping = false;
            npc.JumpOutFromBuilding(false);
            EventMgr.Instance.RemoveEvent(g_emEvent.NpcSleepBeDisturbed, OnSleepBeDisturbed);
            if(SleepBuilding == null)
            {
                npc.AddMood("Sleep6", string.Empty);
                isDisturbed = true;
            }
            if (npc.AtRoom == null)
            {
                npc.AddMood("Sleep7", string.Empty);
                isDisturbed = true;
            }
            if (!m_bDid)
                npc.AddMood("Sleep3", string.Empty);
        }
        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("睡觉"));
        }
        public override string GetToilKey()
        {
            return "sleep";
        }
    }
}
