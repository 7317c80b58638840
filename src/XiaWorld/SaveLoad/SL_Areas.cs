using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The saved areas and the next area ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Areas
    {
        [JsonProperty]
        public int MID;

        [JsonProperty]
        public List<AreaBase> Areas = new List<AreaBase>();
    }
}
