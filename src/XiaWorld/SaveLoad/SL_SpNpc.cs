using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The rare cultivators waiting to come, and the one-off drops already given.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_SpNpc
    {
        [JsonProperty]
        public List<SpNpcInfo> SpNpcInfo;

        [JsonProperty]
        public Dictionary<string, OneOffDrop> Drops;
    }
}
