using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A person's relations: kinship and favour by relation name with the other people's IDs, the
    /// attitudes and talks by person ID, and the cached relative names.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_NpcRelatiomData
    {
        [JsonProperty]
        public Dictionary<int, NpcRelation.NpcInteractiveData> Interactive;

        [JsonProperty]
        public Dictionary<int, NpcRelation.NpcRelationData> Relation;

        [JsonProperty]
        public List<NpcRelation.NpcRelationCache> Cache;

        [JsonProperty]
        public Dictionary<string, List<int>> Ships = new Dictionary<string, List<int>>();

        [JsonProperty]
        public Dictionary<string, List<int>> BeFavour = new Dictionary<string, List<int>>();
    }
}
