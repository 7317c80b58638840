/*
 * Simulates skill projectiles in the fight system. MissileMgr gives out increasing IDs and keeps
 * every live MissileBase in one dictionary, which is saved and loaded as a whole. Each tick it
 * steps the missiles and removes those marked invalid. A MissileBase moves its progress Ps from 0
 * to 1 along a cubic Bezier curve, from its start point to either a fixed grid cell or a target
 * Thing it follows. On the way it can report the grid cells it passes to the skill script and
 * moves its pooled effect object. On arrival it applies damage, area bombs and the fabao spirit
 * cost. Only the JsonProperty fields are saved; the skill definition, curve and effect object are
 * rebuilt lazily.
 */
using Newtonsoft.Json;
using DORROTIX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

namespace XiaWorld.Fight
{
    //此文件放置必须要在csharpcall中注册的类型

    [JsonObject(MemberSerialization.OptIn)]
    public class MissileBase
    {
        [JsonProperty]
        public int Id;

        [JsonProperty]
        public string Skill;
        [JsonProperty]
        public bool IsVaild = true;
        [JsonProperty]
        public int Caster;              //ThingID
        [JsonProperty]
        public float Ps;                //当前飞行进度0~1
        /// <summary>
        /// Progress per unit of dt, so a flight lasts 1/Speed time units; it is set once in the
        /// constructor.
        /// </summary>
        [JsonProperty]
        public float Speed;             //飞行速度
        [JsonProperty]
        public int TKey;                //目标点Key
        [JsonProperty]
        public int TThing;              //目标ThingID
        [JsonProperty]
        public float[] BPos;            //飞行起始点
        [JsonProperty]
        public int FId;
        /// <summary>
        /// Progress at the last fly-over check. It moves only when a check runs, so small moves add
        /// up until the gap reaches one unit.
        /// </summary>
        [JsonProperty]
        float LastPs;
        /// <summary>
        /// Cells already reported to FlyCheck. The list is saved with the missile, so no cell is
        /// reported twice over the whole flight.
        /// </summary>
        [JsonProperty]
        public List<int> KeyChecked;

        private FightSkillDef Skilldef;
        private GameObject missile;     //导弹物体

        public MissileBase() { }

        public MissileBase(int id, FightSkillDef skilldef,Thing caster, int tkey = 0, int tthing = 0, int fid = 0,Vector3? begin = null)
        {
            Id = id;
            Skill = skilldef.Name;
            Caster = caster.ID;
            TKey = tkey;
            TThing = tthing;
            if (begin == null)
            {
                BPos = new float[2] { caster.ViewHitPos.x, caster.ViewHitPos.y };
            }
            else
            {
                BPos = new float[2] { begin.Value.x, begin.Value.y };
            }
            Skilldef = skilldef;

            // With tkey 0, t starts as Grid2Pos(0). It is then replaced by the target Thing's hit
            // position and, when a fabao ID is given, by the fabao's target position, which also
            // sets TKey.
            Vector3 t = GridMgr.Inst.Grid2Pos(tkey);
            if (tkey == 0)
            {
                if(TThing > 0)
                {
                    //看看目标对象是否存在，存在则修正
                    Thing tg = ThingMgr.Instance.FindThingByID(TThing);
                    if (tg != null)
                    {
                        t = tg.ViewHitPos;
                    }
                }
                if(fid > 0)
                {
                    //读取法宝目的坐标
                    FabaoBase fb = FightMgr.Instance.FabaoMgr.GetFaBao(fid);
                    if(fb != null)
                    {
                        t = fb.FB_TargetPos;
                        TKey = GridMgr.Inst.Pos2Grid(t);
                    }
                    FId = fid;
                }
            }

            //计算速度 飞行时长计算：sqrt((ex-sx)*(ex-sx)+(ey-sy)*(ey-sy))/1.4
            if (skilldef.Missile.Speed == 0)
            {
                // Distance is measured from caster.ViewPos (or begin), not from the hit position
                // kept in BPos. For example, 28 units give tm = 2 and Speed = 0.5, so Ps reaches 1
                // after 2 time units; a zero t falls back to Speed 5, a flight of 0.2 time units.
                if (t != Vector3.zero)
                {
                    float dis = Vector3.Distance(t, begin == null? caster.ViewPos:begin.Value);
                    float tm = dis / 14f;       //将像素点数量转换为关卡里的格子数量
                    Speed = 1f / tm;
                }
                else
                    Speed = 5f;
            }
            else
            {
                //自定义飞行时间
                Vector3 a = new Vector3(BPos[0], BPos[1], 0);
                Vector3 b = t;
                float dis = Vector3.Distance(a, b);
                // This equals Missile.Speed / dis. For example, dis 10 and Missile.Speed 20 give
                // Speed 2, a flight of 0.5 time units.
                Speed = 1f / (dis / skilldef.Missile.Speed);
            }

            if (!string.IsNullOrEmpty(skilldef.ClassName))
            {
                // All script-driven behaviour, such as fly checks, damage bonuses and bomb
                // visuals, is skipped while skillhelper is null.
                skillhelper = FightMgr.Instance.GetSkillScript(skilldef.ClassName);
            }
        }

        public void Step(float dt)
        {
            // This lazy lookup restores the unsaved definition after the missile was loaded from a
            // save.
            if (Skilldef == null)
                Skilldef = FightMgr.Instance.GetSkillDef(Skill);

            UpdateBezier();
            if (bezier == null)
            {
                IsVaild = false;
                return;
            }
            // Ps is clamped at 1; for example, Speed 0.5 and dt 0.1 add 0.05 per step. The hit
            // test below fires at 0.99.
            Ps = Mathf.Min(Ps + Speed * dt, 1f);

            if(skillhelper != null && Skilldef.Missile.FlyCheck > 0 && Skilldef.Missile.CheckRadius > 0)
            {
                if (KeyChecked == null)
                    KeyChecked = new List<int>();
                //飞行路过检测
                //检测周边9格的目标
                int rr = Skilldef.Missile.CheckRadius;
                rr = (rr * 2 + 1);
                Vector3 pre = bezier.GetPointAtTime(LastPs);      //上一次的坐标
                Vector3 cur = bezier.GetPointAtTime(Ps);          //这一次的坐标
                // A check runs on the first step (LastPs 0), on arrival, or once the missile has
                // moved at least one unit since the last check, so short moves from tick to tick
                // are grouped into one check.
                if (LastPs == 0 || Ps >= 0.99f || Vector3.Distance(cur, pre) >= 1)
                {
                    //计算检测列表
                    int sk = GridMgr.Inst.Pos2Grid(pre);
                    int tk = GridMgr.Inst.Pos2Grid(cur);
                    int[] sp = GridMgr.Inst.Key2P(sk);
                    int[] tp = GridMgr.Inst.Key2P(tk);
                    // The grid line from the previous cell to the current one, with each cell
                    // widened by CheckRadius, gives the candidates. keys also drops duplicates
                    // within this batch and skips invalid keys.
                    List<int> keys_line = GridMgr.Inst.GetLineEx(sp[0], sp[1], tp[0], tp[1]);
                    List<int> keys = new List<int>();
                    foreach (var item in keys_line)
                    {
                        GridMgr.Inst.DoAroundKey(item, Skilldef.Missile.CheckRadius, (i,node) =>
                        {
                            if(KeyChecked.Contains(node) == false && keys.Contains(node) == false && GridMgr.Inst.KeyVaild(node))
                            {
                                keys.Add(node);
                            }
                            return true;
                        });
                    }
                    LastPs = Ps;
                    KeyChecked.AddRange(keys);

                    skillhelper.FlyCheck(Skilldef, keys, ThingMgr.Instance.FindThingByID(Caster));
                }
            }

            // The view is moved before the hit test, so the effect reaches the arrival position on
            // the arrival step.
            UndateView();
            if (Ps >= 0.99f)
            {
                // HitPoint clears IsVaild, so it runs on only one step. Removal and Destroy follow
                // on the next MissileMgr.Step.
                HitPoint();
            }
        }

        //bezier(C) = {(1-t)^3) * V0} + {3(1-t)^2 * t * V1} + {3(1-t)t^2 * V2} + {t^3 * V3},(0<=t<=1)
        Bezier bezier;
        private void UpdateBezier()
        {
            // A fixed-target curve is built once and ends at Grid2Pos(TKey).
            if (TThing == 0)
            {
                if (bezier == null)
                {
                    float pc1 = 1;
                    float pc2 = 1;
                    float pc3 = 1;
                    float pc4 = 1;
                    // Shake scales each control point coordinate by a factor between 1 - Shake and
                    // 1 + Shake, for example 0.8 to 1.2 for Shake 0.2. The generator is seeded
                    // with the missile Id rather than drawn from shared state.
                    if (Skilldef.Missile.Shake > 0)
                    {
                        //计算随机
                        GRandom g = new GRandom((uint)(Id));
                        pc1 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                        pc2 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                        pc3 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                        pc4 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                    }
                    bezier = new Bezier(
                        new Vector3(BPos[0], BPos[1], 0),
                        new Vector3(Skilldef.Missile.p1 * pc1, Skilldef.Missile.p2 * pc2, 0),
                        new Vector3(Skilldef.Missile.p3 * pc3, Skilldef.Missile.p4 * pc4, 0),
                        GridMgr.Inst.Grid2Pos(TKey));
                }
            }
            else
            {
                Thing tt = ThingMgr.Instance.FindThingByID(TThing);
                // If the target Thing is gone and no curve was built yet, bezier stays null;
                // Step then marks the missile invalid so it is removed without arriving.
                if (tt != null)
                {
                    if (bezier == null)
                    {
                        float pc1 = 1;
                        float pc2 = 1;
                        float pc3 = 1;
                        float pc4 = 1;
                        if (Skilldef.Missile.Shake > 0)
                        {
                            //计算随机
                            GRandom g = new GRandom((uint)(Id));
                            pc1 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                            pc2 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                            pc3 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                            pc4 = g.RandRange(1 - Skilldef.Missile.Shake, 1 + Skilldef.Missile.Shake);
                        }
                        bezier = new Bezier(new Vector3(BPos[0], BPos[1], 0), new Vector3(Skilldef.Missile.p1 * pc1, Skilldef.Missile.p2 * pc2, 0), 
                            new Vector3(Skilldef.Missile.p3 * pc3, Skilldef.Missile.p4 * pc4, 0), 
                            tt.ViewPos);
                    }
                    else
                    {
                        // A followed target moves the curve's end point to its current view
                        // position on every step, so the missile homes in on it.
                        bezier.p3 = tt.ViewPos;
                    }

                }
            }
        }

        public void UndateView()
        {
            if (bezier == null)
                return;
            // The effect object is not saved, so it is fetched from EffectPool on the first view
            // update, also after a load.
            if (missile == null) missile = EffectPool.Instance.GetEffect(Skilldef.MissileEffect, bezier.GetPointAtTime(Ps), 0);
            Vector3 pos = bezier.GetPointAtTime(Ps);
            // Facing is set before the move, so the direction runs from the previous position
            // toward the new one.
            Face2Pos(pos);
            missile.transform.position = pos;
        }

        //面朝向目标
        public void Face2Pos(Vector3 pos)
        {
            pos.z = missile.transform.position.z;
            Vector3 dir = (pos - missile.transform.position).normalized;
            // Atan2 measures the angle from +x. With the -90 offset, a missile heading along +x
            // gets rotation -90 and one heading along +y gets 0.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            missile.transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        //命中目标的判定和处理
        private void HitPoint()
        {
            IsVaild = false;

            FightDefine.SelectHelper shelper = FightDefine.SelectHelpers[Skilldef.SelectType];
            if (TThing != 0)
            {
                //单体目标处理
                Thing caster = ThingMgr.Instance.FindThingByID(Caster);
                Thing tg = ThingMgr.Instance.FindThingByID(TThing);
                if (tg != null && tg.FightBody != null)
                {
                    //atk修为和实力影响
                    if (Skilldef.NormalAtk > 0)
                    {
                        // Normal-attack skills use melee damage. A non-disciple NPC target hit by
                        // a disciple or elite-enemy NPC caster takes 5 hits, and the hits after
                        // the first are flagged by i > 0.
                        int times = 1;
                        Npc npcCaster = ThingMgr.Instance.FindThingByID(Caster) as Npc;
                        if (tg.ThingType == g_emThingType.Npc && !(tg as Npc).IsDisciple && npcCaster != null)
                        {
                            if (npcCaster.IsDisciple || npcCaster.IsEliteEnemy)
                                times = 5;
                        }
                        for (int i = 0; i < times; i++)
                        {
                            FightMgr.Instance.MeleeDamage(tg.FightBody, caster as Npc, Skilldef, i > 0);
                        }
                    }
                    else
                    {
                        // Skill damage hits a non-disciple NPC target 5 times whatever the caster
                        // is. FightBody is checked again before each hit, and the skill script may
                        // add a bonus value.
                        int times = 1;
                        if (tg.ThingType == g_emThingType.Npc && !(tg as Npc).IsDisciple)
                            times = 5;
                        for (int i = 0; i < times; i++)
                        {
                            if (tg.FightBody != null)
                            {
                                FightMgr.Instance.SkillDamageApply(tg.FightBody, caster as Npc, Skilldef, i > 0
                                    , skillhelper != null ? skillhelper.GetValueAddv(Skilldef, tg.FightBody, caster) : 0);
                            }
                        }
                    }
                    if (skillhelper != null)
                    {
                        skillhelper.FightBodyApply(Skilldef, tg.FightBody, caster);
                    }
                }
                // MissileBomb runs at the curve end even when the target or its FightBody is gone.
                if (skillhelper != null)
                {
                    skillhelper.MissileBomb(Skilldef, bezier.GetPointAtTime(1), caster);
                }
            }
            else if (shelper.Type != g_emFightSkillTargetType.Area && Skilldef.Missile.BombRadius > 0)
            {
                //战力影响
                Bomb(Skilldef.Missile.BombRadius);
            }
            else
            {
                //这个需要执行一次。因为不是本体时，会在Hit时执行技能脚本处理表现。这个时候需要抛出OnDemage事件。就行掉血时执行的表现处理
                Thing caster = ThingMgr.Instance.FindThingByID(Caster);
                if (skillhelper != null)
                    skillhelper.MissileBomb(Skilldef, bezier.GetPointAtTime(1), caster);
            }

            if (FId > 0)
            {
                FabaoBase fb = FightMgr.Instance.FabaoMgr.GetFaBao(FId);
                if (fb != null)
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(Caster) as Npc;
                    // The fabao spirit cost is the skill Value scaled by the caster's spell power
                    // bonus. For example, Value 10 with NpcFight_SpellPowerAddP 0.5 deducts 15; a
                    // caster that is not an Npc pays the plain Value.
                    float val = Skilldef.Value * (npc != null && npc.ThingType == g_emThingType.Npc ? 1+ npc.GetProperty("NpcFight_SpellPowerAddP") : 1);

                    if (fb.IsJieCloud)
                    {
                        val *= 1f;
                    }

                    fb.AddLing(-val); //扣除法宝灵力
                }
            }

            if(Skilldef.BombEffect > 0)
            {
                GameObject eff = EffectPool.Instance.GetEffect(Skilldef.BombEffect, bezier.GetPointAtTime(1), 5);
            }
        }

        /// <summary>
        /// 爆炸伤害
        /// </summary>
        /// <param name="r">半径</param>
        private void Bomb(float r = 0)
        {
            Thing caster = ThingMgr.Instance.FindThingByID(Caster);
            Vector3 pos = bezier.GetPointAtTime(1f);
            if (skillhelper != null)
            {
                // The script's bomb visuals run before the caster check, so they happen even when
                // the caster no longer exists, while the damage does not.
                skillhelper.MissileBomb(Skilldef, pos, caster);
            }

            if (caster == null)
                return;
            if (r > 0)
            {
                //需要判断目标being是否存活，有些可能已经死亡，则爆炸时，是不会影响到尸体伤害的
                g_emFightCamp camp = g_emFightCamp.Enemy;
                // For a Friend or Player caster, a skill aimed at Enemy hits the Enemy camp and
                // any other target team hits the Player camp. For other casters the mapping is
                // reversed.
                if (caster.Camp == g_emFightCamp.Friend || caster.Camp == g_emFightCamp.Player)
                {
                    camp = Skilldef.TargetCamp == g_emFightSkillTargetTeam.Enemy ? g_emFightCamp.Enemy : g_emFightCamp.Player;
                }
                else
                {
                    camp = Skilldef.TargetCamp == g_emFightSkillTargetTeam.Enemy ? g_emFightCamp.Player : g_emFightCamp.Enemy;

                }

                List<FightBody> fightBeings = FightMgr.Instance.GetFightBodyByRadius(camp, pos, r);
                if (caster != null)
                {
                    foreach (var item in fightBeings)
                    {
                        // Bodies with no bound Thing, or whose Thing cannot be selected, are
                        // skipped. Each remaining body in the radius takes a single hit, without
                        // the repeat hits of the single-target case.
                        if (item.BindThing == null || !item.BindThing.IsSelectAble)
                            continue;
                        //atk修为和实力影响
                        if (Skilldef.NormalAtk > 0)
                        {
                            FightMgr.Instance.MeleeDamage(item, caster as Npc, Skilldef, false, skillhelper != null ? skillhelper.GetValueAddv(Skilldef, item, caster) : 0);
                        }
                        else
                        {
                            FightMgr.Instance.SkillDamageApply(item, caster as Npc, Skilldef, false, skillhelper != null ? skillhelper.GetValueAddv(Skilldef, item, caster) : 0);
                        }

                        if (skillhelper != null)
                        {
                            skillhelper.FightBodyApply(Skilldef, item, caster);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 毁灭
        /// </summary>
        public void Destroy()
        {
            // The effect goes back through ResourceLoader and the reference is cleared, so a later
            // UndateView would fetch a new one.
            ResourceLoader.Inst.Recycle(missile);
            missile = null;
        }

        SkillHelper skillhelper;
    }

    /// <summary>
    /// 技能导弹管理类
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class MissileMgr
    {
        /// <summary>
        /// Next ID to give out. It is saved with the missiles, so IDs keep growing after a load and
        /// do not collide with loaded keys.
        /// </summary>
        int MID = 1;        //导弹唯一ID
        //发射导弹列表
        Dictionary<int, MissileBase> m_mapMissiles = new Dictionary<int, MissileBase>();
        //删除缓存
        List<int> removelist = new List<int>();

        public MissileMgr()
        {

        }

        #region 存档相关

        public void Init()
        {

        }

        public void Save(SaveLoad.SL_GAME data)
        {
            data.Missile = new SaveLoad.SL_MISSILE();
            data.Missile.Missiles = m_mapMissiles;
            data.Missile.ID = MID;
        }

        public IEnumerator Load(SaveLoad.SL_GAME data)
        {
            if (data.Missile != null)
            {
                m_mapMissiles = data.Missile.Missiles;
                MID = data.Missile.ID;
            }
            yield break;
        }

        public void AfterLoad(SaveLoad.SL_GAME data)
        {
        }
        #endregion

        /// <summary>
        /// 逐步处理
        /// </summary>
        /// <param name="dt">时间步长</param>
        public void Step(float dt)
        {
            foreach (var item in m_mapMissiles)
            {
                MissileBase m = item.Value;
                if (m.IsVaild == false)
                {
                    removelist.Add(item.Key);
                    continue;
                }
                item.Value.Step(dt);
            }
            // Removal waits until after the loop because a Dictionary cannot be changed while
            // foreach runs over it. A missile that turned invalid during this pass is removed on
            // the next one.
            foreach (var item in removelist)
            {
                if (m_mapMissiles.ContainsKey(item))
                {
                    m_mapMissiles[item].Destroy();
                    m_mapMissiles.Remove(item);
                }
            }
            removelist.Clear();
        }

        /// <summary>
        /// 创建技能导弹 
        /// </summary>
        /// <param name="skilldef">技能定义数据</param>
        /// <param name="caster">施法者</param>
        /// <param name="tkey">目标Key</param>
        public MissileBase CreateMissile(FightSkillDef skilldef, Thing caster, int tkey = 0, int tthing = 0, int fid = 0, Vector3? begin = null)
        {
            // MID++ gives each missile a distinct key; Dictionary.Add would throw on a duplicate.
            MissileBase mb = new MissileBase(MID++, skilldef, caster, tkey, tthing, fid, begin);
            m_mapMissiles.Add(mb.Id, mb);
            return mb;
        }
        /// <summary>
        /// 毁灭
        /// </summary>
        public void Destroy()
        {
        }
    }
}
