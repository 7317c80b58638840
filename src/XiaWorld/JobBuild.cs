/*
 * Sends a worker to the command's building and runs its build toil. When the job completes, the
 * command is finished with false.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 通用建造任务
    /// </summary>
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class JobBuild : JobBase
    {
        BuildingThing Building;

        public JobBuild()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            // The owner must be a BuildingThing; the assert checks this before GetToilList relies
            // on Building.
            Building = CMD.OwnerThing as BuildingThing;
            GException.G_Assert(Building != null);
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>
            {
                ToilGoto.GotoThing(Building),
                new ToilBuild(Building),
            };
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The command is finished only after a completed job, so an unfinished build leaves it
            // open.
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false);
            }

        }

    }
}
