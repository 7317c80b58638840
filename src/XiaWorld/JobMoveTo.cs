/*
 * Walks the worker to a target cell that can change while the job runs. The first toil list holds
 * only a short idle. On each step, when the command's target differs from LastTarget, a goto toil
 * is appended, LastTarget is updated and the current toil is finished as succeeded, all before the
 * base step runs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveTo : JobBase
    {
        /// <summary>
        /// Saved, and 0 for a new job, so the first step with a nonzero target appends a goto; a
        /// target still equal to LastTarget adds nothing.
        /// </summary>
        [JsonProperty]
        public int LastTarget;
        public JobMoveTo()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            CommandMoveTo cs = CMD as CommandMoveTo;
			List<ToilBase> tlist = new List<ToilBase>();

            // This idle gives the job a current toil that OnStepJob can finish once a target
            // arrives.
            tlist.Add(new ToilIdle( 1, false, null, null, false));
            return tlist;
        }
        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            CommandMoveTo cs = CMD as CommandMoveTo;
            if(LastTarget != cs.target)
            {
                AddToil(ToilGoto.GotoGrid(cs.target, g_emPathEndMode.OnPos));
                LastTarget = cs.target;
                // The current toil is finished before base.OnStepJob runs on the same step.
                GetCurToil().FinishToil(true);
            }
            base.OnStepJob(dt, unit);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if(Did && CMD != null)
            {
                CMD.FinishCommand();
            }
        }
		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    };
}
