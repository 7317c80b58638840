using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Every saved thing, plus the plants kept only as positions (by def name, visible and hidden
    /// apart) and the thing manager's own tables.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Things
    {
        [JsonProperty]
        public List<Thing> Things = new List<Thing>();

        [JsonProperty]
        public Dictionary<string, List<int>> SmallPlants = new Dictionary<string, List<int>>();

        [JsonProperty]
        public Dictionary<string, List<int>> SmallHides = new Dictionary<string, List<int>>();

        [JsonProperty]
        public int MID;

        [JsonProperty]
        public Dictionary<int, List<int>> HotKeyEx;

        [JsonProperty]
        public Dictionary<string, int> NormalWeapons;

        [JsonProperty]
        public Dictionary<string, List<int>> LingPlants;

        [JsonProperty]
        public HashSet<int> YaoShous;
    }
}
