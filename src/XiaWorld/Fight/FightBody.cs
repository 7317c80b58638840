/*
 * Gives a Thing, usually an Npc, its combat state: camp, current target, skill last-cast times,
 * launched fabao IDs and the timers that start and end fights. Step(dt) drives the body each tick.
 * It decays RunAway, drops invalid targets, scans for enemies inside WarningRange or runs the
 * attacker wait/fight countdown, keeps fabao launched, switches flight and lets bDaNeng Npcs
 * auto-cast skills. CastSkill only queues a cast into WaitCast, and DoCastSkill turns a
 * SkillCastData into damage or missiles through GetSkillTargets. Init must bind a Thing before
 * anything else runs, and OnPutDown/OnPickUp add and remove the body from FightMgr and the hit
 * events. The FB_* members let fabao aim at this body, and FB_BeHit applies their damage.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld.Fight
{
    [Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class FightBody : SLClassDataAddion<SL_FightBody>, IFaBaoTarget
    {
        #region

        /// <summary>
        /// IDs of fabao launched by this body, resolved through FightMgr.Instance.FabaoMgr;
        /// _CastFabao, CastFaboFromBag and CastFaboFromBagAll append to it, while CastUnexistFabao
        /// and RemoveFabaoID prune it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public List<int> FabaoIDs = new List<int>();

        /// <summary>
        /// Grid key where the current fight began, written by FightBegin and by the WarningRange
        /// scan in Step; Step drops the target once the Npc strays too far from this key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private int FightStartKey;

        /// <summary>
        /// Skill name to the World.TolSecond of its last cast. AddSkill inserts 0, RecoverCD stamps
        /// the current time and CheckSkillCast measures cooldown against it. It stays null until
        /// the first AddSkill.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, float> Skills;

        /// <summary>
        /// Skill set through SetNormalAttack; CallDNSkill never auto-casts it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public string NormalAttack;

        /// <summary>
        /// ID of the last Npc that hurt this body, written only by SetLastHit.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int LastHit;

        //逃跑
        [Newtonsoft.Json.JsonProperty]
        public float RunAway;

        #endregion

        #region 属性

        /// <summary>
        /// Set true by FightBegin and false by FightEnd; each of them returns early when the flag
        /// already has its value, so repeated calls do nothing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public bool IsFighting { get; private set; }

        /// <summary>
        /// Written by every FightBegin call, even one that returns early because a fight is on;
        /// only FightEnd clears it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public bool CantStop { get; private set; }

        /// <summary>
        /// The cast in progress; while it is non-null, CheckSkillCast(SkillCastData) refuses any
        /// new cast.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public SkillCastData Casting { get; set; }

        /// <summary>
        /// The queued cast; each CastSkill call overwrites it, and FightEnd clears it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public SkillCastData WaitCast { get; set; }

        /// <summary>
        /// Serialized half of Target; the Target getter rebuilds the Thing reference from this ID
        /// when the cached reference is empty, for example after loading.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int TargetID { get; set; }

        /// <summary>
        /// Raised when an idle attacker's AttackWait expires in Step; FightEnd lowers it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public bool AutoNext { get; set; }

        /// <summary>
        /// Turns on the AttackWait/AttackTime cycle in Step, which runs only when the WarningRange
        /// scan branch does not apply.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public bool IsAttacker { get; set; }


        /// <summary>
        /// Seconds an idle attacker still waits before starting a fight; SetTarget and FB_BeHit
        /// reset it to 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public float AttackWait { get; set; }

        /// <summary>
        /// Seconds of fighting left for an attacker; OnBeReduceDamage raises it to at least 30 when
        /// a non-player attacker is hurt.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public float AttackTime { get; set; }

        /// <summary>
        /// Value AttackWait is reloaded with when a fight times out or ends, provided
        /// ResetAttackTime is positive.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public float ResetAttackWait { get; set; }

        /// <summary>
        /// With ResetAttackTime 60 and ResetAttackWait 20, a timed-out fight is interrupted and the
        /// attacker waits 20 s, then fights for 60 s again.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public float ResetAttackTime { get; set; }

        /// <summary>
        /// Changed only through SetCamp; GetSkillTargets and ScanEnemy map it to the camp list they
        /// search.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public g_emFightCamp Camp { get; private set; }

        /// <summary>
        /// First launched fabao, or 0 when none is out.
        /// </summary>
        public int FabaoID
        {
            get
            {
                if (FabaoIDs.Count > 0)
                {
                    return FabaoIDs[0];
                }
                return 0;
            }
        }

        /// <summary>
        /// 0 while no Thing is bound.
        /// </summary>
        public int FB_ID
        {
            get
            {
                return BindThing != null ? BindThing.ID : 0;
            }
        }

        /// <summary>
        /// Set by Init; most members below read it without a null check.
        /// </summary>
        public Thing BindThing { get; private set; }

        public g_emFightBodyType BodyType { get; private set; }

        /// <summary>
        /// Filled by Init only when BindThing's ThingType is Npc, so it is null for buildings; Step
        /// and DoCastSkill return at once in that case.
        /// </summary>
        public Npc Npc { get; private set; }

        //警戒范围
        public float WarningRange { get; private set; }


        /// <summary>
        /// Cached reference behind Target; it is not serialized, unlike TargetID.
        /// </summary>
        Thing _Target;
        /// <summary>
        /// 需要切换Target，请用SetTarget，不要直接使用Target
        /// </summary>
        public Thing Target
        {
            // Looks the Thing up by TargetID only while the cache is empty; a failed lookup
            // returns null and is retried on the next read.
            get
            {
                if (_Target == null && TargetID > 0)
                {
                    _Target = ThingMgr.Instance.FindThingByID(TargetID);
                }
                return _Target;
            }
            // Assigning null clears both the cache and TargetID, so the getter does not bring the
            // old target back.
            set
            {
                if (value == null)
                {
                    _Target = null;
                    TargetID = 0;
                }
                else
                {
                    _Target = value;
                    TargetID = value.ID;
                }
            }
        }
        #endregion
        #region FaBaoTarget 接口

        /// <summary>
        /// Fabao aim at the bound Thing's ViewHitPos, so BindThing must be set.
        /// </summary>
        public Vector3 FB_TargetPos
        {
            get
            {
                return this.BindThing.ViewHitPos;
            }
        }
        public int FB_Key
        {
            get
            {
                return BindThing.Key;
            }
        }
        public g_emFaBaoTargetType FB_Type
        {
            get
            {
                return g_emFaBaoTargetType.FightBody;
            }
        }
        public int FB_LockCount { get; set; }
        /// <summary>
        /// Two rule sets. With no attacker, a non-player attacker or checkmod false, the Thing must
        /// be on the ground, alive, valid and selectable, and an Npc target must be in Normal
        /// health, or merely not a corpse when checkmod is false. For a player attacker with
        /// checkmod, AtkMode 1 accepts any health, AtkMode 0 needs Normal health, and other modes
        /// reject Npc targets. For example, an AtkMode 0 player Npc gets false against a downed
        /// enemy Npc.
        /// </summary>
        public bool FB_IsVaild(Npc from, bool checkmod = true)
        {
            if (from == null || !from.IsPlayerThing || !checkmod)
            {
                return BindThing != null && BindThing.AtG && !BindThing.IsDeath && BindThing.IsValid && BindThing.IsSelectAble && (Npc == null || Npc.HealthState == g_emNpcHealthState.Normal || (!Npc.IsCorpse && !checkmod));
            }
            return BindThing != null && BindThing.AtG && !BindThing.IsDeath && BindThing.IsValid && BindThing.IsSelectAble && (Npc == null || from.AtkMode == 1 || (from.AtkMode == 0 && Npc.HealthState == g_emNpcHealthState.Normal));
        }

        /// <summary>
        /// Constant 0, as is FB_TargetAng below.
        /// </summary>
        public float FB_TargetHeight
        {
            get
            {
                return 0;
            }
        }

        public float FB_TargetAng
        {
            get
            {
                return 0;
            }
        }


        #endregion

        #region SL

        /// <summary>
        /// Returns an empty SL_FightBody; with MemberSerialization.OptIn, only the [JsonProperty]
        /// members are written by Json.NET.
        /// </summary>
        public override SL_FightBody GetSaveData()
        {
            SL_FightBody b = new SL_FightBody();
            return b;
        }

        public override void LoadSaveData(SL_FightBody data)
        {
        }

        #endregion


        #region 逻辑
        /// <summary>
        /// Resolves one cast. It returns without effect when there is no Npc, the skill def is
        /// missing or its Shape is Buff. It then fires the SkillCast event and runs the optional
        /// SkillHelper script named by ClassName. Non-missile skills either drain a fabao (fid &gt;
        /// 0) or deal damage to the targets, which GetSkillTargets supplies when the caller gives
        /// none. Missile skills spawn missiles through MissileMgr.
        /// </summary>
        public void DoCastSkill(SkillCastData castdata, List<FightBody> targets = null, int fid = 0, Vector3? missilebegin = null)
        {
            if (Npc == null)
                return;
            FightSkillDef sd = FightMgr.Instance.GetSkillDef(castdata.Skill);
            if (sd == null || sd.Shape == g_emSkillShape.Buff)
                return;
            EventMgr.Instance.EventTrigger(g_emEvent.SkillCast, Npc, castdata.Skill);
            SkillHelper sh = null;
            if (!string.IsNullOrEmpty(sd.ClassName))
            {
                sh = FightMgr.Instance.GetSkillScript(sd.ClassName);
                if (sh != null)
                {
                    sh.Cast(sd, Npc);
                }
            }
            if (sd.Shape != g_emSkillShape.Missile)
            {
                if (fid > 0)
                {
                    FabaoBase f = FightMgr.Instance.FabaoMgr.GetFaBao(fid);
                    if (f != null)
                    {
                        Npc npc = Npc;
                        // For Npc-type casters the drain is Value × (1 + NpcFight_SpellPowerAddP);
                        // Value 10 with a property of 0.2 removes 12 ling from the fabao.
                        float cost = sd.Value * ((npc != null && npc.ThingType == g_emThingType.Npc) ? (1 + npc.GetProperty("NpcFight_SpellPowerAddP")) : 1);
                        if (f.IsJieCloud)
                        {
                            cost *= 1f;
                        }
                        f.AddLing(-cost);

                        // Effects play at the fabao's target position, not at a grid.
                        if (sd.BombEffect > 0)
                        {
                            EffectPool.Instance.GetEffect(sd.BombEffect, f.FB_TargetPos);
                        }
                        if (sd.HitEffect > 0)
                        {
                            EffectPool.Instance.GetEffect(sd.HitEffect, f.FB_TargetPos);
                        }
                    }
                    // Returns even when the fabao is not found, so a positive fid never reaches
                    // the target damage below.
                    return;
                }
                // Stays 0 when the caller passed targets, which skips the BombEffect and sh.Apply
                // at the center.
                int hitkey = 0;
                if (targets == null)
                {
                    // missile is false, so the Radius pass at the end of GetSkillTargets adds
                    // splash targets around cast.Key.
                    targets = Npc.FightBody.GetSkillTargets(castdata, out hitkey, false, sd.SelectCount);
                }

                if (sd.BombEffect > 0 && hitkey > 0)
                {
                    EffectPool.Instance.GetEffect(sd.BombEffect, GridMgr.Inst.Grid2Pos(hitkey));
                }
                


                // Script area effects need both a center grid and a script.
                if (hitkey > 0 && sh != null)
                {
                    sh.Apply(sd, hitkey, Npc);
                }
                if (targets != null && targets.Count > 0)
                {
                    
                    foreach (FightBody f in targets)
                    {
                        if (sd.NormalAtk > 0)
                        {
                            // Melee hits repeat five times when the target Npc is not a disciple
                            // and the caster is an elite enemy or a disciple, and hit once
                            // otherwise; i > 0 is false only for the first hit.
                            int count = 1;
                            if (f.Npc != null && (!f.Npc.IsDisciple && (Npc.IsEliteEnemy || Npc.IsDisciple)))
                            {
                                count = 5;
                            }

                            for (int i = 0; i < count; i++)
                            {
                                // GetValueAddv is evaluated again for every hit.
                                FightMgr.Instance.MeleeDamage(f, Npc, sd, i > 0, sh != null ? sh.GetValueAddv(sd, f, Npc) : 0);
                            }
                        }
                        else
                        {
                            // Skill damage repeats five times against any non-disciple Npc target
                            // whatever the caster is, and hits once against disciples and non-Npc
                            // bodies.
                            int count = 1;
                            if (f.Npc != null && !f.Npc.IsDisciple)
                            {
                                count = 5;
                            }
                            for (int i = 0; i < count; i++)
                            {
                                FightMgr.Instance.SkillDamageApply(f, Npc, sd, i > 0, sh != null ? sh.GetValueAddv(sd, f, Npc) : 0);
                            }
                        }
                        // Runs once per target, after all of that target's hits.
                        if (sh != null)
                        {
                            sh.FightBodyApply(sd, f, Npc);
                        }
                    }
                }
                else if (sd.HitEffect > 0)
                {
                    // With no target, the hit effect plays at the center grid instead.
                    EffectPool.Instance.GetEffect(sd.HitEffect, GridMgr.Inst.Grid2Pos(hitkey));
                }
            }
            else
            {
                // A fabao missile carries no grid key or thing ID, only the fabao id and start
                // position.
                if (fid > 0)
                {
                    FightMgr.Instance.MissileMgr.CreateMissile(sd, Npc, 0, 0, fid, missilebegin);
                    return;
                }
                FightDefine.SelectHelper helper = FightDefine.SelectHelpers[sd.SelectType];
                // For selections other than Point, one missile flies to each target's grid and ID.
                // If there is no target, a positive castdata.Key still gets a ground missile.
                // Point skills fire a single missile at castdata.Key and ThingID.
                if (helper.Type != g_emFightSkillTargetType.Point)
                {
                    int key = 0;
                    if (targets == null)
                    {
                        // missile is true, so only the primary selection is returned and the
                        // Radius pass is skipped.
                        targets = Npc.FightBody.GetSkillTargets(castdata, out key, true, sd.SelectCount);
                    }
                    if (targets != null && targets.Count > 0)
                    {
                        foreach (FightBody f in targets)
                        {
                            FightMgr.Instance.MissileMgr.CreateMissile(sd, Npc, f.BindThing.Key, f.BindThing.ID, 0, missilebegin);
                        }
                    }
                    else if (castdata.Key > 0)
                    {
                        FightMgr.Instance.MissileMgr.CreateMissile(sd, Npc, castdata.Key, 0, 0, missilebegin);
                    }
                }
                else
                {
                    FightMgr.Instance.MissileMgr.CreateMissile(sd, Npc, castdata.Key, castdata.ThingID, 0, missilebegin);
                }
            }
        }

        //获取目标
        public List<FightBody> GetSkillTargets(SkillCastData cast, out int centerkey, bool missile = false, int count = 0)
        {
            // Returns the bodies a cast hits and, through centerkey, the grid it centers on.
            // Friend and Player bodies search the Enemy list for Enemy-targeting skills and the
            // Friend list otherwise, and other camps do the reverse. Buff-kind skills and missing
            // Target, Thing or key return null. Unless Radius ≤ 0 or missile is set, every other
            // qualifying body within Radius of cast.Key is appended at the end.
            FightSkillDef sd = FightMgr.Instance.SkillTemplate.GetDef(cast.Skill);
            g_emFightCamp camp = g_emFightCamp.Enemy;
            if (Camp == g_emFightCamp.Friend || Camp == g_emFightCamp.Player)
            {
                // An enemy-camp caster with a non-Enemy skill searches the Enemy list, which is
                // its own side.
                camp = sd.TargetCamp == g_emFightSkillTargetTeam.Enemy ? g_emFightCamp.Enemy : g_emFightCamp.Friend;
            }
            else
            {
                camp = sd.TargetCamp == g_emFightSkillTargetTeam.Enemy ? g_emFightCamp.Friend : g_emFightCamp.Enemy;
            }
            // Assigned before the Buff return, since every return path must leave the out value
            // set.
            centerkey = 0;
            if (sd.Kind == g_emFightSkillKind.Buff)
                return null;
            FightDefine.SelectHelper sh = FightDefine.SelectHelpers[sd.SelectType];
            List<FightBody> list = new List<FightBody>();
            // Self adds this body and its own key.
            if (sh.Type == g_emFightSkillTargetType.Self)
            {
                list.Add(this);
                centerkey = BindThing.Key;
            }
            else if (sh.Type == g_emFightSkillTargetType.Target)
            {
                if (Target != null)
                {
                    list.Add(Target.FightBody);
                    centerkey = Target.Key;
                }
                else
                {
                    return null;
                }
            }
            else if (sh.Type == g_emFightSkillTargetType.Thing)
            {
                if (cast.Thing != null)
                {
                    list.Add(cast.Thing.FightBody);
                    centerkey = cast.Thing.Key;
                }
                else
                {
                    return null;
                }
            }
            else if (sh.Type == g_emFightSkillTargetType.Point || sh.Type == g_emFightSkillTargetType.Area)
            {
                // Point and Area add no body here and only validate the key; any bodies come from
                // the Radius pass.
                if (GridMgr.Inst.KeyVaild(cast.Key))
                {
                    centerkey = cast.Key;
                }
                else
                {
                    return null;
                }
            }
            else if (sh.Type == g_emFightSkillTargetType.AllNpc)
            {
                // With a count requested, the list is reordered randomly before filtering, so the
                // first count matches vary between casts.
                List<FightBody> fbs = FightMgr.Instance.GetFightBodys(camp);
                if (count != 0 && fbs != null)
                {
                    fbs.Sort((b1, b2) => { return World.RandomRange(-1, 1); });
                }
                // Keeps Npc bodies that are fighting, or disciples when SelectFight is 0, that are
                // selectable, within Radius of cast.Key (Radius 0 means no limit) and scored above
                // 0 by Con, and stops at count matches when count > 0.
                if (sh.Con != null && fbs != null)
                {
                    foreach (FightBody f in fbs)
                    {
                        if ((f.BodyType == g_emFightBodyType.Npc))
                        {
                            if (((sd.SelectFight == 0 && f.Npc.IsDisciple) || f.IsFighting) )
                            {
                                if (f.BindThing.IsSelectAble)
                                {
                                    if (sd.Radius == 0 || GridMgr.Inst.sqrDistance(f.FB_Key, cast.Key) <= sd.Radius * sd.Radius)
                                    {
                                        if (sh.Con(this, f) > 0)
                                        {
                                            list.Add(f);
                                            if (count > 0 && list.Count >= count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a Con, the camp list is used unfiltered, non-Npc bodies included,
                    // and list now refers to the list GetFightBodys returned.
                    list = fbs;
                }
            }
            else if (sh.Type == g_emFightSkillTargetType.AutoThing)
            {
                List<FightBody> lst = FightMgr.Instance.GetFightBodys(camp);
                FightBody finded = null;
                // Starting at float.MinValue lets the first passing body win whatever its score,
                // and the strict > below keeps the earlier of two equal scores.
                float newValue = float.MinValue;
                if (lst != null)
                {
                    if (sd.SelectType != "Random")
                    {
                        // The filter skips an idle body for a non-Enemy skill unless it is the
                        // caster, a body that is unselectable or fails FB_IsVaild, and an idle
                        // body when SelectFight > 0. Npc bodies also need TargetType Npc and must
                        // be fighting or a disciple. Buildings need TargetType Building, and
                        // Radius > 0 bounds the squared distance to cast.Key.
                        foreach (FightBody f in lst)
                        {
                            //按情况筛
                            if (((!f.IsFighting && sd.TargetCamp != g_emFightSkillTargetTeam.Enemy && f != this)) ||  !f.BindThing.IsSelectAble ||!f.FB_IsVaild(Npc)
                                || (!f.IsFighting && sd.SelectFight > 0))
                            {
                                continue;
                            }

                            //类型，战斗状态
                            if (f.BodyType == g_emFightBodyType.Npc)
                            {
                                if (sd.TargetType != g_emThingType.Npc || (!f.IsFighting && !f.Npc.IsDisciple))
                                {
                                    continue;
                                }
                            }
                            if (f.BodyType == g_emFightBodyType.Building)
                            {
                                if (sd.TargetType != g_emThingType.Building)
                                {
                                    continue;
                                }
                            }

                            //距离
                            if (sd.Radius > 0)
                            {
                                if (GridMgr.Inst.sqrDistance(f.FB_Key, cast.Key) > sd.Radius * sd.Radius)
                                {
                                    continue;
                                }
                            }

                            //优先级
                            float value = sh.Con(this, f);
                            if (value > newValue)
                            {
                                finded = f;
                                newValue = value;
                            }
                        }
                    }
                    else
                    {
                        // Random selection applies the same filter but collects every passing body
                        // instead of scoring them.
                        List<FightBody> temp = new List<FightBody>();
                        foreach (FightBody f in lst)
                        {
                            //按情况筛
                            if (((!f.IsFighting && sd.TargetCamp != g_emFightSkillTargetTeam.Enemy && f != this)) || !f.BindThing.IsSelectAble || !f.FB_IsVaild(Npc)
                                || (!f.IsFighting && sd.SelectFight > 0))
                            {
                                continue;
                            }

                            //类型，战斗状态
                            if (f.BodyType == g_emFightBodyType.Npc)
                            {
                                if (sd.TargetType != g_emThingType.Npc || (!f.IsFighting && !f.Npc.IsDisciple))
                                {
                                    continue;
                                }
                            }
                            if (f.BodyType == g_emFightBodyType.Building)
                            {
                                if (sd.TargetType != g_emThingType.Building)
                                {
                                    continue;
                                }
                            }

                            //距离
                            if (sd.Radius > 0)
                            {
                                if (GridMgr.Inst.sqrDistance(f.FB_Key, cast.Key) > sd.Radius * sd.Radius)
                                {
                                    continue;
                                }
                            }

                            temp.Add(f);
                        }
                        if (temp.Count > 0)
                        {
                            // One passing body is drawn at random as the primary target.
                            finded = temp[World.RandomRange(0, temp.Count)];
                            // For count > 1, count more random draws add distinct bodies, then the
                            // primary is removed so it can be appended last at the end of the
                            // method. With count 3 the result holds up to three others, followed
                            // by the primary.
                            if (count > 1)
                            {
                                list.Add(finded);
                                for (int i = 0; i < count; ++i)
                                {
                                    FightBody f = temp[World.RandomRange(0, temp.Count)];
                                    if (!list.Contains(f))
                                    {
                                        list.Add(f);
                                    }
                                }
                                list.Remove(finded);
                            }
                        }
                    }
                }
                if (finded != null)
                {
                    // The chosen body becomes the center, so centerkey follows its grid key.
                    list.Add(finded);
                    centerkey = finded.BindThing.Key;
                }
            }
            // Returning here keeps the selection alone; the splash pass below measures from
            // cast.Key, not from centerkey.
            if (sd.Radius <= 0 || missile)
            {
                return list;
            }
            // Applies the AutoThing filter again to the whole camp list and skips bodies already
            // chosen; with Radius 3, bodies within squared distance 9 of cast.Key are added.
            List<FightBody> lstresult = FightMgr.Instance.GetFightBodys(camp);
            if (lstresult != null)
            {
                foreach (FightBody t in lstresult)
                {
                    if (!t.FB_IsVaild(Npc) || !t.BindThing.IsSelectAble || (!t.IsFighting && sd.TargetCamp != g_emFightSkillTargetTeam.Enemy && t != this) || list.Contains(t))
                    {
                        continue;
                    }
                    if (!t.IsFighting && sd.SelectFight > 0)
                    {
                        continue;
                    }
                    if (t.BodyType == g_emFightBodyType.Npc)
                    {
                        if (sd.TargetType != g_emThingType.Npc || (!t.IsFighting && !t.Npc.IsDisciple))
                        {
                            continue;
                        }
                    }
                    if (t.BodyType == g_emFightBodyType.Building)
                    {
                        if (sd.TargetType != g_emThingType.Building)
                        {
                            continue;
                        }
                    }
                    if (sd.Radius > 0)
                    {
                        if (GridMgr.Inst.sqrDistance(t.FB_Key, cast.Key) > sd.Radius * sd.Radius)
                        {
                            continue;
                        }
                    }
                    list.Add(t);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the Thing a cast centers on and sets key to a grid for it. Auto and all-Npc
        /// selections use a walkable grid touching the Npc's own position. Self uses the Npc's own
        /// key, and Point/Area use cast.Key. Target uses a walkable grid touching the target from
        /// the Npc's key and falls back to the target's own key when that is 0. Thing uses cast.Key
        /// and cast.Thing. An empty SelectType gives null and key 0.
        /// </summary>
        public Thing GetSkillCastTarget(SkillCastData cast, out int key)
        {
            FightSkillDef sd = FightMgr.Instance.SkillTemplate.GetDef(cast.Skill);
            key = 0;
            if (string.IsNullOrEmpty(sd.SelectType))
            {
                return null;
            }
            FightDefine.SelectHelper sh = FightDefine.SelectHelpers[sd.SelectType];
            switch (sh.Type)
            {
                case g_emFightSkillTargetType.AutoThing:
                case g_emFightSkillTargetType.AllNpc:
                    key = Npc.GetWalkAbleTouchGrid(Npc.Key);
                    return null;
                case g_emFightSkillTargetType.Self:
                    key = Npc.Key;
                    return Npc;
                case g_emFightSkillTargetType.Point:
                case g_emFightSkillTargetType.Area:
                    key = cast.Key;
                    return null;

                case g_emFightSkillTargetType.Target:
                    if (Target == null)
                    {
                        return null;
                    }
                    key = Target.GetWalkAbleTouchGrid(Npc.Key);
                    if (key == 0)
                    {
                        key = Target.Key;
                    }
                    return Target;

                case g_emFightSkillTargetType.Thing:
                    key = cast.Key;
                    return cast.Thing;
            }
            return null;

        }

        /// <summary>
        /// Deducts LingCost × (1 + NpcFight_SpellLingCostAddP) from the Npc, the same amount
        /// CheckSkillCast requires, so a passed check can pay it.
        /// </summary>
        public void CostSkillLing(string skillname)
        {
            FightSkillDef sd = FightMgr.Instance.SkillTemplate.GetDef(skillname);
            float cost = sd.LingCost * (1 + Npc.GetProperty("NpcFight_SpellLingCostAddP"));
            Npc.AddLing(-cost);
        }
        //此技能是否可用
        public bool CheckSkillCast(SkillCastData cast)
        {
            // Adds three gates to the cooldown and ling test: no cast may be in progress,
            // Point/Area casts need a positive key, and Target/Thing casts need that Thing to be
            // valid. Self, AutoThing and AllNpc need no target data.
            if (Casting != null)
            {
                return false;
            }
            if (!CheckSkillCast(cast.Skill))
            {
                return false;
            }
            FightSkillDef sd = FightMgr.Instance.GetSkillDef(cast.Skill);
            FightDefine.SelectHelper sh = FightDefine.SelectHelpers[sd.SelectType];
            switch (sh.Type)
            {
                case g_emFightSkillTargetType.Self:
                case g_emFightSkillTargetType.AutoThing:
                case g_emFightSkillTargetType.AllNpc:
                    break;
                case g_emFightSkillTargetType.Point:
                case g_emFightSkillTargetType.Area:
                    if (cast.Key <= 0)
                    {
                        return false;
                    }
                    break;

                case g_emFightSkillTargetType.Target:
                    if (Target == null || !Target.IsValid)
                    {
                        return false;
                    }
                    break;
                case g_emFightSkillTargetType.Thing:
                    if (cast.Thing == null || !cast.Thing.IsValid)
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// A skill missing from Skills reads a last-cast time of 0 through TryGetValue.
        /// </summary>
        public bool CheckSkillCast(string skill)
        {
            string skillname = skill;
            float skilllastcasttime = 0;
            Skills.TryGetValue(skillname, out skilllastcasttime);
            FightSkillDef sd = FightMgr.Instance.GetSkillDef(skillname);
            float cost = sd.LingCost;
            if (Npc != null)
            {
                // This check scales LingCost by 1 plus the property, as CostSkillLing does. For
                // example, LingCost 20 with property 0.5 requires 30 ling.
                cost *= (1 + Npc.GetProperty("NpcFight_SpellLingCostAddP"));
            }

            // Zero-cost skills and bodies without an Npc skip the ling test.
            if (cost > 0 && Npc != null && Npc.LingV < cost)
            {
                return false;
            }
            float ttime = World.Instance.TolSecond;
            ItemThing weapon = null;
            // Normal attacks are timed by the equipped weapon: AttackSpeed 2 allows one every 0.5
            // s, measured from the last cast.
            if (sd.NormalAtk > 0)
            {
                weapon = Npc.Equip.GetWeapon();
                if (ttime - skilllastcasttime < 1 / weapon.AttackSpeed)
                {
                    return false;
                }
            }
            else
            {
                // Other skills wait GetSkillCD seconds, but a last-cast time of 0 (never cast)
                // skips the wait, so a new skill is ready at once.
                float cd = FightMgr.Instance.GetSkillCD(sd, Npc);
                if (ttime - skilllastcasttime < cd && skilllastcasttime > 0)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 逻辑

        /// <summary>
        /// Scans a radius of 300; player Npcs only pick bodies that are already fighting, while
        /// others take any enemy.
        /// </summary>
        public Thing FindNextTarget()
        {
            return ScanEnemy(300, Npc.IsPlayerThing);
        }

        //绑定
        public void Init(Thing bind, g_emFightBodyType type)
        {
            // Npc is set only for Npc-type Things. Player-owned, Wisdom-race, non-puppet Npcs
            // subscribe to both hit events, which OnFightBodyBeHit uses to defend others.
            BindThing = bind;
            BodyType = type;
            if (BindThing != null && BindThing.ThingType == g_emThingType.Npc)
            {
                Npc = BindThing as Npc;
                if (Npc != null && Npc.IsPlayerThing && Npc.Race.RaceType == g_emNpcRaceType.Wisdom && !Npc.IsPuppet)
                {
                    EventMgr.Instance.RegisterEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
                    EventMgr.Instance.RegisterEvent(g_emEvent.WillFightBodyBeHit, OnFightBodyBeHit);
                }
            }
        }

        /// <summary>
        /// Joins a fight when something else is hit. t is the Thing that was hit and objs[2] the
        /// attacking Npc (null if it is not an Npc). It bails out when the hit Thing is this Npc or
        /// when this Npc cannot act, has DefMode 0, is flagged NOFIGHT or has a broken neck. It
        /// also bails out when this Npc is already fighting or fleeing, the hit Npc is not a player
        /// thing, the current job cannot be interrupted, or the attacker is this Npc or shares its
        /// camp. A hit non-Npc Thing passes the player check whoever owns it.
        /// </summary>
        private void OnFightBodyBeHit(Thing t, object[] objs)
        {
            if (Npc == t)
            {
                return;
            }
            if (Npc == null || t == null || !Npc.CanDoAction || Npc.DefMode == 0 || Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOFIGHT))
            {
                return;
            }
            if (Npc.IsBrokenNeck)
            {
                return;
            }
            if (Npc.FightBody.IsFighting || RunAway > 0)
            {
                return;
            }
            if (t.ThingType == g_emThingType.Npc && !(t as Npc).IsPlayerThing)
            {
                return;
            }
            if (!Npc.JobEngine.CanInterruptJob())
            {
                return;
            }
            Npc attacker = objs[2] as Npc;
            if (attacker != null && Npc.Camp == attacker.Camp)//同一阵营
            {
                return;
            }
            if (attacker == Npc)
            {
                return;
            }
            // FightWith runs only when CheckEnemyVaild accepts the attacker.
            if (attacker != null && Npc.CheckEnemyVaild(attacker))
            {
                Npc.FightWith(attacker, false, false);
            }
        }

        public void SetWarningRange(float v)
        {
            WarningRange = v;
        }

        /// <summary>
        /// Resetting AttackWait lets an idle attacker start at once. Every launched fabao is
        /// retargeted to the new Thing's body; a null Thing clears the target but leaves the fabao
        /// aims unchanged.
        /// </summary>
        public void SetTarget(Thing t)
        {
            AttackWait = 0;
            Target = t;
            if (t != null && t.FightBody != null && FabaoIDs.Count > 0)
            {
                foreach (var fid in FabaoIDs)
                {
                    FabaoBase f = FightMgr.Instance.FabaoMgr.GetFaBao(fid);
                    if (f != null)
                    {
                        f.SetTarget(t.FightBody);
                    }
                }
            }
        }

        //设置攻击技能
        public void SetNormalAttack(string name)
        {
            // The previous normal attack is removed from Skills, cooldown entry included. This is
            // reached only when NormalAttack was set, which means AddSkill has already created the
            // dictionary. The new skill is added with normal true.
            if (!string.IsNullOrEmpty(NormalAttack))
            {
                RemoveSkill(NormalAttack);
            }
            AddSkill(name, true);
            NormalAttack = name;
        }

        //移除技能
        public void RemoveSkill(string name)
        {
            // A missing name is a no-op, but Skills must already exist.
            Skills.Remove(name);
        }

        //添加技能
        public void AddSkill(string name, bool normal = false)
        {
            // A duplicate name keeps its existing last-cast time. A new entry starts at 0, which
            // CheckSkillCast treats as ready, and only non-normal skills gained by non-visitor
            // player Npcs trigger the mini help.
            if (Skills == null)
            {
                Skills = new Dictionary<string, float>();
            }
            if (!Skills.ContainsKey(name))
            {
                Skills.Add(name, 0);
                if (!normal && Npc != null && Npc.IsPlayerThing && !Npc.IsVistor)
                {
                    UILogicMgr.Instance.ShowMiniHelp(37, true);
                }
            }
        }

        //放置
        public void OnPutDown()
        {
            // Registers with FightMgr and subscribes to the hit events under the same conditions
            // as Init.
            FightMgr.Instance.AddFightBody(this);
            if (Npc != null && Npc.IsPlayerThing && Npc.Race.RaceType == g_emNpcRaceType.Wisdom && !Npc.IsPuppet)
            {
                EventMgr.Instance.RegisterEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
                EventMgr.Instance.RegisterEvent(g_emEvent.WillFightBodyBeHit, OnFightBodyBeHit);
            }
        }

        //拿起
        public void OnPickUp()
        {
            // Unregisters and unsubscribes without checking whether subscription happened.
            FightMgr.Instance.RemoveFightBody(this);
            EventMgr.Instance.RemoveEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
            EventMgr.Instance.RemoveEvent(g_emEvent.WillFightBodyBeHit, OnFightBodyBeHit);
        }

        /// <summary>
        /// Setting the current camp again is a no-op. Otherwise FightMgr.ChangeCamp receives the
        /// previous camp, unless just is true.
        /// </summary>
        public void SetCamp(g_emFightCamp camp, bool just = false)
        {
            if (camp == Camp)
            {
                return;
            }
            g_emFightCamp old = Camp;

            Camp = camp;
            if (!just)
            {
                FightMgr.Instance.ChangeCamp(this, old);
            }
        }

        /// <summary>
        /// Stops for missing, locked or part Npcs before anything else, so none of the timers below
        /// advance for them.
        /// </summary>
        public void Step(float dt)
        {
            if (Npc == null)
                return;
            if (Npc != null && Npc.LockStep)
            {
                return;
            }

            if (Npc.IsPart)
                return;

            // RunAway counts down in seconds and is clamped at 0. It decays before the CanDoAction
            // check, so it also runs down while the Npc cannot act.
            if (RunAway > 0)
            {
                RunAway -= dt;
                if (RunAway < 0)
                {
                    RunAway = 0;
                }
            }


            if (BodyType != g_emFightBodyType.Npc || !Npc.CanDoAction)
            {
                return;
            }

            //检查是否无效
            if (Target != null)
            {
                // checkmod is false when the target is the Npc's KillNpc, so that target is kept
                // while it is not a corpse, even if it is downed.
                if (Target.IsDeath || !Target.IsValid || !Target.AtG || !Target.FightBody.FB_IsVaild(Npc, Target.ID != Npc.KillNpc)
                    || !Target.IsSelectAble)
                {
                    Target = null;

                }
            }


            // The warning scan needs a positive WarningRange, no NOFIGHT flag, an awake Npc and no
            // attacker fight time left; otherwise an attacker falls through to the countdown
            // branch below.
            if (WarningRange > 0 && !Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOFIGHT) && !Npc.IsSleeping && Npc.CanDoAction && AttackTime <= 0)
            {
                if (!IsFighting && !Npc.InDark && World.Instance.DayCount > 0)
                {
                    // A scan sets lastscan to now plus 0.5–1 s, and the next scan needs 1 s more.
                    // A scan at 100 s with a roll of 0.7 allows the next once TolSecond passes
                    // 101.7.
                    if (World.Instance.TolSecond - lastscan > 1f)
                    {
                        //扫描周围
                        Thing t = ScanEnemy(WarningRange, false);
                        if (t != null)
                        {
                            FightStartKey = Npc.Key;
                            Npc.FightWith(t);
                        }
                        lastscan = World.Instance.TolSecond + World.RandomRange(.5f, 1f);
                    }
                }
                else if (Target != null)
                {
                    // Leash: a squared distance of at least 4 × WarningRange² means twice the
                    // range from FightStartKey; with range 5 that is squared distance 100, or 10
                    // cells.
                    int dis = GridMgr.Inst.sqrDistance(FightStartKey, Npc.Key);
                    if (dis >= WarningRange * WarningRange * 4)
                    {
                        Target = null;
                    }
                }
            }
            else if (IsAttacker)
            {
                // An idle attacker's wait runs only while fight time remains; on expiry it raises
                // AutoNext and starts a fight with no given target.
                if (!IsFighting)
                {
                    if (AttackTime > 0)
                    {
                        AttackWait -= dt;
                        if (AttackWait <= 0)
                        {
                            AutoNext = true;
                            Npc.FightWith(null);
                        }
                    }
                }
                else
                {
                    // A fighting attacker's time runs down, then the fight is interrupted and the
                    // cycle reloads from the Reset values when they are set.
                    AttackTime -= dt;
                    if (AttackTime <= 0)
                    {
                        InterruptFight();
                        if (ResetAttackTime > 0)
                        {
                            AttackWait = ResetAttackWait;
                            AttackTime = ResetAttackTime;
                        }
                    }
                }
            }

            
            // Elite enemies launch every idle bag fabao while fewer than EliteEnemyFabaoCount are
            // out. Others relaunch missing equipped attack fabao whenever the launched count
            // differs from Equip.AtkFabaoCount.
            if (IsFighting && Npc.CanDoMagic())
            {
                if (Npc.IsEliteEnemy)
                {
                    if (FabaoIDs.Count < Npc.EliteEnemyFabaoCount)
                    {
                        CastFaboFromBagAll();
                    }
                }
                else if (FabaoIDs.Count != Npc.Equip.AtkFabaoCount)
                {
                    CastUnexistFabao();
                }

                if (Target != null)
                {
                    float dis = Vector2.Distance(Npc.Pos, Target.Pos);
                    // Take off, outside rooms only, when the target Npc flies or can use magic, or
                    // when the target is at least 5 units away. Land when the target is grounded
                    // and is not a disciple, or is not an Npc, and is closer than 3.75. Distances
                    // between 3.75 and 5 keep the current state.
                    if (!Npc.IsFlying && Npc.CanFly && (Target == null || (Target.ThingType == g_emThingType.Npc && ((Target as Npc).IsFlying || (Target as Npc).CanDoMagic()) || dis >= 5.0f)))
                    {
                        if (Npc.AtRoom == null)
                        {
                            Npc.EnterFlying();
                        }
                    }
                    else if (Npc.IsFlying && Target != null && (Target.ThingType != g_emThingType.Npc || (Target.ThingType == g_emThingType.Npc && !(Target as Npc).IsFlying && (Target as Npc).Rank != g_emNpcRank.Disciple)) && dis < 3.75f)
                    {
                        Npc.LeaveFlying();
                    }
                }
            }
            // Runs on every step that got past the early returns, whether or not the Npc is
            // fighting.
            CallDNSkill();
        }


        /// <summary>
        /// Earliest TolSecond at which CallDNSkill may auto-cast again.
        /// </summary>
        float DNNextSkillCastTime = 0;
        /// <summary>
        /// Index the circular skill scan starts from, randomized after each cast.
        /// </summary>
        int DNNextCheckSkillIdx = 0;
        /// <summary>
        /// Snapshot of the Skills keys, taken on first use and not rebuilt, so later AddSkill or
        /// RemoveSkill calls do not change it.
        /// </summary>
        string[] DNSkills = null;

        /// <summary>
        /// Auto-casting for bDaNeng Npcs that are fighting and have a target. It waits while a
        /// non-normal skill is casting or queued. The scan starts at DNNextCheckSkillIdx and wraps,
        /// so with four skills and index 2 it checks 2, 3, 0, 1. It skips normal skills and any
        /// that fail CheckSkillCast, and casts the first remaining one, Friendly skills on itself
        /// and others on the target. A cast delays the next one by 6–10 s. If no skill qualifies
        /// the time is not advanced and the scan repeats next step.
        /// </summary>
        private void CallDNSkill()
        {
            float ttime = World.Instance.TolSecond;
            if (DNNextSkillCastTime > ttime)
                return;
            if (IsFighting)
            {
                if (Npc.bDaNeng && Target != null)
                {
                    if (Casting != null)
                    {
                        if (!CheckNormalFightSkill(Casting.Skill))
                        {
                            return;
                        }
                    }
                    if (WaitCast != null)
                    {
                        if (!CheckNormalFightSkill(WaitCast.Skill))
                        {
                            return;
                        }
                    }
                    if (DNSkills == null)
                    {
                        DNSkills = new string[Skills.Count];
                        Skills.Keys.CopyTo(DNSkills, 0);
                    }
                    int maxcheck = DNSkills.Length;
                    int checkindex = 0;
                    while (checkindex < maxcheck)
                    {
                        string skillname = DNSkills[(checkindex + DNNextCheckSkillIdx) % maxcheck];
                        ++checkindex;
                        if (CheckNormalFightSkill(skillname))
                        {
                            continue;
                        }
                        if (!CheckSkillCast(skillname))
                        {
                            continue;
                        }
                        FightSkillDef sd = FightMgr.Instance.GetSkillDef(skillname);
                        g_emFightSkillTargetTeam tt = sd.TargetCamp;
                        if (tt == g_emFightSkillTargetTeam.Friendly)
                        {
                            CastSkill(skillname, Npc, Npc.Key);
                        }
                        else
                        {
                            CastSkill(skillname, Target, Target.Key);
                        }

                        DNNextSkillCastTime = ttime + World.RandomRange(6, 10);
                        DNNextCheckSkillIdx = World.RandomRange(0, maxcheck);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Normal skills are the NormalAttack and the two fixed shield and fabao skills.
        /// </summary>
        private bool CheckNormalFightSkill(string skill)
        {
            return skill == NormalAttack || skill == "NormalShield" || skill == "NormalFabao";
        }

        public void Destroy()
        {

        }

        /// <summary>
        /// TolSecond threshold for the next WarningRange scan in Step.
        /// </summary>
        float lastscan = 0;
        //扫描敌方
        Npc ScanEnmeyNpcZombie(float r)
        {
            // Zombie scan: physics colliders in radius r on the given layer mask are mapped to
            // Npcs, whatever their camp. It keeps living, valid, non-zombie Npcs in Normal health
            // in the same room, skips flyers unless this Npc flies and skips FIGHTHIDE. The
            // nearest by grid squared distance wins; a path check runs only for candidates closer
            // than the best so far.
            Npc finded = null;
            Collider2D[] cols = Physics2D.OverlapCircleAll(BindThing.Pos, r, 1024);
            if (cols != null)
            {
                float value = float.MaxValue;
                foreach (var c in cols)
                {
                    NpcView nv = c.GetComponentInParent<NpcView>();
                    if (nv == null || nv.npc == null)
                    {
                        continue;
                    }
                    Npc npc = nv.npc;
                    if (npc.IsDeath || !npc.IsValid || npc.IsZombie || npc.HealthState != g_emNpcHealthState.Normal)
                    {
                        continue;
                    }
                    if (npc.AtRoom != Npc.AtRoom)
                    {
                        continue;
                    }
                    if (!Npc.IsFlying && npc.IsFlying)
                    {
                        continue;
                    }
                    if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE))
                    {
                        continue;
                    }
                    int dis = GridMgr.Inst.sqrDistance(npc.Key, BindThing.Key);
                    if (dis > r * r)
                    {
                        continue;
                    }
                    if (dis < value)
                    {
                        if (BindThing.map.CheckPath(BindThing.Key, npc.Key, g_emPathEndMode.TouchOnly) > 0 )
                        {
                            value = dis;
                            finded = npc;
                        }                       
                    }
                }
            }
            return finded;
        }
        /// <summary>
        /// Predicate for FindIndex: the area is this Npc's guard area.
        /// </summary>
        bool CheckScanArea(AreaBase area)
        {
            return area != null && area.ID == Npc.GuardAreaId;
        }
        /// <summary>
        /// Picks the lowest score among opposing bodies, where score = squared distance + bonus −
        /// LingV/100. An Npc at squared distance 16 with LingV 500 scores 11, while a building at
        /// squared distance 4 gets +100 and scores 104 minus its LingV/100. The range check uses
        /// the raw squared distance before these adjustments.
        /// </summary>
        Thing ScanEnemy(float r, bool fighting = true)
        {
            if (Npc != null && Npc.IsZombie)
            {
                return ScanEnmeyNpcZombie(r);
            }
            // Player and Friend bodies search the Enemy list; every other camp searches the Friend
            // list.
            List<FightBody> lst = FightMgr.Instance.GetFightBodys((Camp == g_emFightCamp.Player || Camp == g_emFightCamp.Friend) ? g_emFightCamp.Enemy : g_emFightCamp.Friend);
            if (lst == null)
            {
                return null;
            }
            Thing finded = null;
            float value = float.MaxValue;
            foreach (var t in lst)
            {
                if (t.BindThing.IsDeath || !t.BindThing.IsSelectAble || !t.BindThing.IsValid || !t.FB_IsVaild(Npc) || t.BindThing.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSCAN))
                {
                    continue;
                }
                if (t.BindThing.AtRoom != Npc.AtRoom)
                {
                    continue;
                }

                if (fighting && !t.IsFighting)
                {
                    continue;
                }
                // A guarding Npc only takes targets standing inside a Guard area whose ID matches
                // its GuardAreaId.
                if (Npc.GuardAreaId > 0)
                {//检查区域二级权限
                    List<AreaBase> areas = AreaMgr.Instance.CheckAreas(t.BindThing.Key, "Guard");
                    if (areas == null)
                    {
                        continue;
                    }
                    if (areas.FindIndex(CheckScanArea) < 0)
                    {
                        continue;
                    }
                }
                bool isbigboss = false;
                float add = 0;
                if (t.BodyType == g_emFightBodyType.Building)
                {
                    if (Npc.IsZombie)
                    {
                        continue;
                    }
                    BuildingThing b = t.BindThing as BuildingThing;
                    // Buildings count only once Working or later, and never once destroyed.
                    if (b.BuildingState < g_emBuildingState.Working || b.BuildingState == g_emBuildingState.Destroied)
                    {
                        continue;
                    }
                    add = 100f;
                }
                else if (t.BodyType == g_emFightBodyType.Npc)
                {
                    Npc npc = t.BindThing as Npc;
                    if (!npc.CanDoAction || npc.IsPart || !Npc.CheckFightFly(npc) || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE) ||!Npc.CheckEnemyVaild(npc))
                    {
                        continue;
                    }

                    //动物不会主动攻击
                    if (npc.IsPassiveAttacker)
                    {
                        continue;
                    }
                    // Bosses get −1,000,000, so any reachable-range boss wins, and they skip the
                    // path check.
                    if (npc.IsBoss)
                    {
                        add = -1000000;
                        isbigboss = true;
                    }
                    if (npc.IsPart)
                    {
                        add = 1000;
                    }
                }

                float dis = GridMgr.Inst.sqrDistance(t.BindThing.Key, BindThing.Key);
                if (dis > r * r)
                {
                    continue;
                }
                dis += add - t.BindThing.LingV / 100f;
                if (dis < value)
                {
                    // The path check runs only when a candidate would beat the best so far.
                    if (isbigboss || BindThing.map.CheckPath(BindThing.Key, t.BindThing.Key, g_emPathEndMode.TouchOnly) > 0)
                    {
                        value = dis;
                        finded = t.BindThing;
                    }
                }
            }
            return finded;
        }
        #endregion

        #region 战斗
        /// <summary>
        /// CantStop is written before the early return, so a second call can change it mid-fight.
        /// Starting a fight makes the Npc fly when outside rooms, records the start grid, arms
        /// fight parts, refreshes the weapon and raises the shield visual for magic users.
        /// </summary>
        public void FightBegin(bool cantstop = false)
        {
            CantStop = cantstop;
            if (IsFighting)
            {
                return;
            }
            if (Npc.AtRoom == null)
            {
                Npc.EnterFlying();
            }
            IsFighting = true;
            FightStartKey = BindThing.Key;
            if (Npc.FightParts != null)
            {
                Npc.SetFightPartsFightState(true);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcWeapon, Npc);
            if (Npc.CanDoMagic() && Npc.view != null)
            {
                Npc.view.ShieldHit(null, true);
            }
        }

        /// <summary>
        /// CantStop is cleared even when no fight is on. Ending recalls fabao in mode None, lands
        /// the Npc, drops the target and both casts, and resets AutoNext. AttackTime is zeroed,
        /// then reloaded from the Reset values when ResetAttackTime is positive.
        /// </summary>
        public void FightEnd()
        {
            CantStop = false;

            if (!IsFighting)
            {
                return;
            }
            IsFighting = false;
            //法宝撤回
            RecallFaBao();

            if (Npc != null)
            {
                Npc.LeaveFlying();
            }
            Target = null;
            WaitCast = null;
            Casting = null;
            AutoNext = false;
            if (AttackTime > 0)
            {
                AttackTime = 0;
            }
            if (ResetAttackTime > 0)
            {
                AttackTime = ResetAttackTime;
                AttackWait = ResetAttackWait;
            }
            if (Npc.FightParts != null)
            {
                Npc.SetFightPartsFightState(false);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcWeapon, Npc);
            if(Npc.CanDoMagic() && Npc.view != null)
            {
                Npc.view.CloseShield();
            }
        }

        /// <summary>
        /// A running JobFight is interrupted through the job engine; otherwise the Npc lands and
        /// FightEnd runs directly.
        /// </summary>
        public void InterruptFight()
        {
            if (Npc.JobEngine.CurJob != null && Npc.JobEngine.CurJob.jobdef == JobMgr.Instance.GetDef("JobFight"))
            {
                Npc.JobEngine.InterruptJob("InterruptFight");
            }
            else
            {
                Npc.LeaveFlying();
                FightEnd();
            }
        }
        #endregion


        #region FaBao
        public void RemoveFabaoID(int id)
        {
            // Removes the first matching ID, or nothing when the ID is absent.
            FabaoIDs.Remove(id);
        }
        /// <summary>
        /// Iterates a snapshot, so the loop is unaffected if FabaoIDs changes during Recall. Only
        /// fabao whose Mode equals mode are recalled and returned, and no IDs are removed here.
        /// </summary>
        public List<FabaoBase> RecallFaBao(bool kill = false,g_emFaBaoMode mode = g_emFaBaoMode.None)
        {
            List<int> lst = new List<int>(FabaoIDs);
            List<FabaoBase> lstfabao = new List<FabaoBase>();
            foreach (int fid in lst)
            {
                FabaoBase f = FightMgr.Instance.FabaoMgr.GetFaBao(fid);
                if (f != null && f.Mode == mode)
                {
                    lstfabao.Add(f);
                    f.Recall(kill);
                }
            }
            return lstfabao;
        }

        /// <summary>
        /// Collects equipped attack fabao with nonzero ling, keyed by item ID. Items that already
        /// have a launched fabao are removed from that set, and IDs whose fabao or FromItem is
        /// missing are logged and pruned. The items left are launched. With items 11 and 12
        /// equipped and a fabao from 11 already out, only 12 is launched.
        /// </summary>
        public void CastUnexistFabao(Vector3? beginpos = null, g_emFaBaoMode fabaoMode = g_emFaBaoMode.None)
        {
            if (Npc == null || !Npc.CanDoMagic()) { return; }
            Dictionary<int, ItemThing> fiah = new Dictionary<int, ItemThing>();
            foreach (var kv in GameDefine.AtkFabaoEquipTypes)
            {
                ItemThing t = Npc.GetEquip(kv);
                if (t != null)
                {
                    // An equipped fabao with no ling is never launched.
                    if (t.LingV == 0)
                    {
                        continue;
                    }
                    fiah[t.ID] = t;
                }
            }
            List<int> lstremove = null;
            foreach (var fid in FabaoIDs)
            {
                var f = FightMgr.Instance.FabaoMgr.GetFaBao(fid);

                if (f == null || f.FromItem == null)
                {
                    string strError = string.Format("fb Id:{0} FromItem:{1}", f == null ? "null":f.ID.ToString(), "null");
                    GException.G_LogProcessError(false, strError);
                    lstremove = lstremove ?? new List<int>();
                    lstremove.Add(fid);
                    continue;
                }
                else
                {
                    fiah.Remove(f.FromItem.ID);
                }
            }
            if (lstremove != null)
            {
                // Pruning happens after the loop because FabaoIDs cannot change while it is being
                // enumerated.
                foreach( int fid in lstremove)
                {
                    FabaoIDs.Remove(fid);
                }
                lstremove = null;
            }

            foreach (var ii in fiah.Values)
            {
                _CastFabao(ii, fabaoMode, beginpos);
            }
        }
        //从装备栏发射
        FabaoBase _CastFabao(ItemThing fabao, g_emFaBaoMode mode = g_emFaBaoMode.None, Vector3? beginpos = null)
        {
            // The new fabao aims at the current target when there is one, and its ID is recorded
            // so it can be recalled later.
            FabaoBase f;
            f = FightMgr.Instance.FabaoMgr.CreateFaBao(fabao, BindThing, 0, mode, beginpos);
            if (Target != null && Target.FightBody != null)
            {
                f.SetTarget(Target.FightBody);
            }
            FabaoIDs.Add(f.ID);
            return f;
        }

        public void CastFabao(Vector3? beginpos = null, g_emFaBaoMode fabaoMode = g_emFaBaoMode.None)
        {
            CastUnexistFabao(beginpos, fabaoMode);
        }

        //从背包发射
        public FabaoBase CastFaboFromBag(ItemThing item, g_emFaBaoMode mode = g_emFaBaoMode.None)
        {
            // Unlike _CastFabao, this sets no target and no start position.
            FabaoBase f = FightMgr.Instance.FabaoMgr.CreateFaBao(item, BindThing, 0, mode);
            FabaoIDs.Add(f.ID);
            return f;
        }

        /// <summary>
        /// Launches every bag fabao that is not already fighting. With both beginpos and offset
        /// set, each launch adds a random ±offset per axis to beginpos, so the jitter accumulates
        /// from one launch to the next.
        /// </summary>
        public List<FabaoBase> CastFaboFromBagAll(g_emFaBaoMode mode = g_emFaBaoMode.None, Vector3? beginpos = null, Vector3? offset = null)
        {
            List<FabaoBase> l = new List<FabaoBase>();
            foreach (var t in Npc.Bag.m_lisItems)
            {
                if (t == null || !t.IsFaBao || t.Fabao.IsFighting)
                {
                    continue;
                }
                if (beginpos != null && offset != null)
                {
                    beginpos += new Vector3(World.RandomRange(-((Vector3)offset).x, ((Vector3)offset).x), World.RandomRange(-((Vector3)offset).y, ((Vector3)offset).y), World.RandomRange(-((Vector3)offset).z, ((Vector3)offset).z));
                }
                FabaoBase f = FightMgr.Instance.FabaoMgr.CreateFaBao(t, BindThing, 0, mode, beginpos);
                FabaoIDs.Add(f.ID);
                l.Add(f);
            }
            return l;
        }

        /// <summary>
        /// The first attack fabao is preferred; otherwise the item in the Weapon slot is returned.
        /// </summary>
        public ItemThing GetWeapon()
        {
            ItemThing ui = Npc.GetFirstAtkFabao();
            if (ui != null)
            {
                return ui;
            }
            return Npc.GetEquip(g_emEquipType.Weapon);
        }

        #endregion

        #region 技能

        /// <summary>
        /// Always overwrites WaitCast and returns true, without checking cooldown or ling. A
        /// non-interruptible skill cancels a Casting that is interruptible; an interruptible one
        /// leaves Casting alone.
        /// </summary>
        public bool CastSkill(string name, Thing who = null, int key = 0)
        {
            WaitCast = new SkillCastData() { Skill = name, Thing = who, TargetKey = key };
            FightSkillDef sd = FightMgr.Instance.SkillTemplate.GetDef(name);
            if (sd.CanInterrupt <= 0)
            {
                if (Casting != null)
                {
                    FightSkillDef csd = FightMgr.Instance.SkillTemplate.GetDef(Casting.Skill);
                    if (csd.CanInterrupt > 0)
                    {
                        Casting = null;
                    }
                }
            }
            return true;
        }

        public void RecoverCD(string name)
        {
            // Stamping the current time starts the cooldown CheckSkillCast measures, and the
            // indexer adds the entry if it is missing.
            Skills[name] = World.Instance.TolSecond;
        }


        #endregion
        /// <summary>
        /// Reaction to taking damage. Parts and puppets only record the attacker. A non-player body
        /// that is not fleeing may strike back or flee, and one already fleeing restarts the flee
        /// job. A player body fights back or flees. Every branch that passes the first three checks
        /// ends in SetLastHit.
        /// </summary>
        public void OnBeReduceDamage(Npc from)
        {
            if (BodyType != g_emFightBodyType.Npc)
            {
                return;
            }
            if (Npc.IsPart)
            {
                SetLastHit(from);
                return;
            }
            if (Npc.IsPuppet)
            {
                SetLastHit(from);
                return;
            }
            if (!Npc.IsPlayerThing && RunAway <= 0)
            { //非玩家单位
                if (IsAttacker)
                {
                    // An AttackTime of 12 becomes 30, while 45 stays 45.
                    AttackTime = Mathf.Max(30, AttackTime); //30秒
                }
                // Retaliation is considered only with no target, a non-Npc target, or a target
                // that is fleeing or flagged RUNAWAY.
                if (Target == null || (Target.ThingType != g_emThingType.Npc || (Target.ThingType == g_emThingType.Npc && (Target.FightBody.RunAway > 0 || (Target as Npc).HasSpecialFlag(g_emNpcSpecailFlag.FLAG_RUNAWAY)))))
                {
                    if (from != null)
                    {
                        // Striking back needs an Npc attacker on the same flight layer, or a
                        // flying attacker this Npc can reach by flying, and succeeds with the
                        // race's StrikeBack chance; failing that, an Npc with no target flees
                        // unless it is flagged NOTRUNAWAY.
                        if (from.ThingType == g_emThingType.Npc && (from.IsFlying == Npc.IsFlying || (from.IsFlying && Npc.CanFly)) && World.RandomRate(Npc.Race.StrikeBack))
                        {
                            Npc.FightWith(from);
                        }
                        else if (Target == null && !Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOTRUNAWAY))
                        {
                            Npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, new object[] { true }));
                        }
                    }
                }
            }
            else if (RunAway > 0 && !Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOTRUNAWAY))
            {
                Npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, new object[] { true }));
            }
            else if (from != null)
            {
                // A player Npc fights back unless flagged RUNAWAY, provided it is an idle
                // magic-capable disciple or holds a real weapon.
                if (!Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_RUNAWAY) && ((!IsFighting && Npc.Rank == g_emNpcRank.Disciple && Npc.CanDoMagic()) || Npc.Equip.GetEquipReal(g_emEquipType.Weapon) != null))
                {
                    Npc.FightWith(from, false, true);
                }
                else if (Npc.HealthState == g_emNpcHealthState.Normal && !Npc.FightBody.IsFighting && !Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOTRUNAWAY))
                {
                    // Fleeing is not restarted while the current job is already JobRunAway.
                    if (Npc.JobEngine.CurJob == null || Npc.JobEngine.CurJob.jobdef.Name != "JobRunAway")
                    {
                        Npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, new object[] { true }));
                    }
                }
            }
            SetLastHit(from);
        }

        /// <summary>
        /// Reusable buffer for FB_BeHit, cleared before and after use.
        /// </summary>
        private List<PhysicalLableDef> dlabes = new List<PhysicalLableDef>();

        public void SetLastHit(Npc from)
        {
            // Null attackers and attackers whose ThingType is not Npc leave LastHit unchanged.
            if (from == null || from.ThingType != g_emThingType.Npc)
            {
                return;
            }
            LastHit = from.ID;
        }

        #region IFaBaoTarget

        /// <summary>
        /// Applies a fabao hit and returns whether it landed. An Npc that is neither in Normal nor
        /// Demon health and not yet dead is killed outright, which counts as a hit. Otherwise
        /// ReduceDamage runs with the fabao's power, and for non-Npc Things it still runs but the
        /// result is false.
        /// </summary>
        public bool FB_BeHit(FabaoBase fabao)
        {
            AttackWait = 0;
            if (BindThing.ThingType != g_emThingType.Npc)
            {
                EffectPool.Instance.GetEffect(10001, BindThing.ViewPos, 2);
            }
            if (Npc != null && (Npc.HealthState != g_emNpcHealthState.Normal && Npc.HealthState != g_emNpcHealthState.Demon && !Npc.IsDeath))
            {
                Npc.PropertyMgr.BodyData.Kill();
                return true;
            }
            if (BindThing.ReduceDamage(fabao.GetPower(), fabao.OwnerNpc, fabao.FromItem.ElementKind, g_emDamageSource.Attack) && Npc != null)
            {
                if (Npc != null)
                {
                    // Non-disciples take five rolls from the fabao damage table and disciples one,
                    // followed by a single element roll.
                    int count = 1;
                    if (!Npc.IsDisciple)
                    {
                        count = 5;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        GameDefine.RandomDamage(Npc, FightMgr.Instance.GetFightDamages_Fabao(), 1, string.Format(TFMgr.Get("{0}的{1}"), fabao.Owner.GetName(), fabao.FromItem.GetName()), true, 1f);
                    }
                    GameDefine.RandomDamage(Npc, FightMgr.Instance.GetFightDamages_Element(fabao.FromItem.ElementKind), 1, string.Format(TFMgr.Get("{0}的{1}"), fabao.Owner.GetName(), fabao.FromItem.GetName()), true, 1f);
                    // One extra roll comes from a random physical label of the fabao item that
                    // defines damages; labels without damages are never picked.
                    if (fabao.FromItem != null && fabao.FromItem.Fabao != null && fabao.FromItem.Fabao.OitemDef != null && fabao.FromItem.Fabao.OitemDef.Item != null && fabao.FromItem.Fabao.OitemDef.Item.PhysicalLables != null)
                    {
                        dlabes.Clear();
                        List<string> lbls = fabao.FromItem.Fabao.OitemDef.Item.PhysicalLables;
                        if (lbls.Count > 0)
                        {
                            foreach (var lbl in lbls)
                            {
                                PhysicalLableDef plab = ThingMgr.Instance.GetPhysicalLable(lbl);
                                if (plab != null)
                                {
                                    if (plab.Damages != null && plab.Damages.Count > 0)
                                    {
                                        dlabes.Add(plab);
                                    }
                                }
                            }
                        }
                        if (dlabes.Count > 0)
                        {
                            PhysicalLableDef plab = dlabes[World.RandomRange(0, dlabes.Count)];
                            GameDefine.RandomDamage(Npc, plab.Damages, 1, string.Format(TFMgr.Get("{0}的{1}"), fabao.Owner.GetName(), fabao.FromItem.GetName()), true, 1f);
                            dlabes.Clear();
                        }
                    }
                    SetLastHit(fabao.OwnerNpc);
                }
                return true;
            }
            return false;
        }



        #endregion

    }
}
