/*
 * Puts the worker to rest, first moving into a bed building when the command names one. If
 * WorkParam0 is a building the worker is not already in, the worker locks a workspace, walks to
 * touch it and jumps in. Then ToilTakeRest runs, followed by a final ToilJump2Building with a null
 * building and the flag set. On entering the job, locks held by the worker's EatFood command are
 * released, and OnInit marks the job as not interruptible.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveToBed : JobBase
    {

        public JobMoveToBed()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = true;
        }
        protected override bool OnCheckFaildCondition()
        {
            if(!Worker.CanDoAction) return false;

            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> tlist = new List<ToilBase>();
            if(CMD != null)
            {
                // The move steps are skipped when WorkParam0 is not a building or the worker is
                // already inside it.
                BuildingThing bth = CMD.WorkParam0 as BuildingThing;
                if(bth != null && Worker.InBuilding != bth)
                {
                    int workspace = bth.CheckWorkSpace();
                    tlist.Add(new ToilLockWorkSpace(bth, workspace));
                    tlist.Add(ToilGoto.GotoThing(bth, g_emPathEndMode.Touch, workspace));
                    tlist.Add(new ToilJump2Building(bth, workspace));
                }
            }
            // The rest and final jump toils are added in every case, with or without a command.
            tlist.Add(new ToilTakeRest(true));
            tlist.Add(new ToilJump2Building(null, 0, true));
            return tlist;
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if(Did && CMD != null)
            {
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // EatFood locks are released before the base enter logic runs.
            Command cr = Worker.CheckCommandSingle("EatFood");
            if(cr != null)
            {
                cr.UnLockAllByOwner(Worker);
            }

            base.OnEnterJob(unit);
        }
		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    };
}
