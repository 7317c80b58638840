using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 清扫: a worker answers a NeedClean order (dust left on a cell): he walks onto the cell and
    /// sweeps it for a while, which ends the order.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCleanFloor : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;

        public JobCleanFloor()
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            return Ready;
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            if (CMD == null || CMD.GridKey <= 0)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoGrid(CMD.GridKey, g_emPathEndMode.Touch));
            list.Add(new ToilIdle(3f / UnityEngine.Mathf.Max(0.1f, Worker.GetWorkEfficiency(this)), false, TFMgr.Get("清扫"), "assemble").SetFlag("Clean"));
            Ready = true;
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state == g_emJobToilState.Succeeded && toil.Flag == "Clean" && CMD != null)
            {
                DoLoveJob();
                CMD.FinishCommand();
            }
        }
    }
}
