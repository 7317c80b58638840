/*
 * Drives an ordinary fight one toil at a time. The list starts as a single 0.1-second idle, and
 * every toil finish picks the next toil in priority order. That order is: a pending MoveTo
 * command, stepping off an unwalkable grid, dropping or replacing a bad target, choosing the skill
 * to cast next, an occasional reposition after a cast, and finally casting, approaching or briefly
 * idling. OnStepJob runs each frame to fire one "Fighting" story after a random delay, retarget
 * automatically, and cut the current toil short when a MoveTo command arrives. Leaving lands the
 * worker and ends the fight.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFighting : JobBase
    {
        [JsonProperty]
        float NpcStoryT;

        public JobFighting()
        {
        }

        protected override void OnInit(params object[] objs)
        {
     
        }


        protected override void OnPreStart(Npc npc)
        {
        }


        /// <summary>
        /// Returns false when the worker is dead or cannot act.
        /// </summary>
        protected override bool OnCheckFaildCondition()
        {
            if (Worker.IsDeath || !Worker.CanDoAction)
                return false;
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // Picks a random delay of 10 to 100 seconds before the one-time fight story.
            NpcStoryT = World.RandomRange(10f, 100f);
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilIdle(0.1f));
            return list;
        }


        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if(NpcStoryT>0)
            {
                // Zeroing NpcStoryT after triggering makes the story fire only once per entry.
                if(unit.keeptime>= NpcStoryT)
                {
                    NpcStoryT = 0;
                    NpcMgr.Instance.TriggerNpcStory("Fighting", base.Worker, null);
                }
            }

            // Auto-retargeting waits while a cast is in progress. It replaces a missing target or
            // one whose fight body is not an Npc.
            if(this.Worker.FightBody.AutoNext && GetCurToil().Flag !="Cast")
            {
                if ( this.Worker.FightBody.Target == null || this.Worker.FightBody.Target.FightBody.BodyType != g_emFightBodyType.Npc )
                {
                    Thing t =  this.Worker.FightBody.FindNextTarget();
                    if (t != null)
                    {
                        this.Worker.FightBody.SetTarget(t);
                    }
                }
            }

            ToilBase t0 = this.GetCurToil();
            // When a MoveTo command exists and the current toil is not already a move, the toil
            // ends unsuccessfully. The next toil decision, which checks MoveTo first, then acts on
            // the command.
            if (t0 == null || t0.Flag != "MoveTo")
            {
                Command c = Worker.CheckCommandSingle("MoveTo");
                if (c != null && t0 != null)
                    t0.FinishToil(false);
            }
        }

        /// <summary>
        /// 正在战场，且没有待释放的法宝
        /// </summary>
        /// <returns></returns>
        private bool NoActiveFabao()
        {
            // Returns false as soon as any attack-fabao slot holds an item and either that item
            // has LingV above 0 or the worker's own LingV is above 50. For example, a worker with
            // LingV 60 and any fabao equipped returns false.
            bool b = true;
            foreach(g_emEquipType g in GameDefine.AtkFabaoEquipTypes)
            {
                ItemThing t = this.Worker.GetEquip(g);
                if( t != null && (t.LingV>0 || this.Worker.LingV > 50))
                {
                    b = false;
                    break;
                }
            }
            return b;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            try
            {
                Command c = this.Worker.CheckCommandSingle("MoveTo");
                if (c != null)
                {
                    // A player move order takes priority over fighting and runs as a nested
                    // JobMoveTo flagged "MoveTo".
                    this.AddToil(new ToilDoJob(JobMgr.Instance.CreateJob("JobMoveTo", c))).SetFlag("MoveTo");
                    return;
                }

                //不可行走位置（怪物存在于此）
                if (!this.Worker.map.CheckGridWalkAble(this.Worker.Key))
                {
                    // Searches up to 10 around the worker for a walkable grid, and a key of 0 or
                    // less means none was found.
                    int key = this.Worker.map.GetWalkableAround(this.Worker.Key, 10);
                    if (key > 0)
                    {
                        this.AddToil(ToilGoto.GotoGrid(key, g_emPathEndMode.Immediately));
                        return;
                    }
                }

                // The target is dropped if it is null, dead or invalid, or has the fight-hide
                // flag. It is also dropped if it is a flying Npc that a non-flying worker without
                // a bow cannot reach. Without AutoNext, or when no next target exists, the method
                // returns and adds no toil.
                if (this.Worker.FightBody.Target == null || this.Worker.FightBody.Target.IsDeath || !this.Worker.FightBody.Target.IsValid
                    || (!this.Worker.CanFly && Worker.Equip.GetWeapon().def.Item.Equip.WeaponKind!= g_emWeaponKind.Bow && this.Worker.FightBody.Target.ThingType == g_emThingType.Npc && ((Npc)this.Worker.FightBody.Target).IsFlying ) || this.Worker.FightBody.Target.CheckSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE)>0)
                {
                    this.Worker.FightBody.SetTarget(null);
                    if (!this.Worker.FightBody.AutoNext)
                    {
                        return;
                    }
                    Thing t = this.Worker.FightBody.FindNextTarget();
                    if (t != null)
                    {
                        this.Worker.FightBody.SetTarget(t);
                    }
                    else
                    {
                        return;
                    }
                }

                if(Worker.FightBody.WaitCast == null)
                {
                    if (this.Worker.FightBody.Target == null)
                    {
                        return;
                    }
                    // Falls back to the normal attack when the worker cannot use magic, prefers
                    // attacking while casting fabao, or has no active fabao.
                    if (!this.Worker.CanDoMagic() || this.Worker.AttackWhenInCastFabao || NoActiveFabao())
                    {
                        this.Worker.FightBody.WaitCast = new SkillCastData
                        {
                            Skill = this.Worker.FightBody.NormalAttack
                        };
                    }
                    else
                    {
                        // A missing fabao, or one that needs ling while the worker has ling, leads
                        // to NormalShield. A fabao target 50 or more away, outside teach mode,
                        // leaves WaitCast unset and sends the worker to within 45 of it. The skill
                        // is then picked again after that move.
                        FabaoBase f = FightMgr.Instance.FabaoMgr.GetFaBao(this.Worker.FightBody.FabaoID);
                        if (f == null ||(f.NeedLing && this.Worker.LingV > 0f))
                        {
                            this.Worker.FightBody.WaitCast = new SkillCastData
                            {
                                Skill = "NormalShield"
                            };
                        }
                        else if (!GameMain.Instance.TeachMode && f.Target != null && Vector3.Distance(GridMgr.Inst.Grid2Pos(f.Target.FB_Key), this.Worker.Pos) >= 50f)
                        {
                            ((ToilGoto)this.AddToil(ToilGoto.GotoGrid(f.Target.FB_Key, g_emPathEndMode.OnPos))).SetMinDis(45).SetFogFind(false);
                        }
                        else
                        {
                            this.Worker.FightBody.WaitCast = new SkillCastData
                            {
                                Skill = "NormalFabao"
                            };
                        }
                    }
                }

                // Only flying workers reposition after a cast. The random grid comes from the
                // terrain, and a key of 0 or less skips the move.
                if (toil.Flag == "Cast" && World.RandomRate(0.1f) && this.Worker.IsFlying) // Cast之后，百分之10概率跑位置
                {
                    int key2 = this.Worker.map.Terrain.RandomTerrain(this.Worker.Key, null, true, 1, 3);
                    if (key2 > 0)
                    {
                        ((ToilGoto)this.AddToil(ToilGoto.GotoGrid(key2, g_emPathEndMode.Immediately))).SetFogFind(false);
                        return;
                    }
                }

                SkillCastData w = this.Worker.FightBody.WaitCast;
                if(w!=null)
                {
                    int key = 0;
                    Thing t = null;
                    float maxDis = 50f;
                    int checkResult = 1;//1:放技能-1:移动到放技能的位置-2区域禁止技能
                    if (!Worker.FightBody.CheckSkillCast(w))
                    {
                        checkResult = -2;
                    }
                    else
                    {
                        FightSkillDef def = FightMgr.Instance.SkillTemplate.GetDef(w.Skill);
                        // Normal attacks use the weapon's AttackRange in place of the default
                        // reach of 50.
                        if (def.NormalAtk > 0)
                        {
                            ItemThing it = Worker.Equip.GetWeapon();
                            maxDis = it.def.Item.Equip.AttackRange;
                        }
                        
                        t = this.Worker.FightBody.GetSkillCastTarget(w, out key);
                        float dis = Vector3.Distance(Worker.Pos, GridMgr.Inst.Grid2Pos(key));
                        // The 0.5 margin means a range of 5 still casts at a distance of 5.4 but
                        // moves at 5.6. A ground-bound worker also has to move when it cannot see
                        // the cast grid.
                        if (dis > maxDis + 0.5f)
                        {
                            checkResult = -1;
                        }
                        else if (!Worker.IsFlying && !GameDefine.CanSee(this.Worker.Key, key) )
                        {
                            checkResult = -1;
                        }
                    }

                    if (checkResult > 0)
                    {
                        // Faces the cast grid unless it is 0 or the worker's own grid, in which
                        // case it faces the target thing.
                        if (key != 0 && key != this.Worker.Key && this.Worker.view!=null)
                        {
                            this.Worker.view.Face2Pos(GridMgr.Inst.Grid2Pos(key));
                        }
                        else if(t!=null && this.Worker.view!=null)
                        {
                            this.Worker.view.Face2Pos(GridMgr.Inst.Grid2Pos(t.Key));
                        }
                        this.AddToil(new ToilSkillCast()).SetFlag("Cast");

                        return;
                    }
                    else if (checkResult == -1)
                    {
                        // Approaches the target thing when there is one. A skill aimed only at a
                        // grid approaches that grid to just inside the reach.
                        t = Worker.FightBody.GetSkillCastTarget(w, out key);
                        if (t != null)  //目标优先，跑到目标前去，调整位置攻击
                        {
                            ((ToilGoto)this.AddToil(ToilGoto.GotoAndSeeThing(t, maxDis))).SetFogFind(false).SetMoveLock(true);
                        }
                        else  //空技能
                        {
                            ((ToilGoto)this.AddToil(ToilGoto.GotoAndSee(key, maxDis-0.5f))).SetFogFind(false).SetMoveLock(true);
                        }
                        return;
                    }
                    else if (checkResult ==-2)
                    {
                        // The skill is banned here, so the worker idles 0.1 seconds. WaitCast is
                        // kept, so the same check runs again after the idle.
                        this.AddToil(new ToilIdle(0.1f, false, TFMgr.Get("待机")));
                    }
                }
    
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so this finish simply adds no further toil.
                KLog.Err(e.ToString());
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Lands a flying worker before ending the fight body.
            Worker.LeaveFlying();
            Worker.FightBody.FightEnd();
        }
    }
}
