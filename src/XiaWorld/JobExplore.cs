using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Explores a dark place that has an Explore order (BehaviourExplore, once food and water are
    /// on hand): while the worker gets ready, the behaviour's path search leaves in
    /// CMD.WorkParam0 the last known cell on the way; the worker walks there, then on into the
    /// dark until the place is in sight, and the order ends.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobExplore : JobBase
    {
        /// <summary>How close the worker comes to the place, in cells, to have seen it.</summary>
        private const float SeeDis = 5f;

        public JobExplore()
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilIdle(1f, false, TFMgr.Get("准备探索")).SetFlag("Ready"));
            list.Add(ToilGoto.GotoAndSee(CMD.GridKey, SeeDis).SetFogFind(false));
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            // The search has had its time: its cell, when it found one, comes first.
            if (toil.Flag == "Ready" && state == g_emJobToilState.Succeeded && CMD.WorkParam > 0)
            {
                AddToil(ToilGoto.GotoGrid(CMD.WorkParam, g_emPathEndMode.OnPos));
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand();
            }
        }
    }
}
