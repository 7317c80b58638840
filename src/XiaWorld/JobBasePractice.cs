/*
 * Runs a cultivation job. The worker either moves into a work slot of a building tagged
 * BasePractice, or may wander to a random nearby cell, and every sequence ends with
 * ToilBasePractice. The freepractice flag comes from the first init argument and is serialized; it
 * changes both the search radius and how the job decides to stop. Scheduled practice holds only
 * during the school's Sleep or Practice time plan. Free practice periodically yields to a
 * higher-priority job found by the worker's job engine.
 */
using System;
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobBasePractice : JobBase
    {
        [Newtonsoft.Json.JsonPropertyAttribute]
        private bool freepractice = false;

        /// <summary>
        /// Game time of the last priority check. It is not serialized, so after a load it starts at
        /// 0 and the next check runs at once.
        /// </summary>
        private float newjobT = 0;

        public JobBasePractice() { }

        protected override void OnInit(params object[] objs)
        {
            newjobT = 0;
            freepractice = false;
            if(objs.Length > 0)
            {
                freepractice = (bool)objs[0];
            }            
        }

        protected override bool OnCheckFaildCondition()
        {
            //检查时间，是否应该修炼
            if (!freepractice)
            {
                g_emTimePlanning planning = SchoolMgr.Instance.GetTimePlanning();
                if (planning != g_emTimePlanning.Sleep && planning != g_emTimePlanning.Practice && !freepractice)
                {
                    return false;
                }
            }
            else
            {
                // Free practice polls at most every 5 seconds. With newjobT at 12, nothing happens
                // at TolSecond 15, and at 17 the engine is asked again. A found job with a lower
                // BehavioursSort ends this one.
                if (World.Instance.TolSecond - newjobT >= 5)
                {
                    newjobT = World.Instance.TolSecond;
                    JobBase newjob = Worker.JobEngine.TryFindJob();
                    if (newjob != null && newjob.BehavioursSort < BehavioursSort)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();

            bool nn = false;
            if (Worker.InBuilding == null || Worker.InBuilding.TagData.CheckTag("BasePractice") <= 0)
            {
                // Free practice searches within 10, scheduled practice within 100.
                BuildingThing buildingThing = Worker.map.Things.FindBuilding(Worker, freepractice ? 10 : 100, "BasePractice");
                if (buildingThing != null)
                {
                    nn = true;
                    int workindex = buildingThing.CheckWorkSpace();
                    retlist.Add(new ToilLockWorkSpace(buildingThing, workindex));
                    retlist.Add(ToilGoto.GotoThing(buildingThing, g_emPathEndMode.Touch, workindex));
                    retlist.Add(new ToilJump2Building(buildingThing, workindex));
                }
            }

            // This separate check lets a worker already inside a practice building skip the wander
            // step. A building found above has already set nn, because the jump toil has not run
            // yet while the list is built.
            if (Worker.InBuilding != null && Worker.InBuilding.TagData.CheckTag("BasePractice") > 0)
            {
                nn = true;
            }

            if (!nn)
            {
                int key = 0;
                List<int> keys = Worker.map.GetActivityScope();
                // With no building, a random key from the activity scope is used only if three
                // conditions hold: the worker may stay there, the key lies within squared distance
                // 200 (about 14 cells), and a path exists. Otherwise the worker practises where it
                // stands.
                key = keys[World.RandomRange(0, keys.Count)];


                if (Worker.CheckKeyStayOK(key) && GridMgr.Inst.sqrDistance(key, Worker.Key) <= 200 && Worker.map.CheckPath(Worker, key, g_emPathEndMode.OnPos, true, true) != 0)
                {
                    retlist.Add(ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos));
                }
            }
            retlist.Add(new ToilBasePractice(freepractice));
            return retlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {

        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }

    }

}
