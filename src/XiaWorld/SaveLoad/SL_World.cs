using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The world itself with its things, areas, orders and the explored fog.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_World
    {
        [JsonProperty]
        public World world;

        [JsonProperty]
        public SL_Things thing;

        [JsonProperty]
        public SL_Areas areas;

        [JsonProperty]
        public SL_CMDs cmds;

        [JsonProperty]
        public byte[] fog;
    }
}
