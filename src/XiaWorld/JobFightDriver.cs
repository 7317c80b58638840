/*
 * Runs a race-specific fight driver. On entry it starts fighting and attaches an NpcFightDriver
 * step named by the race's FightDriver. The toil list starts with one "idle"-flagged toil, either
 * the driver's enter skill or a 2-second idle. Each time the last toil finishes, another idle toil
 * is appended, so the job keeps going until a toil flagged "die" kills the body and finishes it.
 * Leaving removes the step and ends the fight.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;
using XiaWorld.ThingStep;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFightDriver : JobBase
    {
        public JobFightDriver()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }


        /// <summary>
        /// Skills may be started only while the worker sits on the last toil and that toil is an
        /// idle one.
        /// </summary>
        public bool CanDoSkill()
        {
            return curTolisIndex == m_lisToils.Count - 1 && GetCurToil().Flag == "idle";
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            Worker.FightBody.FightBegin(false);
            Worker.AddStep(new NpcFightDriver(), Worker.Race.FightDriver);
            
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();

            FightDriverDef def =  FightDriverMgr.Instance.GetDef(Worker.Race.FightDriver);
            // The enter skill is skipped when the worker has the no-enter-skill flag, falling back
            // to a plain idle.
            if (!string.IsNullOrEmpty(def.EnterSkill) && !Worker.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOENTERSKILL))
            {
                list.Add(new ToilSkillAction(def.EnterSkill).SetFlag("idle"));
            }
            else
            {
                list.Add(new ToilIdle(2f, false, TFMgr.Get("待机")).SetFlag("idle"));
            }

            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if(toil.Flag == "die")
            {
                switch(Worker.Race.Name)
                {
                    case "Boss_Long":
                        // The egg is spawned only while the world flag is still 0. This check runs
                        // before AddFlag below, so only the first kill spawns an egg.
                        if (World.Instance.GetFlag(g_emWorldFlag.Boss_FinishJiaoLong) == 0)
                            BreedingMgr.Instance.DoBirthNewAnimalEgg("MiniLong", Worker.Key, "Item_LongEgg");
                        MessageMgr.Instance.RemoveChainEventMessage(1);
                        World.Instance.AddFlag(g_emWorldFlag.Boss_FinishJiaoLong, 1);
						GameWatch.Instance.Achievement.UnLockAchievement(2024);
                        break;
                    case "Boss_Zhulong":
                        MessageMgr.Instance.RemoveChainEventMessage(3);
                        World.Instance.AddFlag(g_emWorldFlag.Boss_FinishZhulong, 1);
						GameWatch.Instance.Achievement.UnLockAchievement(2026);
                        break;
                }
                // After the race-specific rewards, the body is killed and the job is finished.
                Worker.PropertyMgr.BodyData.Kill();
                FinishJob();
            }
            else if (curTolisIndex == m_lisToils.Count - 1)
            {
                // Appending an idle toil whenever the final one ends keeps the toil list from
                // running out.
                AddToil(new ToilIdle(2f, false, TFMgr.Get("待机")).SetFlag("idle"));
            }
            
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            //判定转身
            if(toil.Flag == "idle" && Worker.FightBody.Target!=null && World.RandomRate(0.3f))
            {
                // Both coordinates are map.Size divided by a random 1.5 to 3, so on a size-100 map
                // each falls between about 33 and 66. This turns the worker toward a point near
                // the middle of the map.
                Worker.Face2Pos(GridMgr.Inst.P2Key((int)(Worker.map.Size / World.RandomRange(1.5f, 3f)), (int)(Worker.map.Size / World.RandomRange(1.5f, 3f))));
            }
            base.OnToilBegin(toil);
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.FightBody.FightEnd();
            Worker.RemoveStep<NpcFightDriver>();
        }
        
    }
}
