/*
 * Drives an Npc's scripted fight behavior as a per-step routine: it loads a named driver
 * definition, enters a stage, and on each step picks one skill to queue as a ToilSkillAction on
 * the current fight job. Stage skills are split into weighted Normal skills, Check skills with a
 * Ling or modifier-stack condition, and Event skills keyed by fight driver event. Events and
 * passing checks add entries to NeedCasts, which FindSkill drains before it falls back to a
 * weighted random Normal skill. Cast times, the queue, the stage, TempSave and Dying are
 * serialized, and ChangeState rebuilds the split lists after load.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;

namespace XiaWorld.ThingStep
{
    /// <summary>
    /// NPC战斗驱动器
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class NpcFightDriver : ThingStep<Npc>
    {
        /// <summary>
        /// Resolved from drivername in InitDriver and not serialized, so it is looked up again
        /// after load.
        /// </summary>
        private XiaWorld.Fight.FightDriverDef def;
        private Npc me;
        [JsonProperty]
        protected int stageIndex = -1;
        [JsonProperty]
        protected string drivername;
        [JsonProperty]
        protected Dictionary<string, float> SkillCastTime = new Dictionary<string, float>();
        [JsonProperty]
        protected List<NeedCastData> NeedCasts = new List<NeedCastData>();
        [JsonProperty]
        public float StageStartTime;
        [JsonProperty]
        protected Dictionary<string, float> TempSave = new Dictionary<string, float>();
        [JsonProperty]
        public bool Dying;

        /// <summary>
        /// These lists are rebuilt by ChangeState from the current stage and are not serialized.
        /// </summary>
        private List<XiaWorld.Fight.FightDriverStageSkill> NormalSkills = new List<XiaWorld.Fight.FightDriverStageSkill>();
        private List<XiaWorld.Fight.FightDriverStageSkill> CheckSkills = new List<XiaWorld.Fight.FightDriverStageSkill>();
        private Dictionary<g_emFightDriverEvent, List<XiaWorld.Fight.FightDriverStageSkill>> EventSkills = 
            new Dictionary<g_emFightDriverEvent, List<XiaWorld.Fight.FightDriverStageSkill>>();

        /// <summary>
        /// Sum of the Rate of every Normal skill in the current stage, used as the upper bound of
        /// FindSkill's roll.
        /// </summary>
        private float skillTolWeight;
        /// <summary>
        /// Not serialized, so the stage message to the view is sent again after a load, once the
        /// view exists.
        /// </summary>
        private bool changestateView;

        /// <summary>
        /// 进入步骤
        /// </summary>
        public override void OnEnter(Npc t, params object[] objs)
        {
            // objs[0] must be the driver name string, or the cast throws.
            this.drivername = (string)objs[0];
            this.me = t;
            this.InitDriver();
        }

        /// <summary>
        /// 加载后处理
        /// </summary>
        public override void OnAfterLoad(Npc t)
        {
            this.me = t;
            this.InitDriver();
        }

        /// <summary>
        /// 设置临时保存值
        /// </summary>
        public void SetTempSave(string name, float v)
        {
            this.TempSave[name] = v;
        }

        /// <summary>
        /// 获取临时保存值
        /// </summary>
        public float GetTempSave(string name)
        {
            float v = 0f;
            this.TempSave.TryGetValue(name, out v);
            // Missing names give 0.
            return v;
        }

        /// <summary>
        /// 战斗驱动器事件处理
        /// </summary>
        private void OnFightDriverEvent(Thing t, object[] objs)
        {
            // A null thing means the event is meant for every driver; an event for a thing other
            // than this Npc is ignored.
            if (t != null && (object)t != (object)this.me)
                return;

            // 解析事件参数
            g_emFightDriverEvent theEvent = (g_emFightDriverEvent)objs[0];
            // The arguments arrive in seven fixed slots; objs[1], objs[2] and objs[6] must be a
            // boxed float, float and int, since an unboxing cast needs the exact type.
            float arg1 = (float)objs[1];
            float arg2 = (float)objs[2];
            string str_arg1 = (string)objs[3];
            string str_arg2 = (string)objs[4];
            Npc npc_arg1 = objs[5] as Npc;
            int keyarg1 = (int)objs[6];

            List<XiaWorld.Fight.FightDriverStageSkill> skills = default(List<XiaWorld.Fight.FightDriverStageSkill>);
            // Events with no skills in the current stage do nothing; Death always has an entry
            // because ChangeState adds one.
            if (!this.EventSkills.TryGetValue(theEvent, out skills))
                return;

            foreach (var skill in skills)
            {
                var bCast = false;
                switch (theEvent)
                {
                    case g_emFightDriverEvent.WeatherRemove:
                    case g_emFightDriverEvent.WeatherAdd:
                    case g_emFightDriverEvent.CastSkill:
                    case g_emFightDriverEvent.ModifierAdd:
                    case g_emFightDriverEvent.ModifierRemove:
                    case g_emFightDriverEvent.WeatherShowAdd:
                        bCast = false;
                        // For these events sParam2 is a comma list, and the skill fires when one
                        // item equals str_arg1 exactly: "A,B" matches "B" but not "b" or "A,B".
                        var strs = skill.sParam2.Split(',');
                        foreach (var s in strs)
                        {
                            if (s == str_arg1)
                            {
                                bCast = true;
                                break;
                            }
                        }
                        break;
                    case g_emFightDriverEvent.BodyPartBroken:
                        // An empty sParam2 makes the skill fire for any broken part.
                        if (string.IsNullOrEmpty(skill.sParam2))
                        {
                            bCast = true;
                        }
                        else
                        {
                            bCast = false;
                            var partstrs = skill.sParam2.Split(',');
                            foreach (var s in partstrs)
                            {
                                if (s == str_arg1)
                                {
                                    bCast = true;
                                    break;
                                }
                            }
                        }
                        break;
                    case g_emFightDriverEvent.Message:
                        // Unlike BodyPartBroken, a Message skill with an empty sParam2 never
                        // fires.
                        if (string.IsNullOrEmpty(skill.sParam2))
                        {
                            bCast = false;
                        }
                        else
                        {
                            bCast = false;
                            var sstrs = skill.sParam2.Split(',');
                            foreach (var s in sstrs)
                            {
                                if (s == str_arg1)
                                {
                                    bCast = true;
                                    break;
                                }
                            }
                        }
                        break;
                    case g_emFightDriverEvent.Death:
                        bCast = true;
                        break;
                }
                // A matched skill with a FightPart also needs that part to pass CheckFightPart.
                if (bCast && !string.IsNullOrEmpty(skill.FightPart))
                {
                    bCast = this.me.CheckFightPart(skill.FightPart);
                }
                if (bCast)
                {
                    // The first Death match clears the queue, casts at once as a dying cast and
                    // stops handling the event; once Dying is set, later Death matches are queued
                    // like any other event.
                    if (theEvent == g_emFightDriverEvent.Death && this.Dying == false)
                    {
                        this.NeedCasts.Clear();
                        DoSkill(skill, 0, true, 0);
                        this.Dying = true;
                        return;
                    }
                    // The entry keeps the event's grid key, the source Npc ID or 0, and an
                    // absolute ready time, or 0 for no wait: Wait 2 at world second 100 gives 102.
                    this.NeedCasts.Add(new NeedCastData
                    {
                        sindex = skill.stage,
                        index = skill.index,
                        fkey = keyarg1,
                        from = npc_arg1 != null ? npc_arg1.ID : 0,
                        Wait = skill.Wait > 0 ? World.Instance.TolSecond + skill.Wait : 0
                    });
                }
            }
        }

        /// <summary>
        /// 离开步骤
        /// </summary>
        public override void OnLeave(Npc t, params object[] objs)
        {
            // Pairs with the registration in InitDriver, so this driver stops receiving events.
            EventMgr.Instance.RemoveEvent(g_emEvent.FightDriverEvent, new EventMgr.EventHandler(this.OnFightDriverEvent));
        }

        /// <summary>
        /// 检查技能是否可以释放
        /// </summary>
        private bool CheckSkillCast(XiaWorld.Fight.FightDriverStageSkill skill)
        {
            if (skill.CoolDown != 0)
            {
                // 计算CD时间
                float t = 0f;
                if (!this.SkillCastTime.TryGetValue(skill.GetCDName(), out t))
                {
                    // A skill never cast counts as cast at float.MinValue, so the elapsed time is
                    // huge and any cooldown passes.
                    t = float.MinValue;
                }
                else if (skill.CoolDown < 0)
                {
                    // A negative CoolDown allows one cast only: after the first cast it is never
                    // allowed again.
                    return false;
                }

                // CoolDown 5 after a cast at second 100 blocks the skill until second 105.
                if (World.Instance.TolSecond - t < skill.CoolDown)
                    return false;

                // 检查保护时间
                if (skill.ProtectTime > 0 && World.Instance.TolSecond - this.StageStartTime < skill.ProtectTime)
                    return false;

                // 检查战斗部位
                if (!string.IsNullOrEmpty(skill.FightPart) && !this.me.CheckFightPart(skill.FightPart))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 改变状态
        /// </summary>
        public void ChangeState(int index, bool load = false)
        {
            // Clamping turns the initial -1 into stage 0 and keeps out-of-range indexes inside the
            // stage list.
            index = Mathf.Clamp(index, 0, this.def.Stages.Count - 1);
            // Re-entering the same stage is ignored, except on load, when the unserialized skill
            // lists must be rebuilt.
            if (index == this.stageIndex && !load)
                return;

            // The stage number is mirrored into TempSave under "_Stage".
            this.SetTempSave("_Stage", index);

            // The start time moves only on a real stage change, so a loaded driver keeps its saved
            // StageStartTime.
            if (index != this.stageIndex)
                this.StageStartTime = World.Instance.TolSecond;

            // 清空各类技能列表
            this.NormalSkills.Clear();
            this.CheckSkills.Clear();
            this.EventSkills.Clear();
            this.skillTolWeight = 0f;

            var stage = this.def.Stages[index];
            // 分类技能
            if (stage.Skills != null)
            {
                foreach (var skill in stage.Skills)
                {
                    if (skill.Type == XiaWorld.Fight.FightDriverStageSkill.SkillType.Normal)
                    {
                        this.NormalSkills.Add(skill);
                        this.skillTolWeight += skill.Rate;
                        continue;
                    }

                    if (skill.Type == XiaWorld.Fight.FightDriverStageSkill.SkillType.Event)
                    {
                        // An Event skill's sParam1 names the g_emFightDriverEvent it listens for.
                        var statusvent = GameUlt.String2Enum<g_emFightDriverEvent>(skill.sParam1);
                        List<XiaWorld.Fight.FightDriverStageSkill> list = null;
                        if (!this.EventSkills.TryGetValue(statusvent, out list))
                        {
                            list = new List<XiaWorld.Fight.FightDriverStageSkill>();
                            this.EventSkills[statusvent] = list;
                        }
                        list.Add(skill);
                        continue;
                    }

                    if (skill.Type == XiaWorld.Fight.FightDriverStageSkill.SkillType.Check)
                    {
                        this.CheckSkills.Add(skill);
                        continue;
                    }
                }
            }

            // 添加死亡技能
            var deadSkill = "normal_die";
            // Every stage gets a Death entry using the definition's DieSkill, or normal_die when
            // that is empty, added after any stage-authored Death skills.
            if (!string.IsNullOrEmpty(this.def.DieSkill))
                deadSkill = this.def.DieSkill;

            var listDeath = default(List<XiaWorld.Fight.FightDriverStageSkill>);
            if (!this.EventSkills.TryGetValue(g_emFightDriverEvent.Death, out listDeath))
            {
                listDeath = new List<XiaWorld.Fight.FightDriverStageSkill>();
                this.EventSkills[g_emFightDriverEvent.Death] = listDeath;
            }
            listDeath.Add(new XiaWorld.Fight.FightDriverStageSkill 
            { 
                Name = deadSkill, 
                Type = XiaWorld.Fight.FightDriverStageSkill.SkillType.Event, 
                sParam1 = "Death" 
            });

            // ChangeStage is raised with the previous stageIndex on a real change, and on load
            // only for a driver that had never entered a stage.
            if (!load || this.stageIndex == -1)
            {
                EventMgr.Instance.FightDriverEventTrigger(
                    g_emFightDriverEvent.ChangeStage, this.me, 
                    this.stageIndex, 0f, null, null, null, 0);
            }

            // Updated only after the event is raised, so during the event stageIndex still holds
            // the previous stage.
            this.stageIndex = index;
        }

        /// <summary>
        /// 检查技能
        /// </summary>
        private void CheckSkill()
        {
            // Collects Check skills whose cooldown passes, that are not already queued and whose
            // condition holds, then queues one of them chosen by Rate.
            List<XiaWorld.Fight.FightDriverStageSkill> list = new List<XiaWorld.Fight.FightDriverStageSkill>();
            float num = 0f;

            foreach (var data in this.CheckSkills)
            {
                var flag = false;

                if (this.CheckSkillCast(data) && 
                    this.NeedCasts.Find(d => d.sindex == data.stage && d.index == data.index) == null)
                {
                    // 检查不同类型条件
                    switch (data.sParam1)
                    {
                        // sParam1 values other than these three leave the skill unmatched.
                        case "LingP":
                            // The Ling fraction must lie in fParam1 to fParam2 inclusive: LingV 30
                            // of MaxLing 120 gives 0.25, which passes a 0.2 to 0.5 range.
                            float p = this.me.LingV / this.me.MaxLing;
                            flag = p >= data.fParam1 && p <= data.fParam2;
                            break;
                        case "LingV":
                            float value = this.me.LingV;
                            flag = value >= data.fParam1 && value <= data.fParam2;
                            break;
                        case "ModifierStack":
                            float stack = 0f;
                            // A missing modifier counts as stack 0, so a range starting at 0 also
                            // matches its absence.
                            XiaWorld.Modifier.ModifierBase ModifierBase = this.me.PropertyMgr.FindModifier(data.sParam2, null);
                            if (ModifierBase != null)
                            {
                                stack = ModifierBase.Stack;
                            }
                            flag = stack >= data.fParam1 && stack <= data.fParam2;
                            break;
                    }
                }

                if (flag)
                {
                    list.Add(data);
                    num += data.Rate;
                    // A matching skill with Rate 0 ends the scan, so later check skills are not
                    // considered in this call.
                    if (data.Rate == 0.0)
                    {
                        break;
                    }
                }
            }

            // Weighted pick: rates 2 and 3 give a total of 5, and a roll of 3.5 passes the first
            // running sum of 2 and stops at 5 on the second skill. A Rate 0 entry is taken as soon
            // as it is reached, and an empty list queues nothing.
            float value2 = World.RandomRange(0f, num);
            float num2 = 0f;
            foreach (var skill in list)
            {
                num2 += skill.Rate;
                if (num2 >= value2 || skill.Rate == 0)
                {
                    this.NeedCasts.Add(new NeedCastData
                    {
                        sindex = skill.stage,
                        index = skill.index,
                        Wait = skill.Wait > 0 ? World.Instance.TolSecond + skill.Wait : 0
                    });
                    break;
                }
            }
        }

        /// <summary>
        /// 查找可释放的技能
        /// </summary>
        private XiaWorld.Fight.FightDriverStageSkill FindSkill(out int from, out int fkey)
        {
            from = 0;
            fkey = 0;

            // Check skills are evaluated on every call, so a condition that holds now can queue a
            // skill before the queue is read.
            this.CheckSkill();

            if (this.NeedCasts.Count > 0)
            {
                // The first queued entry whose skill passes CheckSkillCast and whose Wait time has
                // come is removed and returned; entries that are not ready stay in place.
                for (int i = 0; i < this.NeedCasts.Count; i++)
                {
                    var d = this.NeedCasts[i];
                    var skill = this.def.Stages[d.sindex].Skills[d.index];
                    if (this.CheckSkillCast(skill) && World.Instance.TolSecond >= d.Wait)
                    {
                        from = this.NeedCasts[i].from;
                        fkey = this.NeedCasts[i].fkey;
                        this.NeedCasts.RemoveAt(i);
                        return skill;
                    }
                }
            }

            // With no ready queued cast, a Normal skill is rolled by weight over skillTolWeight,
            // and a Rate 0 skill is taken when reached.
            float num2 = World.RandomRange(0f, this.skillTolWeight);
            float num3 = 0f;
            foreach (var skill in this.NormalSkills)
            {
                num3 += skill.Rate;
                if (num3 >= num2 || skill.Rate == 0)
                {
                    if (!this.CheckSkillCast(skill))
                    {
                        // A skill blocked by CheckSkillCast is skipped; a new roll is drawn from
                        // the weight left after it, and the running sum restarts from the next
                        // skill.
                        num2 = World.RandomRange(0f, this.skillTolWeight - num3);
                        num3 = 0f;
                        continue; // 继续尝试下一个技能
                    }

                    return skill;
                }
            }
            // Null when no Normal skill is picked.
            return null;
        }

        /// <summary>
        /// 执行技能
        /// </summary>
        private void DoSkill(XiaWorld.Fight.FightDriverStageSkill skill, int from, bool die = false, int fkey = 0)
        {
            // Casting means appending a ToilSkillAction with the skill's name and parameters to
            // the Npc's current job, flagged "die" for the dying cast.
            this.me.JobEngine.CurJob.AddToil(new ToilSkillAction(
                skill.Name, skill.fParam1, skill.fParam2, skill.sParam1, skill.sParam2, from, fkey)
                .SetFlag(die ? "die" : null));
            
            // The cast time is stored under the CD name, so every skill sharing it starts cooling
            // down together.
            this.SkillCastTime[skill.GetCDName()] = World.Instance.TolSecond;
            
            // The dying cast also gives the Npc the god-mode flag.
            if (die)
                this.me.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_GODMODE, 1);
        }

        /// <summary>
        /// 初始化驱动器
        /// </summary>
        private void InitDriver()
        {
            // The definition must be fetched before ChangeState, which reads its stages and
            // DieSkill.
            this.def = XiaWorld.Fight.FightDriverMgr.Instance.GetDef(this.drivername);
            // stageIndex is -1 on first entry and the saved stage after load; load mode rebuilds
            // the lists in both cases.
            this.ChangeState(this.stageIndex, true);
            EventMgr.Instance.RegisterEvent(g_emEvent.FightDriverEvent, new EventMgr.EventHandler(OnFightDriverEvent));
        }

        /// <summary>
        /// 步骤更新
        /// </summary>
        public override ThingStepRes OnStep(Npc t, float dt)
        {
            // A dead Npc keeps the step running but picks no skills.
            if (t.IsDeath)
                return ThingStepRes.emContinue;

            if (!this.changestateView && this.me.view != null)
            {
                this.changestateView = true;
                // The current stage is sent to the view once, as soon as the view exists.
                this.me.view.SendMessage2ViewHelper("ChangeFightState", this.stageIndex);
            }

            var curJob = this.me.JobEngine.CurJob as JobFightDriver;
            // Skills are picked only while the current job is a JobFightDriver that allows a skill
            // now, and at most one per step.
            if (curJob != null && curJob.CanDoSkill())
            {
                int from = 0;
                int fkey = 0;
                var skill = FindSkill(out from, out fkey);
                if (skill != null)
                {
                    DoSkill(skill, from, false, fkey);
                }
            }
            return ThingStepRes.emContinue;
        }

        /// <summary>
        /// 需要施放的数据
        /// </summary>
        public class NeedCastData
        {
            /// <summary>
            /// With index, locates the skill as def.Stages[sindex].Skills[index].
            /// </summary>
            public int sindex;
            public int index;
            /// <summary>
            /// ID of the Npc passed with the event, or 0.
            /// </summary>
            public int from;
            /// <summary>
            /// Absolute world second when the cast may start, or 0 for at once.
            /// </summary>
            public float Wait;
            /// <summary>
            /// Grid key passed with the event, left 0 for check casts.
            /// </summary>
            public int fkey;
        }
    }
}
