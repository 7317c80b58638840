/*
 * Defines NPC needs on top of NeedBase, which keeps a value within Range and a level derived from
 * it. Each Step subtracts GetSubValue() × dt and clamps the result. The Value setter recomputes
 * Level and, outside world loading, calls OnLevelChange when the level differs, then
 * OnValueChange. Subclasses use these hooks to queue commands such as EatFood, TakeRest, GetFun or
 * IamDemon, interrupt the current job, add moods and post messages. Drain rates come from the map
 * biome's need data indexed by level, or from GameDefine tables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 饥饿需求 值越小 越饥饿。
    /// </summary>
    public class AnimalFoodNeed : NeedBase
    {
        /// <summary>
        /// SubSpeed is indexed by level minus 1, so NeedBase levels 1 to 4 map to entries 0 to 3.
        /// </summary>
        private BiomeNeedData NeedDef;
        public AnimalFoodNeed(Npc n)
            : base(g_emNeedType.Food, n)
        {
            NeedDef = n.map.Biomedef.Needs.Food;
        }
        /// <summary>
        /// Sleep cuts the drain to a third, and a JobYSSleep job stops it entirely. For example,
        /// SubSpeed 0.3 while asleep gives 0.099 per unit of dt.
        /// </summary>
        protected override float GetSubValue()
        {
            if (npc.IsBrokenNeck ||
                npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
                return 0;
            int eLevel = GetLevel();
            float subValue = NeedDef.SubSpeed[eLevel - 1];
            if (npc.IsSleeping)
                subValue *= 0.33f;
            if (npc.JobEngine.CurJob != null && npc.JobEngine.CurJob is JobYSSleep)
                subValue = 0;
            return subValue;
        }
        /// <summary>
        /// The EatFood command is created if missing. Its work param and creation time are
        /// refreshed only when the stored param differs from the new level. From level 2 a follow
        /// job is interrupted. At level 4 any job not serving this command is interrupted.
        /// </summary>
        protected override void OnLevelChange(int level, int old)
        {
            Command eatFood = npc.AddCommandIfNotExist("EatFood");
            if (eatFood.WorkParam == null || (int)eatFood.WorkParam != level)
            {
                eatFood.WorkParam0 = level;
                eatFood.RefushCreateTime(0);
            }
            if (level >= 2)
            {
                if (npc.JobEngine.CurJob is JobFollow)
                {
                    npc.JobEngine.InterruptJob("EatFood_InterruptFollow");
                }
                if (level == 4 && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD != eatFood)
                {
                    npc.JobEngine.InterruptJob("EatFood");
                }
            }
        }
        /// <summary>
        /// At -4 or below, the biome damage is applied to the whole body if one is defined. The
        /// value is then reset to 0 through the field, so the setter and its hooks do not run
        /// again.
        /// </summary>
        protected override void OnValueChange(float value, float old)
        {
            if (value <= -4)
            {
                if (!string.IsNullOrEmpty(NeedDef.Damage))
                {
                    npc.PropertyMgr.BodyData.AddDamage("TheWholeBody", NeedDef.Damage);
                }
                m_fValue = 0;
            }
        }
    }
    /// <summary>
    /// 休息 值越小 越疲惫
    /// </summary>
    public class AnimalRestNeed : RestNeed
    {
        private BiomeNeedData NeedDef;
        public AnimalRestNeed(Npc n)
            : base(n)
        {
            // SubSpeed for rest is indexed by level minus 1, like food.
            NeedDef = n.map.Biomedef.Needs.Rest;
            Value = 100;
        }
        /// <summary>
        /// There is no drain while sleeping, with a broken neck, with the no-need flag, or in a
        /// coma. Being downed or dying triples the biome rate.
        /// </summary>
        protected override float GetSubValue()
        {
            if (npc.IsSleeping ||
                npc.IsBrokenNeck ||
                npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED)
                )
                return 0;
            if (npc.CheckHealthState(g_emNpcHealthState.Coma))
                return 0;
            int eLevel = GetLevel();
            float subValue = NeedDef.SubSpeed[eLevel - 1];
            if (npc.CheckHealthState(g_emNpcHealthState.Downed) ||
                npc.CheckHealthState(g_emNpcHealthState.Dying))
            {
                subValue *= 3;
            }
            return subValue;
        }
        /// <summary>
        /// The TakeRest work param is always set to the new level, with no refresh of its creation
        /// time. From level 2 a follow job is interrupted. At level 4 any job not serving the
        /// command is interrupted.
        /// </summary>
        protected override void OnLevelChange(int level, int old)
        {
            Command eatFood = npc.AddCommandIfNotExist("TakeRest");
            eatFood.WorkParam0 = level;
            if (level >= 2)
            {
                if (npc.JobEngine.CurJob is JobFollow)
                {
                    npc.JobEngine.InterruptJob("TakeRest_InterruptFollow");
                }
                if (level == 4 && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD != eatFood)
                {
                    npc.JobEngine.InterruptJob("TakeRest");
                }
            }
        }
    }
    /// <summary>
    /// Starts at 0 and rises, because GetSubValue returns a negative rate that Step subtracts. The
    /// levels are 0 below 30, 1 from 30 to under 50, 2 from 50 to under 80, and 3 from 80 up.
    /// </summary>
    public class DemonNeed : NeedBase
    {
        public DemonNeed(Npc n) : base(g_emNeedType.Demons, n)
        {
            Value = 0;
        }

        public override int GetLevel()
        {
            if (RealValue >= 30 && RealValue < 50)
            {
                return 1;
            }
            else if (RealValue >= 50 && RealValue < 80)
            {
                return 2;
            }
            else if (RealValue >= 80)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Only disciples whose real mood value is below 30 gain demon value. The rate is -0.01 ×
        /// MindState2Demon at the current mind-state level. For example, a table entry of 5 adds
        /// 0.05 per unit of dt.
        /// </summary>
        protected override float GetSubValue()
        {
            if (npc.Rank != g_emNpcRank.Disciple)
                return 0;
            if (npc.PropertyMgr.MoodData.RealMoodValue < 30)
            {
                return -0.01f * GameDefine.MindState2Demon[npc.Needs.GetNeedLevel(g_emNeedType.MindState)];
            }
            return 0;
        }

        protected override void OnLevelChange(int level, int old)
        {
        }

        /// <summary>
        /// A rise while at level 1 or higher rolls (v² + Value/3000)/100. For example, a rise of 1
        /// at Value 60 gives (1 + 0.02)/100 = 0.0102. If no IamDemon command exists yet, the
        /// current job is interrupted, the command is added and Value is halved. That halving
        /// re-enters this method as a decrease, so it triggers nothing more.
        /// </summary>
        protected override void OnValueChange(float value, float old)
        {
            if (WorldMgr.Instance.IsLoading || (value == 100 && old == 0))
                return;
            if (value > old && Level > 0)
            {
                var v = (value - old);
                // building demon
                float chance = (v * v + Value / 3000) / 100;
                if (World.RandomRate(chance) && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NoDemon))
                {
                    var cmd = npc.CheckCommandSingle("IamDemon", false);
                    if (cmd == null)
                    {
                        npc.JobEngine.InterruptJob("IamDemon");
                        cmd = npc.AddCommandIfNotExist("IamDemon");
                        Value /= 2;
                    }
                    // The command's work param follows the current level even when the command
                    // already existed.
                    cmd.WorkParam0 = Level;
                    if (npc.IsPlayerThing && !npc.IsVistor)
                    {
                        GameWatch.Instance.Achievement.UnLockAchievement(2017);
                        UILogicMgr.Instance.ShowMiniHelp(32);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 饥饿需求 值越小 越饥饿。
    /// </summary>
    public class FoodNeed : NeedBase
    {
        /// <summary>
        /// offset stores the food lost but not yet converted into Practice, in units of 1.
        /// </summary>
        private BiomeNeedData NeedDef;
        private float offset;
        public FoodNeed(Npc n)
            : base(g_emNeedType.Food, n)
        {
            NeedDef = n.map.Biomedef.Needs.Food;
            // Raises the cap to 160 so the NPC can be fed past 100.
            Range.y = 160;
        }
        /// <summary>
        /// The drain is SubSpeed[level − 1] × NutritionConsumeConstant. It is cut to a third while
        /// asleep and multiplied by 20 above 100, then NutritionWaterAutoRecover is subtracted. A
        /// large enough recovery makes the drain negative, so Step raises the value. For example,
        /// SubSpeed 0.1, constant 1, value 120 and no recovery give 2 per unit of dt.
        /// </summary>
        protected override float GetSubValue()
        {
            if (npc.IsBrokenNeck ||
                npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
                return 0;

            int eLevel = GetLevel();
            float subValue = NeedDef.SubSpeed[eLevel - 1] * npc.GetProperty("NutritionConsumeConstant");
            if (npc.IsSleeping)
                subValue *= 0.33f;
            if (Value > 100)
                subValue *= 20;
            subValue -= npc.GetProperty("NutritionWaterAutoRecover");
            return subValue;
        }
        //idx
        //FoodNeed_1 充足 >= 29
        //FoodNeed_2 轻度 >= 19 < 29
        //FoodNeed_3 中度 >= 0.01 && < 19
        //FoodNeed_4 重度 < 0.01
        public int GetMoodLevel()
        {
            // Uses bounds of 29 and 19 instead of the 30 and 20 in NeedBase.GetLevel. So a value
            // of 29.5 is need level 2 but mood level 1.
            if (RealValue >= 29)
            {
                return 1;
            }
            else if (RealValue >= 19 && RealValue < 29)
            {
                return 2;
            }
            else if (RealValue >= 0.01f && RealValue < 19)
            {
                return 3;
            }
            return 4;
        }
        /// <summary>
        /// Hunger moods are refreshed only here, when the need level changes, using the mood level
        /// at that moment. At level 4, the current job is interrupted only if the NPC is not
        /// fighting.
        /// </summary>
        protected override void OnLevelChange(int level, int old)
        {
            Command eatFood = npc.AddCommandIfNotExist("EatFood");
            if (eatFood.WorkParam == null || (int)eatFood.WorkParam != level)
            {
                eatFood.WorkParam0 = level;
                eatFood.RefushCreateTime(0);
            }
            if (level >= 2)
            {
                if (level == 4 && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD != eatFood)
                {
                    if ((npc.FightBody == null || !npc.FightBody.IsFighting))
                    {
                        npc.JobEngine.InterruptJob("EatFood");
                        eatFood.DebugFix(npc);
                    }
                }
            }
            int mood = GetMoodLevel();

            if (mood == 2)
                npc.AddMood("Hungry3", "");
            else if (mood == 3)
                npc.AddMood("Hungry2", "");
            else if (mood == 4)
                npc.AddMood("Hungry1", "");
            else
                npc.PropertyMgr.MoodData.RemoveMoodByGroup("Hungry");

            // The hunger message is sent only for player things, and only when the level rises
            // into 4 or above.
            if (npc.IsPlayerThing && old < level && level >= 4)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(4, npc);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(46, new List<Thing> { npc });
                }
            }
        }
        /// <summary>
        /// For disciples, each full unit of food lost adds NutritionToJingYuanK to Practice. For
        /// example, a drop of 0.4 followed by 0.7 makes offset 1.1, which grants once and leaves
        /// 0.1. At most one grant happens per call.
        /// </summary>
        protected override void OnValueChange(float value, float old)
        {
            if (old > value && npc.IsDisciple)
            {
                offset += old - value;
                var mat = 1.0f;
                if (offset >= mat)
                {
                    offset -= mat;
                    npc.Needs.AddNeedValue(g_emNeedType.Practice, npc.GetProperty("NutritionToJingYuanK"));
                }
            }
            // At -4 or below, an NPC that is not fighting takes the biome damage and gets an
            // EatFood command whose lock is fixed to JobFeedHim. The value is reset to 0 in every
            // case.
            if (value <= -4)
            {
                if ((npc.FightBody == null || !npc.FightBody.IsFighting))
                {
                    if (!string.IsNullOrEmpty(NeedDef.Damage))
                    {
                        npc.PropertyMgr.BodyData.AddDamage("TheWholeBody", NeedDef.Damage);
                        var cmd = npc.AddCommandIfNotExist("EatFood");
                        cmd.m_cLock.FixNpcJobLock("JobFeedHim");
                    }
                }
                m_fValue = 0;
            }
        }
    }
    /// <summary>
    /// 娱乐 值越小 越无聊
    /// </summary>
    public class FunNeed : NeedBase
    {
        private BiomeNeedData NeedDef;
        public FunNeed(Npc n)
            : base(g_emNeedType.Fun, n)
        {
            NeedDef = n.map.Biomedef.Needs.Fun;
            // Fun starts full at 100.
            Value = 100;
        }
        /// <summary>
        /// Drain stops at a real value of 0 or below, so Step does not push fun under 0 even though
        /// the lower range is -100.
        /// </summary>
        protected override float GetSubValue()
        {
            if (npc.IsSleeping ||
                npc.IsBrokenNeck ||
                npc.CheckHealthState(g_emNpcHealthState.Dying) ||
                npc.CheckHealthState(g_emNpcHealthState.Coma) ||
                 npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED)
                )
                return 0;
            if (RealValue <= 0)
                return 0;
            int eLevel = GetLevel();
            float subValue = NeedDef.SubSpeed[eLevel - 1] * npc.GetProperty("HappyConsumeConstant");
            return subValue;
        }
        /// <summary>
        /// Has three levels: 1 from 30 up, 2 from 0.01 to under 30, and 3 below 0.01.
        /// </summary>
        public override int GetLevel()
        {
            if (RealValue >= 30)
            {
                return 1;
            }
            else if (RealValue >= 0.01f && RealValue < 30)
            {
                return 2;
            }
            return 3;
        }
        /// <summary>
        /// Moods update only when the integer part changes. For example, 45.8 to 45.2 is skipped,
        /// while 46.1 to 45.9 adds Entertainment3. A negative value matches no band and adds no
        /// mood.
        /// </summary>
        protected override void OnValueChange(float value, float old)
        {
            if ((int)value == (int)old)
                return;
            if (value >= 0 && value < 0.01)
                npc.AddMood("Entertainment1", "");
            else if (value >= 0.01 && value < 30)
                npc.AddMood("Entertainment2", "");
            else if (value >= 30 && value < 50)
                npc.AddMood("Entertainment3", "");
            else if (value >= 50 && value < 70)
                npc.AddMood("Entertainment4", "");
            else if (value >= 70 && value < 90)
                npc.AddMood("Entertainment5", "");
            else if (value >= 90)
                npc.AddMood("Entertainment6", "");
        }
        /// <summary>
        /// At level 3, the current job is interrupted only when the NPC is not fighting. A player
        /// thing gets a message when the level rises into 3.
        /// </summary>
        protected override void OnLevelChange(int level, int old)
        {
            Command fun = npc.AddCommandIfNotExist("GetFun");
            fun.WorkParam0 = level;
            if (level >= 2)
            {
                if (level == 3 && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD != fun)
                {
                    if ((npc.FightBody == null || !npc.FightBody.IsFighting))
                        npc.JobEngine.InterruptJob("GetFun");
                }
            }
            if (old < level && level == 3 && npc.IsPlayerThing)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(5, npc);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(48, new List<Thing> { npc });
                }
            }
        }
    }

    /// <summary>
    /// 需要能力 心境 
    /// </summary>
    public class MindStateNeed : NeedBase
    {
        /// <summary>
        /// Starts at 60, with the lower range raised to 0 so the raw value stays within 0 to 100.
        /// </summary>
        public MindStateNeed(Npc n) : base(g_emNeedType.MindState, n)
        {
            Value = 60;
            Range.x = 0;
        }

        /// <summary>
        /// Adds the MindStateBaseValue property, so levels use the shifted value while Step clamps
        /// only the raw Value.
        /// </summary>
        public override float RealValue
        {
            get
            {
                return Value + npc.GetProperty("MindStateBaseValue");
            }
        }

        /// <summary>
        /// The rate comes from MindStateChangeSpeeds[level][behaviour kind] ×
        /// SpeedOfMindStateCoefficient. Positive rates are scaled by 1 plus the mood coefficient,
        /// and negative rates are cut by at most 25%. The result is negated, so positive table
        /// entries raise the value. For example, 0.2 with both coefficients at 1 and 0.5 gives 0.3,
        /// and Step adds 0.3 per unit of dt.
        /// </summary>
        protected override float GetSubValue()
        {
            if (npc.Rank != g_emNpcRank.Disciple)
                return 0;
            if (npc.IsSleeping)
                return 0;

            int eLevel = GetLevel();
            float subValue = (GameDefine.MindStateChangeSpeeds[eLevel][(int)npc.PropertyMgr.Practice.BehaviourKind]) * npc.GetProperty("SpeedOfMindStateCoefficient");
            if (subValue > 0)
            {
                subValue *= (1 + npc.GetProperty("SpeedOfMindStateCoefficientByMoods"));
            }
            else
            {
                subValue *= (1 - Mathf.Min(0.25f, npc.GetProperty("SpeedOfMindStateCoefficientByMoods")));
            }
            return -subValue;
        }
        /// <summary>
        /// Has seven bands above 0. A real value below 0 gives level 0.
        /// </summary>
        public override int GetLevel()
        {
            if (RealValue >= 100)
                return 7;
            else if (RealValue >= 95 && RealValue < 100)
                return 6;
            else if (RealValue >= 85 && RealValue < 95)
                return 5;
            else if (RealValue >= 70 && RealValue < 85)
                return 4;
            else if (RealValue >= 50 && RealValue < 70)
                return 3;
            else if (RealValue >= 30 && RealValue < 50)
                return 2;
            else if (RealValue >= 0 && RealValue < 30)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Only disciples react. Falling to level 2 or below posts the message for a player
        /// non-visitor, and rising back above 2 removes it.
        /// </summary>
        protected override void OnLevelChange(int level, int old)
        {
            if (npc.Rank != g_emNpcRank.Disciple)
                return;
            if (World.Instance.NewBee && npc.IsPlayerThing && !npc.IsVistor)
            {
                if (level >= 4)
                    TeachMgr.Instance.FinishTask(21);
            }
            //##code 等级小于3时,输出心神不安. 消除,等级回到3级以上时 |#
            if (old > level && level <= 2 && npc.IsPlayerThing && !npc.IsVistor)
            {
                //##desc $message.1.30.0$ |#
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(6, npc);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(22, new List<Thing> { npc });
                }
            }
            if (old < level && level > 2 && npc.IsPlayerThing && !npc.IsVistor)
            {
                MessageMgr.Instance.RemoveMessage(22, new List<Thing> { npc });
            }
        }
        /// <summary>
        /// Checks the raw value that the setter passes in, not RealValue. The mini help is shown
        /// only when a player thing crosses from 50 or above to below 50.
        /// </summary>
        protected override void OnValueChange(float value, float old)
        {
            if (npc.IsPlayerThing)
            {
                if (value < 50 && old >= 50)
                {
                    UILogicMgr.Instance.ShowMiniHelp(31);
                }
            }
        }
    }

    /// <summary>
    /// The default range is -100 to 100, starting at 100. The constructor assigns Value through the
    /// setter, so the level is computed, and the overridden hooks can run, before the subclass
    /// constructor body executes.
    /// </summary>
    public abstract class NeedBase
    {
        /// <summary>
        /// 影响需求减小如:FoodNeed
        /// </summary>
        /// <returns></returns>
        protected virtual float GetSubValue()
        {
            return 0;
        }

        /// <summary>
        /// Step applies both x and y. ChangeValue applies only the upper bound y.
        /// </summary>
        protected Vector2 Range;
        public NeedBase(g_emNeedType type, Npc n)
        {
            npc = n;
            NeedType = type;
            Value = 100;
            Range.x = -100;
            Range.y = 100;
        }

        public g_emNeedType NeedType { get; private set; }
        protected float m_fValue;
        public virtual float RealValue
        {
            get { return Value; }
        }
        /// <summary>
        /// Setting an equal value does nothing. Level is recomputed even during loading, but the
        /// hooks are skipped then. OnLevelChange always runs before OnValueChange.
        /// </summary>
        public float Value
        {
            get
            {
                return m_fValue;
            }
            protected set
            {
                if (value == m_fValue)
                    return;
                var oldlevel = Level;
                var old = m_fValue;
                m_fValue = value;
                Level = GetLevel();
                if (!WorldMgr.Instance.IsLoading)
                {
                    if (Level != oldlevel)
                    {
                        OnLevelChange(Level, oldlevel);
                    }
                    OnValueChange(m_fValue, old);
                }

            }
        }
        public int Level { get; protected set; }
        public Npc npc { get; private set; }
        public void ChangeValue(float v)
        {
            if (v > Range.y)
                v = Range.y;
            Value = v;
        }


        /// <summary>
        /// The default bands are 1 from 30 up, 2 from 20 to under 30, 3 from 0.01 to under 20, and
        /// 4 for anything lower, including 0 and negative values.
        /// </summary>
        public virtual int GetLevel()
        {
            if (RealValue >= 30)
            {
                return 1;
            }
            else if (RealValue >= 20 && RealValue < 30)
            {
                return 2;
            }
            else if (RealValue >= 0.01f && RealValue < 20)
            {
                return 3;
            }
            return 4;
        }
        /// <summary>
        /// A positive GetSubValue lowers the value and a negative one raises it. The result is
        /// clamped to Range before the OnStep hook runs.
        /// </summary>
        public void Step(float dt)
        {
            float v = Value - GetSubValue() * dt;
            Value = Mathf.Clamp(v, Range.x, Range.y);
            OnStep(dt);
        }

        protected virtual void OnLevelChange(int level, int old)
        {

        }
        protected virtual void OnValueChange(float value, float old)
        {

        }
        protected virtual void OnStep(float dt)
        {

        }
    }
}
