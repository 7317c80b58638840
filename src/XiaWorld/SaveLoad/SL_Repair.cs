using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The IDs of the patches this world no longer needs.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Repair
    {
        [JsonProperty]
        public List<int> _UnNeedRepairID;
    }
}
