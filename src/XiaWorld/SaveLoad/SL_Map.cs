using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// What the map saves beside its JSON members: the fog switch and the spreading fire.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Map
    {
        [JsonProperty]
        public bool NoFog;

        /// <summary>
        /// Spread power by kind, then by grid key; cells without power are left out.
        /// </summary>
        [JsonProperty]
        public Dictionary<g_emSpreadKind, Dictionary<int, float>> Spread = new Dictionary<g_emSpreadKind, Dictionary<int, float>>();
    }
}
