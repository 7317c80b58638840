/*
 * Decides whether resting is allowed. The rest need level is read from the worker npc, while race,
 * rank, fight state, hour and rest value come from the owner NPC. Non-Wisdom races follow need and
 * night-time rules. Wisdom races follow need level, rank and the school's time plan.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandTakeRest : Command
    {
        public CommandTakeRest()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            var npcTarget = this.OwnerThing as Npc;
            var needlvl = (int)npc.Needs.GetNeedLevel(g_emNeedType.Rest);
            if (npcTarget.Race.RaceType != g_emNpcRaceType.Wisdom)
            {
                //2级以上B睡
                bool b = needlvl >= 2 || (npcTarget.Needs.GetNeedValue(g_emNeedType.Rest) < 70 && (npcTarget.world.DayHour >= 20f || npcTarget.world.DayHour <= 4f));
                if(b && npcTarget.IsEliteEnemy && npcTarget.GuardAreaId > 0)
                {
                    b &= npcTarget.FightBody.FindNextTarget()==null;
                }
                return b;
            }
            else
            {   //战斗状态下不睡
				if (npcTarget.FightBody.IsFighting)
					return false;
                // Below level 2, only Worker rank may sleep, and only during the Sleep plan with a
                // rest value of 75 or less.
                if (needlvl < 2)
                {
                    if(npcTarget.Rank == g_emNpcRank.Worker) //高级的工作人员
                    {
                        if (SchoolMgr.Instance.GetTimePlanning() != g_emTimePlanning.Sleep )    //必须睡个好觉
                        {
                            return false;
                        }
                        //随便你困了没有，反正不能睡到白天。
                        if (npc.Needs.GetNeedValue(g_emNeedType.Rest)> 75f)
                            return false;
                    }
                    else
                        return false;
                }
                else if (needlvl < 4)
                {
					var tt = SchoolMgr.Instance.GetTimePlanning();
					if( tt != g_emTimePlanning.Sleep && tt != g_emTimePlanning.None)  //除了睡觉和自由之后其他时间完全不睡
						return false;
                }

            }
            bool b2 = base.CouldBeFind(npc);
            if (!b2)
                return false;
            return true;
        }
    }
}
