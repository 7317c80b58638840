/*
 * Sends a worker to a building to produce items for a make-item command. The worker locks a free
 * workspace, walks to touch it, jumps into the building and runs ToilMakeItem with the command's
 * ProduceKind. The command is finished on leave only when the job was done.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMakeItem : JobBase
    {

        /// <summary>
        /// Set in OnInit from CMD.OwnerThing and asserted non-null there; it is not marked for
        /// serialization.
        /// </summary>
        BuildingThing Building;
        
        public JobMakeItem()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Building = CMD.OwnerThing as BuildingThing;
            GException.G_Assert(Building != null);
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            // The cast is used to read ProduceKind for the make toil.
            CommandMakeItem cs = CMD as CommandMakeItem;
			List<ToilBase> tlist = new List<ToilBase>();

            // One workspace index is computed here and shared by the lock, goto and jump toils, so
            // all three target the same slot.
            int workspace = Building.CheckWorkSpace();
            tlist.Add(new ToilLockWorkSpace(Building, workspace));
            tlist.Add(ToilGoto.GotoThing(Building, g_emPathEndMode.Touch, workspace));
            tlist.Add(new ToilJump2Building(Building, workspace));
            tlist.Add(new ToilMakeItem(Building, cs.ProduceKind));

            return tlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The command is finished only when the job was completed.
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
