/*
 * Runs one flying weapon (or, in Jie mode, a lightning cloud) in a fight. Init builds either the
 * cloud view or the weapon object and a table that maps each state to a handler. Each Step then
 * picks or refreshes a target with FindTarget, runs the handler for the current state, and steers
 * Pos toward the heading that handler set. Ling is stored on FromItem: hits drain it, and idle
 * time near the owner refills it from the owner. SetTarget keeps the lock counts that FindTarget
 * uses to spread attackers. KillSelf marks the instance invalid, and Destroy releases its object
 * and target lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld.Fight
{
    public class FabaoBase : IFaBaoTarget
    {
        /// <summary>
        /// Used only by the cloud: the first Step always places it above the owner, even when the
        /// owner cannot act and the cloud is already running.
        /// </summary>
        private bool nopos = true;
        public int ID { get; private set; }
        public bool IsVaild { get; private set; }
        public Thing Owner { get; private set; }
        public Npc OwnerNpc { get; private set; }
        public IFaBaoTarget Target { get; private set; }
        public g_emFaBaoState State { get; set; }
        public float MoveSpeed { get; private set; }
        public float RotSpeed { get; private set; }
        public Vector3 Pos { get; private set; }
        public float Ang { get; private set; }
        /// <summary>
        /// Heading chosen by the state handlers; Step turns Ang toward it at the rotation speed.
        /// </summary>
        private float TargetAng;
        /// <summary>
        /// Step resets this to 0 every call; handlers set random jitter, which is added after the
        /// turn toward TargetAng.
        /// </summary>
        public float AngOffset { get; private set; }
        public g_emFightCamp Camp { get; private set; }
        /// <summary>
        /// Written only by SetJieCloudProgress, and only before the cloud starts running.
        /// </summary>
        public float CloudP { get; private set; }
        /// <summary>
        /// Cloud strength: each lightning strike uses 0.001 of it as damage, and a cloud hitting a
        /// fabao in FB_BeHit drains 0.02 of it.
        /// </summary>
        public float CloudDamage;
        /// <summary>
        /// Visual height; Step moves it toward TargetHeight at 10 units per second.
        /// </summary>
        public float Height;
        /// <summary>
        /// Set to 0 by idle and back, copied from the target in AtkStep, and otherwise re-rolled
        /// between 1 and 5 once Height has reached it.
        /// </summary>
        public float TargetHeight;
        /// <summary>
        /// True while the fabao is drained but the owner still has ling. Step then routes it to
        /// IdleStep to recharge and hides its line, and FB_IsVaild returns false so it cannot be
        /// targeted.
        /// </summary>
        public bool NeedLing;
        /// <summary>
        /// Reads and writes the item's ling; the setter turns the new value into a delta, e.g. Ling
        /// 30 set to 25 calls FromItem.AddLing(-5).
        /// </summary>
        public float Ling
        {
            get { return FromItem.LingV; }
            set
            {
                float v = value - Ling;
                FromItem.AddLing(v);
            }
        }
        public g_emFaBaoMode Mode { get;  private set; }
        public bool IsJieCloud { get { return Mode == g_emFaBaoMode.Jie; } }
        public bool IsPractice { get { return Mode == g_emFaBaoMode.Practice; } }
        public ItemThing FromItem;
        /// <summary>
        /// Filled only for non-cloud fabaos in Init. None maps to null, so Step skips it. Each
        /// handler returns whether Step should apply its own turn and forward move afterwards.
        /// </summary>
        private Dictionary<g_emFaBaoState, Func<float, bool>> StateActs = new Dictionary<g_emFaBaoState, Func<float, bool>>();
        /// <summary>
        /// Countdown to the next cloud strike burst; starts at 1 second, then re-rolled between 0.2
        /// and 1.
        /// </summary>
        private float StrikeT = 1;
        /// <summary>
        /// Multiplies fly speed while in Atk; only AtkStep changes it, lowering it as the target
        /// gets close.
        /// </summary>
        private float speedfix = 1f;
        /// <summary>
        /// Cooldown set by HitTarget. While it is positive, Step keeps running WaitAtkStep, and
        /// WaitAtkStep will not switch to Atk.
        /// </summary>
        private float waitcd;
        /// <summary>
        /// Set by WaitAtkStep when the target is too close to turn onto. The next Step skips the
        /// chase and idle logic, runs the current handler directly, then clears the flag.
        /// </summary>
        private bool atkleave = false;
        /// <summary>
        /// Point the knockback glides toward; a zero vector means no knockback is pending.
        /// </summary>
        private Vector3 knocktarget;
        /// <summary>
        /// Spin applied during knockback, smoothed toward 0 in KnockBackStep.
        /// </summary>
        private float knockrot = 0;
        /// <summary>
        /// Lerp rate of the knockback glide; 0 ends the knockback at once.
        /// </summary>
        private float knocktime = 0;
        /// <summary>
        /// Seconds spent in Atk since the last hit. After 2 seconds the turn rate is multiplied by
        /// 1.7^(atkkeep-2), e.g. 4 s gives 1.7^2 ≈ 2.89.
        /// </summary>
        private float atkkeep;
        private GameObject obj;
        private FabaoHelper fabaohelper;
        private JieCloudView cloudview;
        private bool JieRuning;
        /// <summary>
        /// Ling recovered but not yet moved from the owner, so small per-frame amounts are
        /// transferred in chunks of at least 0.1.
        /// </summary>
        private float addl;
        /// <summary>
        /// Time spent in BackStep; after 5 seconds the fabao is killed even if it has not reached
        /// the owner.
        /// </summary>
        private float backt;
        /// <summary>
        /// ID of the npc last sent the WillFightBodyBeHit event, so the event fires once per new
        /// npc target.
        /// </summary>
        private int LastWarning;



        public Vector3 FB_TargetPos { get { return Pos; } }
        public int FB_ID { get { return ID; } }
        /// <summary>
        /// Grid key of the current position.
        /// </summary>
        public int FB_Key { get { return GridMgr.Inst.Pos2Grid(Pos); } }
        public g_emFaBaoTargetType FB_Type { get { return g_emFaBaoTargetType.FaBao; } }
        /// <summary>
        /// Base max ling scaled by the owner's bonus, e.g. 100 with a bonus of 0.2 gives 120; with
        /// no npc owner the bonus is 0.
        /// </summary>
        public float MaxLing { get { return FromItem.Fabao.GetProperty(g_emFaBaoP.MaxLing) * (1 + GetOwnerProperty("NpcFight_FabaoMaxLingAddP")); } }
        public int FB_LockCount { get; set; }
        /// <summary>
        /// Both parameters are ignored: the fabao can be targeted only when it is not idle, not
        /// recharging, still valid and has ling left.
        /// </summary>
        public bool FB_IsVaild(Npc from, bool checkmod = true) { return State != g_emFaBaoState.Idle && !NeedLing && IsVaild && Ling > 0; }
        public float FB_TargetHeight { get { return Height; } }
        public float FB_TargetAng { get { return Ang; } }

        /// <summary>
        /// With now set, the fabao is only deregistered. Otherwise a Zhen or Boss fabao with no
        /// ling is removed along with its item and an effect; every other case flies home, where
        /// BackStep kills it.
        /// </summary>
        public void Recall(bool now = false)
        {
            if (now) KillSelf();
            else 
            { 
                if ((Mode == g_emFaBaoMode.Zhen || Mode == g_emFaBaoMode.Boss) && Ling <= 0)
                {
                    KillSelf();
                    ThingMgr.Instance.RemoveThing(FromItem, false, false);
                    EffectPool.Instance.GetEffect(51, Pos, 1, false);
                }
                else State = g_emFaBaoState.Back;
            }
        }



        /// <summary>
        /// Returns 0 when the owner is not an Npc, so every (1 + bonus) factor in this class falls
        /// back to 1.
        /// </summary>
        private float GetOwnerProperty(string name)
        {
            if (OwnerNpc == null) return 0;
            return FromItem.Fabao.GetNpcPropertyFinalValue(OwnerNpc, name);
        }

        /// <summary>
        /// When GodFabao is set, drains are ignored. For non-cloud fabaos, the first drop to zero
        /// or below starts recharging (NeedLing plus Idle) if the owner has ling, or recalls the
        /// fabao otherwise. Reaching MaxLing ends recharging and resumes WaitAtk when the target is
        /// still valid. For clouds only the value changes.
        /// </summary>
        public void AddLing(float v)
        {
            if (GameMain.Instance.GodFabao && v < 0)
                return;
            Ling += v;
            if (!IsJieCloud)
            {
                if (!NeedLing && Ling <= 0)
                {
                    if (Owner.LingV > 0)
                    {
                        NeedLing = true;
                        State = g_emFaBaoState.Idle;
                    }
                    else
                        Recall(false);
                }
                else if (Ling >= MaxLing)
                {
                    NeedLing = false;
                    // The second FB_IsVaild argument is false only when the target's ID equals the
                    // owner's KillNpc; with no npc owner it is compared with 0.
                    if (Target != null && Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)))
                        State = g_emFaBaoState.WaitAtk;
                }
            }
        }

        /// <summary>
        /// Progress is shown only before BeginJieCloud; afterwards calls are ignored.
        /// </summary>
        public void SetJieCloudProgress(float p)
        {
            if (cloudview != null && !JieRuning)
            {
                cloudview.SetP(p);
                CloudP = p;
            }
        }

        /// <summary>
        /// Needs the cloudview that Init creates in Jie mode. Setting JieRuning turns on strikes in
        /// Step and stops its owner-loss checks.
        /// </summary>
        public void BeginJieCloud()
        {
            cloudview.Begin();
            JieRuning = true;
        }

        /// <summary>
        /// Must run before Step or SetPos, since both use obj. It registers the ID on the item
        /// (KillSelf removes it), then builds either the coloured JieCloud prefab or the weapon
        /// object with its helper, placed at beginpos or else at the owner's view position.
        /// </summary>
        public void Init(int id, ItemThing item, Thing _Owner, g_emFaBaoMode mode = g_emFaBaoMode.None, Vector3? beginpos = null)
        {
            Mode = mode;
            FromItem = item;
            MoveSpeed = 0;
            Owner = _Owner;
            OwnerNpc = Owner as Npc;
            ID = id;
            IsVaild = true;
            FromItem.Fabao.AddFightID(id);
            if (IsJieCloud)
            {
                obj = UnityEngine.Object.Instantiate(Resources.Load("JieCloud")) as GameObject;
                cloudview = obj.GetComponent<JieCloudView>();
                cloudview.SetColor(GameDefine.GetElementColor(FromItem.ElementKind));
                cloudview.SetP(0);
            }
            else
            {
                RotSpeed = FromItem.Fabao.GetProperty(g_emFaBaoP.RotSpeed);
                Camp = Owner.Camp;
                // The state table exists only for non-cloud fabaos; Step never reads it in Jie
                // mode.
                StateActs.Add(g_emFaBaoState.Idle, IdleStep);
                StateActs.Add(g_emFaBaoState.Move2Center, MoveCenterStep);
                StateActs.Add(g_emFaBaoState.WaitAtk, WaitAtkStep);
                StateActs.Add(g_emFaBaoState.Atk, AtkStep);
                StateActs.Add(g_emFaBaoState.KnockBack, KnockBackStep);
                StateActs.Add(g_emFaBaoState.Back, BackStep);
                StateActs.Add(g_emFaBaoState.None, null);
                Vector3 bpos = beginpos != null ? beginpos.Value : _Owner.ViewPos;
                obj = ResourceLoader.Inst.NewGameObject("Item/ItemFabao", bpos, Quaternion.identity, string.Empty);
                fabaohelper = obj.GetComponent<FabaoHelper>();
                fabaohelper.fabao = this;
                fabaohelper.Init(item);
                
            }
            // Pos is still the default zero on a fresh instance, so this places the object at its
            // start point.
            if (Pos == Vector3.zero)
            {                
                SetPos(beginpos != null ? beginpos.Value : _Owner.ViewPos);
            }
            if (!IsJieCloud)
            {
                float speed = FromItem.Fabao.GetProperty(g_emFaBaoP.FlySpeed) * (1 + GetOwnerProperty("NpcFight_FabaoFlySpeedAddP"));
                // Trail length is divided by fly speed, e.g. a tail of 20 at speed 40 gives 0.5.
                fabaohelper.SetTrailLength(FromItem.Fabao.GetProperty(g_emFaBaoP.TailLenght) * (1 + GetOwnerProperty("NpcFight_FabaoTrailingLengthAddP")) / speed);
                // Only plain None-mode fabaos start in recharge when empty; they refill in
                // IdleStep before attacking.
                if (Ling <= 0 && Mode == g_emFaBaoMode.None)
                    NeedLing = true;
                fabaohelper.SetTrailIndex(FromItem.Fabao.TrailID);
                fabaohelper.SetScale(FromItem.def.TexScale * FromItem.Fabao.GetProperty(g_emFaBaoP.Scale));
            }
            else
            {
                // A cloud targets its owner's fight body.
                SetTarget(Owner.FightBody);
            }
        }

        public void SetPos(Vector3 p) { Pos = p; obj.transform.position = Pos; }
        /// <summary>
        /// Attack power with the owner's bonus; FB_BeHit drains this from the fabao that is hit.
        /// </summary>
        public float GetPower()
        {
            return FromItem.Fabao.GetProperty(g_emFaBaoP.AttackPower) * (1 + GetOwnerProperty("NpcFight_FabaoPowerAddP")); ;
        }

        /// <summary>
        /// Ignores the current target and itself, so lock counts are never applied twice. Unless
        /// this fabao is Zhen or Boss, it decrements the old target's FB_LockCount and increments
        /// the new one's, but only for None-mode fabao targets; fight-body lock counts are not
        /// touched here.
        /// </summary>
        public void SetTarget(IFaBaoTarget target)
        {
            if (target == Target) return;
            if (target == this) return;
            if (Target != null && Mode != g_emFaBaoMode.Zhen && Mode != g_emFaBaoMode.Boss)
            {
                if (Target.FB_Type == g_emFaBaoTargetType.FaBao)
                {
                    var fb = Target as FabaoBase;
                    if (fb.Mode == g_emFaBaoMode.None)
                        Target.FB_LockCount--;
                }
            }
            Target = target;
            if (target != null && Mode != g_emFaBaoMode.Zhen && Mode != g_emFaBaoMode.Boss)
            {
                if (target.FB_Type == g_emFaBaoTargetType.FaBao)
                {
                    var fb = target as FabaoBase;
                    if (fb.Mode == g_emFaBaoMode.None)
                        target.FB_LockCount++;
                }
            }
        }

        /// <summary>
        /// With no npc owner every npc counts as an enemy.
        /// </summary>
        private bool CheckEnemyVaild(Npc nt)
        {
            if (OwnerNpc == null) return true;
            return OwnerNpc.CheckEnemyVaild(nt);
        }

        /// <summary>
        /// Two passes: enemy fabaos first, then fight bodies if none qualified and justfb is false.
        /// The score is minus the squared distance plus bonuses, e.g. a fabao 20 away (-400)
        /// chasing a body (+100000) with one lock (-10000) scores 89600 and beats a fabao 5 away
        /// (-25) that is fighting another fabao.
        /// </summary>
        private IFaBaoTarget FindTarget(bool justfb = false)
        {
            IFaBaoTarget target = null;
            // Practice fabaos never take targets.
            if (IsPractice) return target;
            List<List<int>> fabaoss = null;
            // Player and Friend hunt the Enemy camp, and Enemy hunts both of them; any other camp
            // finds no candidates.
            switch (Camp)
            {
                case g_emFightCamp.Friend:
                case g_emFightCamp.Player:
                    {
                        var e = FightMgr.Instance.FabaoMgr.GetFabaosByCamp(g_emFightCamp.Enemy);
                        if (e != null)
                        {
                            fabaoss = new List<List<int>>()
                            {
                                e
                            };
                        }
                    }
                    break;
                case g_emFightCamp.Enemy:
                    {
                        var e = FightMgr.Instance.FabaoMgr.GetFabaosByCamp(g_emFightCamp.Player);
                        var f = FightMgr.Instance.FabaoMgr.GetFabaosByCamp(g_emFightCamp.Friend);
                        if (e == null && f == null)
                        { }
                        else
                        {
                            fabaoss = new List<List<int>>();
                            if (e != null) fabaoss.Add(e);
                            if (f != null) fabaoss.Add(f);
                        }
                    }
                    break;
            }
            if (fabaoss != null)
            {
                float score = float.MinValue;
                foreach (var fabaos in fabaoss)
                {
                    foreach (var fid in fabaos)
                    {
                        FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(fid);
                        // Skips missing, recharging, empty and self entries. When this is a
                        // None-mode fabao it also skips fabaos already locked by more than 2.
                        if (fabao == null || fabao.NeedLing || fabao.Ling == 0 || (Mode == g_emFaBaoMode.None && fabao.FB_LockCount > 2) || fabao == this)
                            continue;
                        // Clouds are never scored: a running cloud with the same owner is returned
                        // at once, and any other cloud is skipped.
                        if (fabao.IsJieCloud)
                        {
                            if (fabao.Owner == Owner && fabao.JieRuning)
                                return fabao;
                            continue;
                        }
                        if (fabao.State == g_emFaBaoState.Idle || fabao.State == g_emFaBaoState.None)
                            continue;
                        float thescore = -(fabao.Pos - Pos).sqrMagnitude;
                        // Prefers fabaos that are attacking bodies rather than other fabaos.
                        if (fabao.Target != null && fabao.Target.FB_Type != g_emFaBaoTargetType.FaBao)
                            thescore += 100000;
                        thescore -= fabao.FB_LockCount * 10000;
                        if (thescore > score)
                        {
                            score = thescore;
                            target = fabao;
                        }
                    }
                }
            }
            // justfb comes from Step when the current body target is still valid, so only a fabao
            // may replace it.
            if (justfb || target != null) return target;
            List<List<FightBody>> bodys = null;
            switch (Camp)
            {
                case g_emFightCamp.Friend:
                case g_emFightCamp.Player:
                    {
                        var e = FightMgr.Instance.GetFightBodys(g_emFightCamp.Enemy);
                        if (e != null)
                        {
                            bodys = new List<List<FightBody>>()
                            {
                                e
                            };
                        }
                    }
                    break;
                case g_emFightCamp.Enemy:
                    {
                        var e = FightMgr.Instance.GetFightBodys(g_emFightCamp.Player);
                        var f = FightMgr.Instance.GetFightBodys(g_emFightCamp.Friend);
                        if (e == null && f == null)
                        { }
                        else
                        {
                            bodys = new List<List<FightBody>>();
                            if (e != null) bodys.Add(e);
                            if (f != null) bodys.Add(f);
                        }
                    }
                    break;
            }
            if (bodys != null)
            {
                float score = float.MinValue;
                foreach (var bs in bodys)
                {
                    foreach (var fb in bs)
                    {
                        // Drops bodies that are missing, dead, invalid, unscannable or locked by
                        // more than 2, and npcs that are not healthy or are hidden from fights.
                        if (fb == null || (fb.BodyType == g_emFightBodyType.Npc && (fb.Npc.HealthState != g_emNpcHealthState.Normal || fb.Npc.CheckSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE) > 0)) || fb.BindThing.IsDeath || !fb.BindThing.IsValid || ((IFaBaoTarget)fb).FB_LockCount > 2 || fb.BindThing.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSCAN))
                            continue;
                        if (fb.BodyType == g_emFightBodyType.Npc)
                        {
                            if (!CheckEnemyVaild(fb.Npc))
                                continue;

                            if (fb.Npc.IsPassiveAttacker) continue;

                            bool isdisciple = fb.Npc.IsDisciple;
                            bool isfighting = fb.Npc.FightBody.IsFighting;

                            // Zhen fabaos attack only disciples who are fighting; Boss fabaos
                            // attack only npcs who are fighting.
                            if (Mode == g_emFaBaoMode.Zhen)
                            {
                                if (!isdisciple || !isfighting)
                                {
                                    continue;
                                }
                            }
                            if (Mode == g_emFaBaoMode.Boss)
                            {
                                if (!isfighting)
                                {
                                    continue;
                                }
                            }
                            // Elite enemies are left alone unless they are fighting or attacking.
                            if (fb.Npc.IsEliteEnemy && !isfighting && !fb.IsAttacker) continue;
                        }


                        float thescore = -(fb.BindThing.Pos - Pos).sqrMagnitude;
                        // Npcs with the SkillSing flag get a large bonus.
                        if (fb.BodyType == g_emFightBodyType.Npc && fb.Npc.HasSpecialFlag(g_emNpcSpecailFlag.SkillSing))
                            thescore += 100000;
                        // A part npc that is the owner's current fight target gets a huge bonus;
                        // any other part is pushed down.
                        if (fb.BodyType == g_emFightBodyType.Npc && fb.Npc.IsPart)
                        {
                            if (OwnerNpc != null && fb.Npc.ID == OwnerNpc.FightBody.TargetID)
                                thescore += 10000000;
                            else
                                thescore -= 100000;
                        }
                        thescore -= ((IFaBaoTarget)fb).FB_LockCount * 10000;
                        // Buildings count only if they are working, and their heavy penalty puts
                        // them behind npcs at comparable distances.
                        if (fb.BodyType == g_emFightBodyType.Building)
                        {
                            if (!fb.BindThing.CheckWorkingAfterPutdown())
                                continue;
                            thescore -= 10000000;
                        }
                        if (thescore > score)
                        {
                            score = thescore;
                            target = fb;
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Each call checks whether the owner is usable, refreshes the target, runs the handler for
        /// the state, then turns and moves by MoveSpeed and updates height, trail and line.
        /// </summary>
        public void Step(float dt)
        {  
            if (IsJieCloud)
            {
                if (!JieRuning)
                {
                    // Before the cloud starts, losing a valid, living, grounded disciple owner who
                    // still has a cloud disposes it; once it is running these checks are skipped.
                    if (Owner == null || !Owner.IsValid || !Owner.AtG || Owner.IsDeath || OwnerNpc.IsCorpse || !OwnerNpc.IsDisciple ||
                        !OwnerNpc.PropertyMgr.Practice.HaveCloud())
                    {
                        CloudKillSelf();
                        return;
                    }
                }
                bool canact = OwnerNpc.CanDoAction;
                // Each expiry fires a burst. If the owner can act, strikes near the owner each
                // cost their damage in ling, e.g. CloudDamage 5000 gives 5 per strike, and there
                // are 30% chances of an extra terrain strike and a bolt to the owner's fabao. If
                // not, terrain strikes cost 100 ling each.
                if (StrikeT > 0 && JieRuning)
                {
                    StrikeT -= dt;
                    if (StrikeT <= 0)
                    {
                        float damage = CloudDamage * 0.001f;
                        if (canact)
                        {
                            for (int i = 0; i < World.RandomRange(1, 3); i++)
                            {
                                Owner.map.StrikePoint(Owner.Key, damage, World.RandomRange(0.1f, 0.5f), Pos + new Vector3(World.RandomRange(-3, 3), World.RandomRange(-2, 1)));
                                AddLing(-damage);
                            }
                            if (World.RandomRate(0.3f))
                            {
                                Owner.map.StrikePoint(Owner.map.Terrain.RandomTerrain(Owner.Key, null, fabaohelper), damage, 0.2f, Pos + new Vector3(World.RandomRange(-3, 3), World.RandomRange(-2, 1)));
                                AddLing(-damage);
                            }
                            if (World.RandomRate(0.3f) && Owner.FightBody.FabaoID != 0)
                            {
                                var fabao = FightMgr.Instance.FabaoMgr.GetFaBao(Owner.FightBody.FabaoID);
                                MapRender.Instance.Strike(Pos + new Vector3(World.RandomRange(-3, 3), World.RandomRange(-2, 1)), fabao.Pos, 1f, 0.5f, false);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < World.RandomRange(2, 4); i++)
                            {
                                Owner.map.StrikePoint(Owner.map.Terrain.RandomTerrain(Owner.Key, null, fabaohelper), 0.6f, 0.2f, Pos + new Vector3(World.RandomRange(-3, 3), World.RandomRange(-2, 1)));
                                AddLing(-100);
                            }
                        }
                        // Once ling runs out, the cloud is removed along with its item.
                        if (Ling <= 0)
                        {
                            cloudview.Kill();
                            KillSelf();
                            ThingMgr.Instance.RemoveThing(FromItem, false, false);
                            return;
                        }
                        StrikeT = World.RandomRange(0.2f, 1f);
                    }
                }

                // Follows 10 units above the owner, except that a running cloud whose owner cannot
                // act stays where it is.
                if (nopos || canact || !JieRuning)
                {
                    nopos = false;
                    SetPos(Owner.Pos + new Vector3(0, 10));
                }
                return;
            }
            // If the owner is gone or cannot use magic, attack fabaos are unequipped and made
            // inactive (except for gods and bosses), then this fabao is killed.
            if (Owner == null || !Owner.AtG || !Owner.IsValid || Owner.IsDeath || (OwnerNpc != null && !OwnerNpc.CanDoMagic()))
            {
                if (OwnerNpc != null)
                {
                    if (!OwnerNpc.IsGod && !OwnerNpc.IsBoss)
                    {
                        foreach (var eqt in GameDefine.AtkFabaoEquipTypes)
                        {
                            ItemThing item = OwnerNpc.Equip.UnEquipItem(eqt, true, GridMgr.Inst.Pos2Grid(Pos)) as ItemThing;
                            if (item != null)
                                item.SetActable(false);
                        }
                    }
                }
                KillSelf();
                return;
            }
            Vector3 lastpos = Pos;
            // During cooldown WaitAtkStep runs every step to keep aiming, except while flying
            // home.
            if (waitcd > 0)
            {
                waitcd -= dt;
                if (State != g_emFaBaoState.Back)
                    StateActs[g_emFaBaoState.WaitAtk](dt);
            }

            // Capped at 200; in Atk it is scaled by speedfix but kept at 10 or more. MoveSpeed
            // eases toward it: at dt 0.02 it closes 2% of the gap per step.
            float flyspeed = Mathf.Min(200, FromItem.Fabao.GetProperty(g_emFaBaoP.FlySpeed) * (1 + GetOwnerProperty("NpcFight_FabaoFlySpeedAddP")));
            if (State == g_emFaBaoState.Atk)
                flyspeed = Mathf.Max(flyspeed * speedfix, 10);

            MoveSpeed = Mathf.Lerp(MoveSpeed, flyspeed, 1f * dt);
            RotSpeed = FromItem.Fabao.GetProperty(g_emFaBaoP.RotSpeed) * (1 + GetOwnerProperty("NpcFight_FabaoTurnSpeedAddP"));
            if (State != g_emFaBaoState.Back && !NeedLing)
            {
                // A new search runs when the target is gone or invalid, or when a body target is
                // held outside Atk, so each attack cycle re-scores. A valid body target is swapped
                // only for a fabao, and a null result keeps it.
                if (Target == null || !Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)) ||
                     (State != g_emFaBaoState.Atk && Target.FB_Type == g_emFaBaoTargetType.FightBody))
                {
                    bool needfindfb = Target != null && Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)) && Target.FB_Type == g_emFaBaoTargetType.FightBody;
                    IFaBaoTarget target = FindTarget(needfindfb);
                    if (target != null || !needfindfb)
                    {
                        SetTarget(target);
                    }
                    if (Target == null)
                    {
                        State = g_emFaBaoState.Idle;
                    }
                    else
                    {
                        State = g_emFaBaoState.WaitAtk;
                    }
                }
            }
            AngOffset = 0;
            bool posvaild = true;
            // The normal path; knockback, back, and the step after atkleave run their handler
            // directly in the else branch.
            if (State != g_emFaBaoState.KnockBack && State != g_emFaBaoState.Back && !atkleave)
            {
                // When fighting a fabao and more than 55 units from the midpoint between owner and
                // target, a non-Zhen, non-Boss fabao steers toward that midpoint instead.
                if (!NeedLing && Target != null && State != g_emFaBaoState.WaitAtk)
                {
                    if (Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)) && Target.FB_Type == g_emFaBaoTargetType.FaBao)
                    {
                        if ((Pos - (Owner.Pos + Target.FB_TargetPos) / 2).sqrMagnitude > 55 * 55)
                        {
                            if (Mode != g_emFaBaoMode.Zhen && Mode != g_emFaBaoMode.Boss)
                            {
                                posvaild = StateActs[g_emFaBaoState.Move2Center](dt);
                                if (waitcd <= 0 && State == g_emFaBaoState.WaitAtk)
                                {
                                    StateActs[g_emFaBaoState.WaitAtk](dt);
                                }
                                goto STEP_END;
                            }
                        }
                    }
                }
                // Recharging, or drifting over 50 units from the owner outside WaitAtk (not for
                // Zhen or Boss), switches to IdleStep, which pulls the fabao home.
                if (NeedLing || ((Mode != g_emFaBaoMode.Zhen && Mode != g_emFaBaoMode.Boss) && State != g_emFaBaoState.WaitAtk && NeedAdjustPosByDistance()))
                {
                    posvaild = StateActs[g_emFaBaoState.Idle](dt);
                }
                else
                {
                    var tact = StateActs[State];
                    if (tact != null) posvaild = tact(dt);
                }
            }
            else
            {
                atkleave = false;
                var tact = StateActs[State];
                if (tact != null) posvaild = tact(dt);
            }
            STEP_END:
            obj.transform.SetPositionAndRotation(Pos, Quaternion.Euler(0, 0, Ang));
            Height = Mathf.MoveTowards(Height, TargetHeight, 10 * dt);
            fabaohelper.SetHeight(Height);
            if (posvaild)
            {
                // Turn rate grows after 2 seconds of Atk and triples in Back; AngOffset is added
                // after the turn, so jitter is not smoothed.
                Ang = Mathf.MoveTowardsAngle(Ang, TargetAng, RotSpeed * (atkkeep > 2 ? Mathf.Pow(1.7f, atkkeep - 2f) : 1) * (State == g_emFaBaoState.Back ? 3 : 1) * dt) + AngOffset;
                float Mslow = 1f;
                // Moves faster while far from the target height, e.g. Height 0 toward 3 gives 1 +
                // 3/15 = 1.2.
                if (TargetHeight != 0)
                {
                    Mslow = 1f + Mathf.Abs(Height - TargetHeight) / 15;
                }
                Pos += Quaternion.Euler(0, 0, Ang) * Vector2.up * MoveSpeed * Mslow * dt;
            }


            // Once at its height there is a 30% chance each step to pick a new height between 1
            // and 5.
            if (Mathf.Abs(Height - TargetHeight) < 0.1f && World.RandomRate(0.3f))
            {
                TargetHeight = World.RandomRange(1, 5);
            }
            // Aims the helper 10 units ahead along this step's motion, except during knockback.
            if (State != g_emFaBaoState.KnockBack)
            {
                Vector3 v = (Pos - lastpos).normalized;
                fabaohelper.SetTarget(lastpos + v * 10);
            }
            if (NeedLing)
                fabaohelper.SetLineEnable(false);
            else
                fabaohelper.SetLineEnable(true);

            // A low None-mode fabao has a 0.5% chance per step to hit a tall plant or mine under
            // it for 299 damage; at 10 hp or below the plant is harvested, dropped and removed.
            if (Mode == g_emFaBaoMode.None)
            {
                if (Height < 2 && World.RandomRate(0.005f))
                {
                    int key = GridMgr.Inst.Pos2Grid(Pos);
                    if (GridMgr.Inst.KeyVaild(key))
                    {
                        PlantThing pt = World.Instance.map.Things.GetThingAtGrid(GridMgr.Inst.Pos2Grid(Pos), g_emThingType.Plant) as PlantThing;
                        if (pt != null && !pt.bLingPlant)
                        {
                            if (pt.def.Plant.Kind == g_emPlantKind.HighPlant || pt.def.Plant.Kind == g_emPlantKind.Mine)
                            {
                                EffectPool.Instance.GetEffect(10000, Pos, 2);
                                pt.ReduceDamage(299, OwnerNpc, FromItem.ElementKind);
                                if (pt.Hp <= 10)
                                {
                                    if (pt.def.Plant.Kind == g_emPlantKind.HighPlant && pt.View != null)
                                        pt.View.CutEnd();
                                    pt.DoHarvest(null);
                                    pt.DoDrop(null);
                                    if (pt.def.Plant.Kind == g_emPlantKind.HighPlant)
                                    {
                                        pt.CutRemove();
                                    }
                                    else
                                        ThingMgr.Instance.RemoveThing(pt, false, false);
                                }
                            }
                        }
                    }
                }

            }

            // A tiny drain at zero ling outside Idle makes AddLing start recharging or recall the
            // fabao.
            if (State != g_emFaBaoState.Idle && Ling <= 0)
            {
                AddLing(-0.1f);
            }
        }

        /// <summary>
        /// Planar check of whether the fabao is more than 50 units from the owner, compared squared
        /// to avoid a square root.
        /// </summary>
        private bool NeedAdjustPosByDistance()
        {
            Vector3 p = Owner.Pos;
            float xd = Pos.x - p.x;
            float yd = Pos.y - p.y;
            return xd * xd + yd * yd > 50 * 50;
        }

        /// <summary>
        /// A None-mode fabao whose npc owner is not fighting (and lacks BrokenNeck) goes Back, and
        /// Practice always does. Beyond 10 units (squared 100) it returns true so Step flies it
        /// home, and Zhen or Boss resume attacking or recall. Within 10 units it circles on its own
        /// and returns false.
        /// </summary>
        private bool IdleStep(float dt)
        {
            if(Mode == g_emFaBaoMode.None)
            {
                if (OwnerNpc == null || (!OwnerNpc.FightBody.IsFighting && !OwnerNpc.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck)))
                {
                    State = g_emFaBaoState.Back;
                    return true;
                }
            }
            if (Mode == g_emFaBaoMode.Practice)
            {
                State = g_emFaBaoState.Back;
                return true;
            }
            TargetHeight = 0;
            Vector3 opos = Owner.ViewPos;
            opos.z = 0;
            Vector3 thispos = Pos;
            thispos.z = 0;
            Vector3 dir = (opos - thispos).normalized;
            float l = ((thispos - opos)).sqrMagnitude;
            if (l >= 100)
            {
                TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
                if (Mode == g_emFaBaoMode.Zhen || Mode == g_emFaBaoMode.Boss)
                {
                    if (Ling > 0)
                    {
                        if (Target != null && Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)))
                        {
                            NeedLing = false;
                            State = g_emFaBaoState.WaitAtk;
                        }
                    }
                    else
                    {
                        Recall(false);
                    }
                }
            }
            else
            {
                TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
                Ang = Mathf.LerpAngle(Ang, TargetAng, 4 * dt);
                Pos += Quaternion.Euler(0, 0, Ang) * Vector2.up * (Mode == g_emFaBaoMode.Boss || Mode == g_emFaBaoMode.Zhen ? World.RandomRange(30f, 50f) : 10f) * dt;
                if (Mode == g_emFaBaoMode.None)
                {
                    // Owner ling spent per point recovered, e.g. K 2 gives 0.5. Recovery
                    // accumulates in addl, clamped to the missing ling, and transfers only when
                    // the owner can pay.
                    float costP = 1f / GetOwnerProperty("NpcFight_FabaoLingRecoverK"); //消耗效率
                    float recoverv = FromItem.Fabao.GetProperty(g_emFaBaoP.LingRecover) * (1 + GetOwnerProperty("NpcFight_FabaoLingRecoverAddP")) * dt;
                    addl += recoverv;
                    addl = Mathf.Clamp(addl, 0, MaxLing - Ling);
                    if (addl >= 0.1f && Owner.LingV > addl * costP && Ling < MaxLing)
                    {
                        AddLing(addl);
                        Owner.AddLing(-addl * costP);
                        addl = 0;
                    }
                    else if (NeedLing)
                    {
                        NeedLing = false;
                        if (Ling > 0)
                        {
                            if (Target != null && Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)))
                            {
                                State = g_emFaBaoState.WaitAtk;
                            }
                        }
                        else
                            Recall(false);
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Steers toward the owner on the fabao's own z plane and kills the fabao within 1 unit or
        /// after 5 seconds.
        /// </summary>
        private bool BackStep(float dt)
        {
            backt += dt;
            TargetHeight = 0;
            Vector3 opos = Owner.ViewPos;
            opos.z = Pos.z;
            Vector3 dir = (opos - Pos).normalized;
            TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            float l = (Pos - opos).sqrMagnitude;

            if (l <= 1 || backt > 5)
            {
                KillSelf();
            }
            return true;
        }

        /// <summary>
        /// Steers toward the midpoint between owner and target with ±5 degree jitter.
        /// </summary>
        private bool MoveCenterStep(float dt)
        {
            Vector3 center = (Owner.ViewPos + Target.FB_TargetPos) / 2f;
            Vector3 dir = (center - Pos).normalized;
            TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            AngOffset = World.RandomRange(-5, 5);
            return true;

        }
        /// <summary>
        /// With nothing pending it returns to WaitAtk. Otherwise it glides by a fraction
        /// knocktime*dt of the remaining gap, e.g. t 7 at dt 0.02 covers 14%, while the spin
        /// decays. Within 1 unit it ends in WaitAtk, and it returns false so Step adds no move.
        /// </summary>
        private bool KnockBackStep(float dt)
        {
            if (knocktarget == Vector3.zero || knocktime == 0)
            {
                State = g_emFaBaoState.WaitAtk;                
                return fabaohelper;
            }
            knocktarget.z = 0;
            var p = Vector3.Lerp(Pos, knocktarget, knocktime * dt);
            p.z = 0;
            Pos = p;
            
            float rotV = 0f;
            knockrot = Mathf.SmoothDampAngle(knockrot, 0, ref rotV, 0.3f);            
            Ang += knockrot * dt;            
            if ((Pos - knocktarget).sqrMagnitude <= 1)
            {
                State = g_emFaBaoState.WaitAtk;                
            }
            return false;
        }

        /// <summary>
        /// Attacks only from far enough to turn around: 180/RotSpeed*FlySpeed, e.g. RotSpeed 360
        /// and FlySpeed 40 give 20 units (squared 400). When closer it sets atkleave and flies on
        /// with jitter.
        /// </summary>
        private bool WaitAtkStep(float dt)
        {
            if (Target == null || !Target.FB_IsVaild(OwnerNpc, Target.FB_ID != (OwnerNpc == null ? 0 : OwnerNpc.KillNpc)))
            {
                // This clears Target through SetTarget, so the previous target's FB_LockCount is
                // decremented here.
                SetTarget(null);
                return true;
            }
            float distance = (Pos - Target.FB_TargetPos).sqrMagnitude;
            float condition = 180 / RotSpeed * FromItem.Fabao.GetProperty(g_emFaBaoP.FlySpeed);
            if (distance >= condition * condition)
            {
                Vector3 ad = (Target.FB_TargetPos - Pos).normalized;
                TargetAng = Mathf.Atan2(ad.y, ad.x) * Mathf.Rad2Deg - 90;
                if (waitcd <= 0)
                {
                    State = g_emFaBaoState.Atk;
                }
            }
            else
            {
                atkleave = true;
                AngOffset = World.RandomRange(-8, 8);
            }
            return true;
        }

        /// <summary>
        /// Homes on the target, counting the attack time, copying its height and adding ±1 degree
        /// jitter.
        /// </summary>
        private bool AtkStep(float dt)
        {
            atkkeep += dt;
            TargetHeight = Target.FB_TargetHeight;
            Vector3 Tpos = Target.FB_TargetPos;
            Vector3 dir = (Tpos - Pos).normalized;
            TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;

            AngOffset = World.RandomRange(-1, 1);

            Vector3 dUp = Target.FB_TargetPos;
            dUp.z = Pos.z;
            
            float l = (Pos - dUp).sqrMagnitude;
            // Within 10 units (squared 100) of an npc body, it provokes a non-fighting npc of
            // another camp that can use magic into fighting the owner, and raises the warning
            // event once per npc.
            if (OwnerNpc != null && Target.FB_Type == g_emFaBaoTargetType.FightBody && l <= 100)
            {
                FightBody fb = Target as FightBody;
                if(fb.Npc != null)
                {
                    if (!fb.IsFighting && fb.Npc.Camp != OwnerNpc.Camp && fb.Npc.CanDoMagic())
                        fb.Npc.FightWith(OwnerNpc, false);                    
                    if (LastWarning != fb.Npc.ID)
                    {
                        LastWarning = fb.Npc.ID;
                        EventMgr.Instance.EventTrigger(g_emEvent.WillFightBodyBeHit, fb.Npc, false, Vector3.zero, OwnerNpc);
                    }
                }
            }
            // Hits when the squared distance is within max(1, MoveSpeed*dt); inside squared 10 it
            // slows, e.g. l 5 gives speedfix 0.7.
            if (l <= Mathf.Max(1, MoveSpeed * dt))
            {
                HitTarget();
                atkkeep = 0;
            }
            else if (l < 10)
            {
                speedfix = Mathf.Lerp(0.4f, 1f, l / 10f);
            }
            return true;
        }

        private void HitTarget()
        {
            // Cooldown is a random 0.8 to 1.2 times AttackRate, scaled by the owner's bonus;
            // Practice stops here without dealing damage.
            waitcd = World.RandomRange(0.8f, 1.2f) * FromItem.Fabao.GetProperty(g_emFaBaoP.AttackRate) * (1 + GetOwnerProperty("NpcFight_FabaoCoolDownAddP"));
            if (IsPractice) return;
            bool doknock = Target.FB_BeHit(this);
            int atkefc = 10000;
            // Against a fabao, this one also recoils through its own FB_BeHit with the target as
            // the hitter. Against a body it bounces back 2 units with no spin when doknock is
            // true, otherwise 5 units with spin and ±5 degree scatter.
            if (Target.FB_Type == g_emFaBaoTargetType.FaBao)
            {
                EffectPool.Instance.GetEffect(atkefc, Pos, 2, false);
                FabaoBase fabao = Target as FabaoBase;
                FB_BeHit(fabao);
            }
            else
            {
                Vector3 dir = (Target.FB_TargetPos - Pos).normalized;
                if (doknock)
                {
                    KnockBack(dir, 2, 0, 5f);
                }
                else
                {
                    dir = Quaternion.Euler(0, 0, World.RandomRange(-5, 5)) * dir;
                    KnockBack(dir, 5, 500, 7f);
                }
            }
        }

        /// <summary>
        /// Removes the cloud visuals, deregisters the fabao and removes its item.
        /// </summary>
        public void CloudKillSelf()
        {
            cloudview.Kill();            
            KillSelf();
            ThingMgr.Instance.RemoveThing(FromItem, false, false);
        }

        /// <summary>
        /// Only deregisters and marks invalid; the object and target lock remain until Destroy.
        /// </summary>
        public void KillSelf()
        {
            FromItem.Fabao.RemoveFightID(ID);
            IsVaild = false;
            if (Owner != null && Owner.FightBody != null) Owner.FightBody.RemoveFabaoID(ID);
        }

        public void Destroy()
        {
            if (obj != null)
            {
                ResourceLoader.Destroy(obj);
                obj = null;
            }
            SetTarget(null);
        }

        /// <summary>
        /// Sets the glide point dis units along dir, the spin and the lerp rate, then enters
        /// KnockBack.
        /// </summary>
        private void KnockBack(Vector3 dir, float dis, float r = 1000, float t = 0.1f)
        {
            knocktarget = Pos + dir * dis;
            knockrot = r;
            knocktime = t;
            State = g_emFaBaoState.KnockBack;
        }

        /// <summary>
        /// Stops, plays a sound and is pushed away from the hitter with ±10 degree scatter. Push
        /// strength is 1 plus the hitter's bonuses minus this one's resistances, floored at 0 and
        /// capped at 3, e.g. 1 + 0.5 - 0.2 = 1.3 gives 6.5 units, spin 2600 and rate 9.1.
        /// </summary>
        public bool FB_BeHit(FabaoBase fabao)
        {
            MoveSpeed = 0;
            float repel = 1;
            GameWatch.Instance.PlaySound(Pos, "Sound/Fight/fabao" + World.RandomRange(1, 4));
            Vector3 dir = (Pos - fabao.FB_TargetPos).normalized;
            dir = Quaternion.Euler(0, 0, World.RandomRange(-10, 10)) * dir;
            float finalrepel = Mathf.Max(1f + fabao.FromItem.Fabao.GetProperty(g_emFaBaoP.KnockBackAddition) + fabao.GetOwnerProperty("NpcFight_FabaoRepelDistanceAddV") - FromItem.Fabao.GetProperty(g_emFaBaoP.KnockBackResistance) - GetOwnerProperty("NpcFight_FabaoRepelResistanceAddV"), 0f);
            if (finalrepel > 0)
            {
                finalrepel = Mathf.Min(finalrepel, 3);
                KnockBack(dir, 5 * repel * finalrepel, 2000 * finalrepel * repel, 7f * repel * finalrepel);
            }

            // An attacking hitter drains its full power and becomes this fabao's target when it
            // had none or was chasing a body; otherwise the drain is half power, or 2% of a
            // cloud's damage.
            if (fabao.State == g_emFaBaoState.Atk)
            {
                AddLing(-fabao.GetPower());
                if (Target == null || Target.FB_Type == g_emFaBaoTargetType.FightBody)
                    SetTarget(fabao);
            }
            else
            {
                repel = 0.5f;
                if (fabao.IsJieCloud)
                    AddLing(-fabao.CloudDamage * 0.02f);
                else
                    AddLing(-fabao.GetPower() * 0.5f);
            }
            return true;
        }
    }
}
