using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// An area's spaces by thing ID, in their order.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_AreaBase
    {
        [JsonProperty]
        public List<int> SpaceList = new List<int>();
    }
}
