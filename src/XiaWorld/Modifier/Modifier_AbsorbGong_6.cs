/*
 * Once per change of world day, and never on the first step, which only records the day, the owner
 * passes its whole ZhuJiValue to the npc with id npcid as practice and tree experience. This
 * happens while that npc is alive, AtG, a disciple and not hidden, and the owner's rank is not
 * Disciple. The owner's ZhuJi is then reduced by the same amount, a mood is added to the owner and
 * Gong_HunTin_Self is added to the npc.
 */
using XiaWorld;
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_AbsorbGong_6 : ModifierBase
    {
        [JsonProperty]
        public int npcid;

        [JsonProperty]
        public int day = 0;

        protected override void OnEnter()
        {

        }
        protected override void OnLeave()
        {

        }
        protected override void OnStep(float dt)
        {
            if (day == 0) { day = this.Mgr.me.world.DayCount; return; }
            if (day != this.Mgr.me.world.DayCount)
            {
                day = this.Mgr.me.world.DayCount;

                Npc npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
                // Checked only on a day change, so an invalid target can linger until the next
                // day.
                if (npc == null || npc.IsDeath || !npc.AtG || !npc.IsDisciple|| this.Mgr.me.Rank == g_emNpcRank.Disciple)
                {
                    IsVaild = false;
                    return;
                }
               
                // A hidden npc still uses up that day's turn, because day was already updated.
                if (!npc.IsHide)
                {
                    npc.PropertyMgr.Practice.AddPractice(this.Mgr.me.PropertyMgr.Practice.ZhuJiValue);
                    npc.PropertyMgr.Practice.AddTreeExp(this.Mgr.me.PropertyMgr.Practice.ZhuJiValue);
                    // Adding the negated value brings the owner's ZhuJi down by exactly what was
                    // given.
                    this.Mgr.me.PropertyMgr.Practice.AddZhuJi(- this.Mgr.me.PropertyMgr.Practice.ZhuJiValue);
                    this.Mgr.me.AddMood("AfterAbsorbGong_6");
                    
                    npc.AddModifier("Gong_HunTin_Self",1,false);
                }
            }

        }




    }
}
