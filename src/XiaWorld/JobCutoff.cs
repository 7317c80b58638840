using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Clears a plant that has a Cutoff order: the worker claims it, walks up to it, cuts it down
    /// (ToilCutoff yields its harvest and drops) and the order ends. The plant comes from
    /// CMD.OwnerThing in OnInit and is not saved. Without an order the job clears a site (a
    /// building's footprint, a planting cell): the plants and whether they are taken off come as
    /// its parameters, and each is claimed, walked to and cut in turn.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCutoff : JobBase
    {
        protected List<PlantThing> Plants;
        private bool remove;

        public JobCutoff()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            if (CMD == null)
            {
                Plants = objs[0] as List<PlantThing>;
                remove = (bool)objs[1];
                return;
            }
            PlantThing plant = CMD.OwnerThing as PlantThing;
            // The order's owner must be a PlantThing.
            GException.G_Assert(plant != null);
            Plants = new List<PlantThing> { plant };
            remove = RemovePlant;
        }

        protected override bool OnCheckFaildCondition()
        {
            return Plants != null && Plants.Exists(p => p != null && p.IsValid);
        }

        /// <summary>Whether the cut plant is taken off the map (true) or left to CutRemove.</summary>
        protected virtual bool RemovePlant
        {
            get
            {
                return true;
            }
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> tlist = new List<ToilBase>();
            // The plants are claimed before the walk so no other worker takes them on the way.
            foreach (PlantThing plant in Plants)
            {
                tlist.Add(new ToilLockThing(plant, 1, false, null, false));
            }
            foreach (PlantThing plant in Plants)
            {
                tlist.Add(ToilGoto.GotoThing(plant, g_emPathEndMode.Touch));
                // What the worker still holds on the plant is given back when the job ends.
                tlist.Add(new ToilCutoff(plant, remove));
            }
            return tlist;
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
