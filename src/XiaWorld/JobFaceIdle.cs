using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// The npc stands facing a thing for a time (being treated, taught, robbed of its body...).
    /// Params: the thing to face (may be null), the time, the text, the animation, the idle
    /// step's flag, and the ID of the job that holds it there: when that job is over, this one
    /// ends too.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFaceIdle : JobBase
    {
        [JsonProperty]
        private int FaceID;
        [JsonProperty]
        private float Duration;
        [JsonProperty]
        private string Desc;
        [JsonProperty]
        private string Ani;
        [JsonProperty]
        private string IdleFlag;
        [JsonProperty]
        private int HolderJobID;

        public JobFaceIdle()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Thing face = objs.Length > 0 ? objs[0] as Thing : null;
            FaceID = face != null ? face.ID : 0;
            Duration = objs.Length > 1 ? System.Convert.ToSingle(objs[1]) : 10f;
            Desc = objs.Length > 2 ? objs[2] as string : null;
            Ani = objs.Length > 3 ? objs[3] as string : null;
            IdleFlag = objs.Length > 4 ? objs[4] as string : null;
            HolderJobID = objs.Length > 5 ? System.Convert.ToInt32(objs[5]) : 0;
        }

        protected override List<ToilBase> GetToilList()
        {
            ToilBase idle = new ToilIdle(Duration, false, Desc, Ani);
            if (!string.IsNullOrEmpty(IdleFlag))
            {
                idle.SetFlag(IdleFlag);
            }
            return new List<ToilBase> { idle };
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            FaceTo();
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            FaceTo();
        }

        private void FaceTo()
        {
            if (FaceID <= 0)
            {
                return;
            }
            Thing face = ThingMgr.Instance.FindThingByID(FaceID);
            if (face != null && face != Worker)
            {
                Worker.Face2Pos(face.Pos);
            }
        }

        protected override bool OnCheckFaildCondition()
        {
            if (HolderJobID > 0)
            {
                JobBase holder = JobMgr.Instance.FindJobByID(HolderJobID);
                if (holder == null || holder.IsFinished)
                {
                    return false;
                }
            }
            return true;
        }

        public override string GetDesc()
        {
            return string.IsNullOrEmpty(Desc) ? base.GetDesc() : Desc;
        }
    }
}
