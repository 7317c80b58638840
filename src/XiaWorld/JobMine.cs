/*
 * Walks the worker onto the cell of the plant thing owned by a mine command and runs ToilMine on
 * it. The target is taken from CMD.OwnerThing in OnInit and asserted to be a PlantThing, and the
 * command is finished on leave when the job was done.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMine : JobBase
    {

        PlantThing Mine;
        
        public JobMine()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Mine = CMD.OwnerThing as PlantThing;
            GException.G_Assert(Mine != null);
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
			List<ToilBase> tlist = new List<ToilBase>();

            // The worker moves onto the plant's own cell rather than a touching cell.
            tlist.Add(ToilGoto.GotoGrid(Mine.Key));
            tlist.Add(new ToilMine(Mine));

            return tlist;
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
