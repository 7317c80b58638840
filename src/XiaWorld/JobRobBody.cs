/*
 * The worker walks to touching distance of the NPC named by CommandRobBody. The target face-idles
 * in the "dazuo" pose while the worker performs a 5-unit idle flagged "Begin". Only a completed
 * job calls RobBody; OnLeaveJob finishes the command in every case.
 */
using System.Collections.Generic;
using XiaWorld.Modifier;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobRobBody : JobBase
    {
        protected override void OnInit(params object[] objs)
        {

        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            var cmd = CMD as CommandRobBody;

            Npc target = ThingMgr.Instance.FindThingByID(cmd.NpcID) as Npc;

            return new List<ToilBase>
            {
                ToilGoto.GotoThing(target,g_emPathEndMode.TouchOnly).SetMinDis(1f),
                new ToilFaceIdle(target.ID,Worker.ID,9999,TFMgr.Get(  "被夺舍"),true,"dazuo"),
                new ToilIdle(5f,false, TFMgr.Get(  "夺舍"),"chuangong1").SetFlag("Begin")
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {
                var cmd = CMD as CommandRobBody;

                Npc target = ThingMgr.Instance.FindThingByID(cmd.NpcID) as Npc;
                if (target != null)
                    RobBody(Worker, target, CMD.def.Param);
            }
            CMD.FinishCommand(false, false);
        }

        //夺舍
        public static void RobBody(Npc Worker, Npc target,int level)
        {
            MsgMgr.Instance.ChangeMsgOwner(Worker, target);

            // An extra achievement unlocks only when the target's race type is YSZR.
            if(target.Race.RaceType == g_emNpcRaceType.YSZR)
            {
                GameWatch.Instance.Achievement.UnLockAchievement(2022);
            }
            
            target.BeRobBody(Worker, level);

            //原身死亡
            Worker.PropertyMgr.BodyData.Kill(TFMgr.Get("被夺舍"));

            SchoolMgr.Instance.BadScore += 300;
            
            target.PropertyMgr.Practice.AddPenalty(10);

            SchoolMgr.Instance.UpdateCount();

            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.RobBody_Count, 1);
        }

        protected override void OnToilBegin(ToilBase toil)
        {
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

    }
}
