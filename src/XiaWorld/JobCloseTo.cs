using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 靠近: a person answers the CloseToTreat order on himself by walking up to the one the order
    /// names (WorkParam0: the one who treats him), so the treatment can begin. The order ends when
    /// he is there.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCloseTo : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;

        public JobCloseTo()
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!Ready)
            {
                return false;
            }
            Thing target = CMD != null ? CMD.WorkParam0 as Thing : null;
            return target != null && target.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            Thing target = CMD != null ? CMD.WorkParam0 as Thing : null;
            if (target == null || !target.IsValid || target == Worker)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch, 0, true).SetFlag("Close"));
            Ready = true;
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state == g_emJobToilState.Succeeded && toil.Flag == "Close")
            {
                CMD.FinishCommand();
            }
        }
    }
}
