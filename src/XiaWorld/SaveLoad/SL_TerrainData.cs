using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Terrain grouped by value: each terrain, stuff or facing name with the grid keys that carry
    /// it, which keeps the file small.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_TerrainData
    {
        [JsonProperty]
        public int Size;

        [JsonProperty]
        public Dictionary<string, List<int>> Top = new Dictionary<string, List<int>>();

        [JsonProperty]
        public Dictionary<string, List<int>> Under = new Dictionary<string, List<int>>();

        [JsonProperty]
        public Dictionary<string, List<int>> Stuff = new Dictionary<string, List<int>>();

        [JsonProperty]
        public Dictionary<g_emThingDir, List<int>> Dir = new Dictionary<g_emThingDir, List<int>>();
    }
}
