using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 门派数据
    /// One school of the world: a row of Settings/World/Schools/*.txt, an old school the player left
    /// behind, or a player's school kept across games in GlobleDataMgr.PlayerSchools.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SchoolData
    {
        [JsonProperty]
        public int ID;
        [JsonProperty]
        public string Name;
        [JsonProperty]
        public string Desc;
        [JsonProperty]
        public g_emSchoolLevel Level;
        [JsonProperty]
        public g_emPrestigeRank Rank;
        /// <summary>
        /// The gong level of its people.
        /// </summary>
        [JsonProperty]
        public int GLevel;
        /// <summary>
        /// Its gong and its secret book (names of defs).
        /// </summary>
        [JsonProperty]
        public string Gong;
        [JsonProperty]
        public string Miji;
        /// <summary>
        /// The grand master's name.
        /// </summary>
        [JsonProperty]
        public string GMaster;
    }
}
