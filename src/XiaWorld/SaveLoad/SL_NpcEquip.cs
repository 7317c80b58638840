using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Equipment by slot as item IDs, the normal weapon's ID and the slots of the active charms.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_NpcEquip
    {
        [JsonProperty]
        public int Normal;

        [JsonProperty]
        public Dictionary<int, int> Equips = new Dictionary<int, int>();

        [JsonProperty]
        public List<int> FuActiveList = new List<int>();
    }
}
