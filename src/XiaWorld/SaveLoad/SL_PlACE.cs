using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The places found on the world map by name, and the explorations under way.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_PlACE
    {
        [JsonProperty]
        public Dictionary<string, PlacesMgr.PlaceData> Founded;

        [JsonProperty]
        public List<PlacesMgr.MapExploreData> MapExplors;
    }
}
