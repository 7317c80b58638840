using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Clears a plant that has a Cutoff order: the worker claims it, walks up to it, cuts it down
    /// (ToilCutoff yields its harvest and drops) and the order ends. The plant comes from
    /// CMD.OwnerThing in OnInit and is not saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCutoff : JobBase
    {
        protected PlantThing Plant;

        public JobCutoff()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Plant = CMD.OwnerThing as PlantThing;
            // The order's owner must be a PlantThing.
            GException.G_Assert(Plant != null);
        }

        protected override bool OnCheckFaildCondition()
        {
            return Plant != null && Plant.IsValid;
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
            // The plant is claimed before the walk so no other worker takes it on the way.
            tlist.Add(new ToilLockThing(Plant, 1, false, null, false));
            tlist.Add(ToilGoto.GotoThing(Plant, g_emPathEndMode.Touch));
            // What the worker still holds on the plant is given back when the job ends.
            tlist.Add(new ToilCutoff(Plant, RemovePlant));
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
