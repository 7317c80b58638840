using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Every esoteric manual of the world and the next manual ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_ESOTERICAL
    {
        [JsonProperty]
        public List<EsotericaData> Data = new List<EsotericaData>();

        [JsonProperty]
        public int ID;
    }
}
