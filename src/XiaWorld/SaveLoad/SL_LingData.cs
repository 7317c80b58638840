using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Spirit energy of the map: each entry of Value is {key, value, source value}, and Source
    /// lists the keys that are springs.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_LingData
    {
        [JsonProperty]
        public int Size;

        [JsonProperty]
        public List<int> Source = new List<int>();

        [JsonProperty]
        public List<int[]> Value = new List<int[]>();
    }
}
