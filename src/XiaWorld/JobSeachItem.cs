using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Searches a thing on the map that has a Seach order and is not a person (BehaviourSeach; a
    /// body goes to JobSeachNpc): the worker walks up to it and ToilSeach looks it over, drops
    /// what it holds and takes it off the map; the order ends.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobSeachItem : JobBase
    {
        public JobSeachItem()
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilLockThing(CMD.OwnerThing, 1, false, null, false));
            list.Add(ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch));
            list.Add(new ToilSeach(CMD.OwnerThing as PlantThing));
            return list;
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
