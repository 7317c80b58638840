/*
 * Models thirst for an NPC, capped at 100. GetSubValue turns the biome's per-level water speeds
 * into a drain rate, offset by auto recovery. OnLevelChange refreshes the DrinkWater command, may
 * interrupt work at level 4, sets moods from separate thresholds and warns the player.
 * OnValueChange deals damage once the value sinks to −4.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace XiaWorld
{
    public class WaterNeed : NeedBase
    {
        BiomeNeedData NeedDef;
        public WaterNeed(Npc n) : base(g_emNeedType.Water, n)
        {
            NeedDef = n.map.Biomedef.Needs.Water;
            Range.y = 100;
        }

        #region 状态操作
        /// <summary>
        /// Exposes the current drain rate publicly; the rate can be negative when recovery
        /// outweighs consumption.
        /// </summary>
        public float GetCurSubValue()
        {
            return GetSubValue();
        }
        protected override float GetSubValue()
        {
            if (npc.IsBrokenNeck || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
            {
                return 0;
            }
            int level = GetLevel();
            // Sleeping cuts the rate to a third, a value above 100 multiplies it by 20, and
            // recovery is subtracted last: speed 1, constant 1, asleep, recovery 0.5 gives 0.33 −
            // 0.5 = −0.17.
            float value = NeedDef.SubSpeed[level - 1];
            value *= npc.GetProperty("WaterConsumeConstant");
            if (npc.IsSleeping)
            {
                value *= 0.33f;
            }
            if(Value > 100)
            {
                value *= 20;
            }
            value -= npc.GetProperty("NutritionWaterAutoRecover");
            
            return value;
        }

        /// <summary>
        /// Mood bands read RealValue on their own thresholds: 29 and up is 1, 19 to under 29 is 2,
        /// 0.01 to under 19 is 3, and anything lower is 4.
        /// </summary>
        public int GetMoodLevel()
        {
            if(RealValue >= 29)
            {
                return 1;
            }
            else if(RealValue >= (19) && RealValue < (29))
            {
                return 2;
            }
            else if(RealValue >= (0.01f) && RealValue < (19))
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        protected override void OnLevelChange(int level, int old)
        {
            Command cmd = npc.AddCommandIfNotExist("DrinkWater");
            // WorkParam0 and the creation time are refreshed only when WorkParam is null or
            // differs from the new level.
            if (cmd.WorkParam == null || (int)cmd.WorkParam != level)
            {
                cmd.WorkParam0 = level;
                cmd.RefushCreateTime(0);
            }
            if (level >= 2 && level == 4 && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD != cmd)
            {
                if (npc.FightBody == null || !npc.FightBody.IsFighting)
                {
                    npc.JobEngine.InterruptJob("DrinkWater");
                    cmd.DebugFix(npc);
                }
            }

            // Moods follow GetMoodLevel rather than the level passed in; mood 4 adds Thirsty1, and
            // mood 1 clears the Thirsty group.
            int moodLv = GetMoodLevel();
            if (moodLv == 2)
            {
                this.npc.AddMood("Thirsty3");
            }
            else if (moodLv == 3)
            {
                this.npc.AddMood("Thirsty2");
            }
            else if (moodLv == 4)
            {
                this.npc.AddMood("Thirsty1");
            }
            else
            {
                npc.PropertyMgr.MoodData.RemoveMoodByGroup("Thirsty");
            }

            // The warning fires only when a player-owned NPC rises into level 4 or above.
            if (this.npc.IsPlayerThing && old < level && level >= 4)
            {
                if(MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(8, this.npc);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(47, new List<Thing>() { this.npc }, null, -1, 0, 0);
                }
            }
        }

        protected override void OnValueChange(float value, float old)
        {
            // At −4 or less and outside combat, the biome's Damage hits the whole body and
            // DrinkWater is locked to JobFeedHim. The value is reset to 0 even during a fight.
            if (value <= -4)
            {
                if (npc.FightBody == null || !npc.FightBody.IsFighting)
                {
                    //持续扣血
                    if(!string.IsNullOrEmpty(NeedDef.Damage))
                    {
                        this.npc.PropertyMgr.BodyData.AddDamage("TheWholeBody", NeedDef.Damage, 1f);
                        var cmd = npc.AddCommandIfNotExist("DrinkWater");
                        cmd.m_cLock.FixNpcJobLock("JobFeedHim");
                    }
                }
                m_fValue = 0;
            }
        }
        #endregion
    }
}
