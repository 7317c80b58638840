/*
 * Wraps a 6-long birth toil with the Sleep animation between two ToilLockThing toils on the
 * command's item. The worker walks to the item's grid after the first lock and releases it with
 * the last toil.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace XiaWorld
{
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class JobBirthIt : JobBase
    {
        const float BirthTime = 6;

        protected override List<ToilBase> GetToilList()
        {
            ItemThing b = CMD.OwnerThing as ItemThing;
            return new List<ToilBase>()
               {
                   new ToilLockThing(b,0),
                   new ToilGoto(b.Key),
                   new ToilBirth(BirthTime, b, "Sleep"),
                   new ToilLockThing(b,1,true),
               };
        }
    }
}
