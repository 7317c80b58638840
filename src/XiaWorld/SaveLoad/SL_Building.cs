using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A building's record: the owners by ID and free slots for its helper's and production's
    /// values.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Building
    {
        [JsonProperty]
        public List<int> Owners;

        [JsonProperty]
        public int nP1;

        [JsonProperty]
        public int nP2;

        [JsonProperty]
        public float fP1;

        /// <summary>The production queue of a workshop (BuildingProduce).</summary>
        [JsonProperty]
        public List<BuildingProduce.BuildingProduceData> ProduceList;
    }
}
