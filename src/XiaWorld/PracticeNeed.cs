/*
 * Tracks an NPC's practice supply, starting at 200 within 0 to 9999, with no drain of its own from
 * GetSubValue. Every 2 points of decrease grow the NPC's ling maximum. Level changes update the
 * PracticeFood command and a scarcity mood.
 */
using UnityEngine;
using System;

namespace XiaWorld
{
    public class PracticeNeed : NeedBase
    {
        BiomeNeedData NeedDef;
        float offset;
        public PracticeNeed(Npc n) : base(g_emNeedType.Practice, n)
        {
            NeedDef = n.map.Biomedef.Needs.Rest;
            Value = 200;
            Range.x = 0;
            Range.y = 9999;
        }

        /// <summary>
        /// 30 and above is level 1, from 1 up to 30 is level 2, anything below 1 is level 3.
        /// </summary>
        public override int GetLevel()
        {
            if (RealValue >= 30)
                return 1;
            if (RealValue >= 1)
                return 2;
            return 3;
        }

        protected override float GetSubValue()
        {
            return 0;
        }

        protected override void OnValueChange(float value, float old)
        {
            if (old > value)
            {
                // Decreases pile up in offset, and one call pays out at most one award of 0.1 ×
                // Potential, so a drop of 5 awards once and leaves offset at 3 for later calls.
                offset += old - value;
                float ch = 2;
                if (offset >= ch)
                {
                    offset -= ch;
                    float exp = 0.1f * npc.PropertyMgr.Practice.Potential;
                    this.npc.PropertyMgr.ModifierProperty("NpcLingMaxValue", exp);
                    npc.PropertyMgr.Practice.AccumulativeLing += exp;
                }
            }
            // Negative results are clamped to 0 through the backing field.
            if (value < 0) m_fValue = 0;
        }
        protected override void OnLevelChange(int level, int old)
        {
            Command cmd = npc.AddCommandIfNotExist("PracticeFood");
            cmd.WorkParam0 = level;
            // Levels 2 and 3 add the scarcity mood, and level 1 removes its group.
            if (level >= 2)
            {
                npc.AddMood("Mood_PracticeFoodScanty", "");
            }
            else
            {
                npc.PropertyMgr.MoodData.RemoveMoodByGroup("Mood_PracticeFoodScanty");
            }
        }
    }
}
