/*
 * Runs once per second of accumulated step time while the npc with id npcid is alive, AtG and a
 * disciple, and while the owner's rank is not Disciple. On each run the owner gives that npc
 * practice and tree experience scaled by the owner's Charisma and by how far its mood lies outside
 * 60 to 160. On each change of day it also adds Gong_TaHua_Self1 to the npc. If any condition
 * fails, IsVaild is cleared.
 */
using XiaWorld;
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_AbsorbGong_5 : ModifierBase
    {
        [JsonProperty]
        public int npcid;

        [JsonProperty]
        public int day = 0;

        /// <summary>
        /// Starts at 1 so the first step acts at once. It is not serialized, so a loaded modifier
        /// also acts on its first step.
        /// </summary>
        float t = 1;

        protected override void OnEnter()
        {

        }
        protected override void OnLeave()
        { 

        }
        protected override void OnStep(float dt)
        {
            t += dt;
            if (t >= 1)
            {
                t = 0;
                Npc npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
                if (npc == null || npc.IsDeath || !npc.AtG || !npc.IsDisciple || this.Mgr.me.Rank == g_emNpcRank.Disciple)
                {
                    IsVaild = false;
                    return;
                }

                if (!npc.IsHide)
                {
                    // Example: mood 180 gives max(20, -120, 1) = 20, and Charisma 5 gives 5 × 20 ×
                    // 0.007 = 0.7. Any mood from 60 to 160 gives the factor 1.
                    var t = this.Mgr.me.PropertyMgr.Charisma * UnityEngine.Mathf.Max(new []
                    {
                        this.Mgr.me.PropertyMgr.MoodData.RealMoodValue - 160,
                        60 - this.Mgr.me.PropertyMgr.MoodData.RealMoodValue,
                        1
                    }) * 0.007f;
                    npc.PropertyMgr.Practice.AddPractice(t);
                    npc.PropertyMgr.Practice.AddTreeExp(t);
                }

                // The first run only records the day. The day check runs even while the npc is
                // hidden.
                if (day == 0) { day = this.Mgr.me.world.DayCount; return; }
                if (day != this.Mgr.me.world.DayCount)
                {
                    day = this.Mgr.me.world.DayCount;
                    npc.AddModifier("Gong_TaHua_Self1", 1, false);
                }
                   
            }


        }




    }
}
