/*
 * The worker teaches the esoterica cmd.EId to the NPC named by CommandTeachHim. The target
 * face-idles, the worker walks to touching distance, then performs a 20-unit teaching idle flagged
 * "teach". When the job completes, the target learns the esoterica only if it may learn it and has
 * enough TreeExp.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobTeachHim : JobBase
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
            var cmd = CMD as CommandTeachHim;

            Npc target = ThingMgr.Instance.FindThingByID(cmd.NpcID) as Npc;

            return new List<ToilBase>
            {
                new ToilFaceIdle(target.ID,Worker.ID,9999,TFMgr.Get("接受传授"),false,"dazuo"),
                ToilGoto.GotoThing(target,g_emPathEndMode.Touch).SetMinDis(1f),
                new ToilIdle(20f,false, TFMgr.Get("传授"),"chuangong1").SetFlag("teach")
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if(Did )
            {
                var cmd = CMD as CommandTeachHim;

                Npc target = ThingMgr.Instance.FindThingByID(cmd.NpcID) as Npc;

                // If this check fails, the command finishes with no learning and no achievement.
                if (!target.PropertyMgr.Practice.CheckCanLearnEsoteric(cmd.EId, Worker))
                {
                    CMD.FinishCommand(false, false);
                    return;
                }


                var es = EsotericaMgr.Instance.GetSysEsoterica(cmd.EId);

                // The multiplier is 0.75 normally and 0.5 when the worker is the target's master.
                // For example, if GetTreeExpNeed returns 400, the target needs 300 TreeExp, or 200
                // from its own master. The same multiplier goes to LearnEsotericaEx.
                float mult = 0.75f;

                if (target.PropertyMgr.Practice.MasterID == Worker.ID)
                {
                    mult = 0.5f;
                }

                float ne = target.PropertyMgr.Practice.GetTreeExpNeed(es.GetRealDifficulty(target.PropertyMgr.Practice.Gong.ElementKind)) * mult;

                if(ne <= target.PropertyMgr.Practice.TreeExp)
                {
                    target.PropertyMgr.Practice.LearnEsotericaEx(cmd.EId, mult, true);
                }

                // Runs even when TreeExp fell short and nothing was learned.
                GameWatch.Instance.Achievement.UnLockAchievement(2012);

                CMD.FinishCommand(false, false);
            }
        }

       

        protected override void OnToilBegin(ToilBase toil)
        {
          
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

    }
}
