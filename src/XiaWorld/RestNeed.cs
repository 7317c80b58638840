/*
 * Models fatigue for an NPC. GetSubValue derives the drain rate from the biome's rest speeds for
 * the current level. OnLevelChange keeps the TakeRest command's level current, may interrupt work
 * at level 4, swaps fatigue moods and warns the player.
 */
using UnityEngine;
using System.Collections.Generic;

namespace XiaWorld
{
    public class RestNeed : NeedBase
    {
        BiomeNeedData NeedDef;
        public RestNeed(Npc n) : base(g_emNeedType.Rest, n)
        {
            NeedDef = n.map.Biomedef.Needs.Rest;
            Value = 100;
        }
        #region 状态操作

        protected override float GetSubValue()
        {
            // There is no drain while sleeping, in a coma, with a broken neck, under the no-need
            // flag, or once the value is at or below 0.
            if (npc.IsSleeping || npc.IsBrokenNeck || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED) || RealValue <= 0 || npc.CheckHealthState(g_emNpcHealthState.Coma))
                return 0;
            int level = GetLevel();
            // Levels start at 1, so level 2 reads SubSpeed[1]; if the NPC is downed with a
            // constant of 1.5, the rate is SubSpeed[1] × 3 × 1.5.
            var value = NeedDef.SubSpeed[level - 1];
            if (npc.CheckHealthState(g_emNpcHealthState.Downed) || npc.CheckHealthState(g_emNpcHealthState.Dying))
                value *= 3;
            value *= npc.GetProperty("FatigueConsumeConstant");
            return value;
        }

        protected override void OnLevelChange(int level, int old)
        {
            Command cmd = npc.AddCommandIfNotExist("TakeRest");
            cmd.WorkParam0 = level;
            // Only level 4 interrupts the current job for rest, and not while fighting or when the
            // job already runs this command.
            if (level >= 2 && level == 4 && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD != cmd)
            {
                if (npc.FightBody == null || !npc.FightBody.IsFighting)
                {
                    npc.JobEngine.InterruptJob("TakeRest");
                    cmd.DebugFix(npc);
                }
            }
            // Mood numbering runs opposite to level: level 4 adds Fatigue1, and any level outside
            // 2 to 4 clears the Fatigue group.
            if (level== 2)
            {
                this.npc.AddMood("Fatigue3");
            }
            else if (level == 3)
            {
                this.npc.AddMood("Fatigue2");
            }
            else if( level == 4)
            {
                this.npc.AddMood("Fatigue1");
            }
            else
            {
                npc.PropertyMgr.MoodData.RemoveMoodByGroup("Fatigue");
            }
            // The warning fires only when rising into level 4 or above for a player-owned NPC.
            if (old < level && level >= 4 && this.npc.IsPlayerThing)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(7, this.npc);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(49, new List<Thing>() { this.npc }, null, -1, 0, 0);
                }
            }
        }
        #endregion
    }
}
