using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Kills a person who can no longer act (a downed one, ordered from the map by
    /// UILogicMode_IndividualCommand's attack when the worker does not fight it): the worker walks
    /// up to the target and strikes the last blow. The target comes as the job's argument.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobKill : JobBase
    {
        [JsonProperty]
        private int TargetID;

        public JobKill()
        {
        }

        private Npc Target
        {
            get
            {
                return ThingMgr.Instance.FindThingByID(TargetID) as Npc;
            }
        }

        protected override void OnInit(params object[] objs)
        {
            Npc target = objs[0] as Npc;
            GException.G_Assert(target != null);
            TargetID = target.ID;
        }

        protected override bool OnCheckFaildCondition()
        {
            Npc target = Target;
            return target != null && target.IsValid && !target.IsDeath;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoThing(Target, g_emPathEndMode.Touch, 0, true, TFMgr.Get("前往")));
            list.Add(new ToilDo("_Kill", 1.1f, TFMgr.Get("击杀"), "kszdpugong4"));
            return list;
        }

        private static void _Kill(ToilDo data, bool did)
        {
            Npc target = (data.Job as JobKill).Target;
            if (did && target != null && !target.IsDeath)
            {
                target.PropertyMgr.BodyData.Kill(data.Job.Worker.GetName());
            }
        }
    }
}
