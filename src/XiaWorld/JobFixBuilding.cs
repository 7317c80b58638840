/*
 * Repairs the building that owns the command. The worker walks until it touches the building and
 * then runs ToilFixBuilding on it. The command is finished on leaving only if the job actually did
 * its work.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFixBuilding : JobBase
    {
        private BuildingThing Building;

        public JobFixBuilding()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            this.Building = (this.CMD.OwnerThing as BuildingThing);
            // The command's owner must be a building, or the assert fails during init.
            GException.G_Assert(this.Building != null);
        }



        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();

            list.Add(ToilGoto.GotoThing(this.Building, g_emPathEndMode.Touch));

            list.Add(new ToilFixBuilding(this.Building));

            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Leaving without having done the work keeps the command open.
            if (this.Did && this.CMD != null)
            {
                this.CMD.FinishCommand();
            }
        }
    }
}
