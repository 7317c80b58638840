using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// A disciple's practice of their gong (BehaviourBasePractice): to a free practice building
    /// near by, if there is one, and there the long sitting of ToilPractice.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobPractice : JobBase
    {
        private float newjobT = 0;

        public JobPractice() { }

        protected override bool OnCheckFaildCondition()
        {
            // Practice needs a gong to practise, and yields to a more urgent job.
            return Worker.PropertyMgr.Practice.Gong != null && !SoonerJobWaits(this, ref newjobT);
        }

        /// <summary>
        /// As free practice does (JobBasePractice): at most every 5 seconds the job looks for a
        /// more urgent one (a lower sort, such as an ordered elixir); true when one waits.
        /// </summary>
        internal static bool SoonerJobWaits(JobBase job, ref float newjobT)
        {
            if (World.Instance.TolSecond - newjobT < 5)
            {
                return false;
            }
            newjobT = World.Instance.TolSecond;
            JobBase newjob = job.Worker.JobEngine.TryFindJob();
            return newjob != null && newjob.BehavioursSort < job.BehavioursSort;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();
            if (Worker.InBuilding == null || Worker.InBuilding.TagData.CheckTag("Practice") <= 0)
            {
                BuildingThing buildingThing = Worker.map.Things.FindBuilding(Worker, 100, "Practice");
                if (buildingThing != null)
                {
                    int workindex = buildingThing.CheckWorkSpace();
                    retlist.Add(new ToilLockWorkSpace(buildingThing, workindex));
                    retlist.Add(ToilGoto.GotoThing(buildingThing, g_emPathEndMode.Touch, workindex));
                    retlist.Add(new ToilJump2Building(buildingThing, workindex));
                }
            }
            retlist.Add(new ToilPractice());
            return retlist;
        }
    }
}
