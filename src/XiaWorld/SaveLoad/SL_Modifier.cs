using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A modifier's record: its owner, where its definition comes from (a trait, an experience or
    /// a def name, in that order) and what its Lua helper saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Modifier
    {
        [JsonProperty]
        public int OwnerID;

        [JsonProperty]
        public string FromFeature;

        [JsonProperty]
        public string FromExperience;

        [JsonProperty]
        public string DefName;

        [JsonProperty]
        public string LuaSave;
    }
}
