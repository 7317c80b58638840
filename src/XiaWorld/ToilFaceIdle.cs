using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Holds another npc (the target) still, facing the worker, while the worker's job goes on:
    /// it starts a JobFaceIdle on the target that ends by itself once the worker's job is over.
    /// With force set a busy target is taken off its job; otherwise only an idle or free one is.
    /// The step itself ends at once.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilFaceIdle : ToilBase
    {
        [JsonProperty]
        private int TargetID;
        [JsonProperty]
        private int FaceID;
        [JsonProperty]
        private float Duration;
        [JsonProperty]
        private string Desc;
        [JsonProperty]
        private bool Force;
        [JsonProperty]
        private string Ani;
        [JsonProperty]
        private string IdleFlag;

        public ToilFaceIdle()
        {
        }

        public ToilFaceIdle(int targetid, int faceid, float t, string desc = null, bool force = false, string ani = null, string flag = null)
        {
            TargetID = targetid;
            FaceID = faceid;
            Duration = t;
            Desc = desc;
            Force = force;
            Ani = ani;
            IdleFlag = flag;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            Npc target = ThingMgr.Instance.FindThingByID(TargetID) as Npc;
            Thing face = ThingMgr.Instance.FindThingByID(FaceID);
            if (target != null && target != npc && target.IsValid && target.JobEngine != null)
            {
                JobBase cur = target.JobEngine.CurJob;
                bool free = cur == null || (cur.jobdef != null && cur.jobdef.Name == "JobFree");
                if (Force || free)
                {
                    JobBase job = JobMgr.Instance.CreateJob("JobFaceIdle", null, face, Duration, Desc, Ani, IdleFlag, Job != null ? Job.ID : 0);
                    if (job != null)
                    {
                        target.JobEngine.BeginJob(job);
                    }
                }
            }
            unit.IsFinished = true;
            m_bDid = true;
        }

        public override string GetDesc()
        {
            return Desc;
        }
    }
}
