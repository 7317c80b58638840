using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The tutorial tasks finished so far.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_TEACH
    {
        [JsonProperty]
        public List<int> Finished;
    }
}
