using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The parts of a save from an older version that a reincarnation start reads: the map size
    /// and seed, the sect, the world with its things, the popular people and the fate driver.
    /// Every other part of the file is skipped.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_OLDGAME
    {
        [JsonProperty]
        public int MapSize;

        [JsonProperty]
        public string Seed;

        [JsonProperty]
        public string Version;

        [JsonProperty]
        public SchoolMgr School;

        [JsonProperty]
        public SL_World World;

        [JsonProperty]
        public List<int[]> HotNpc;

        [JsonProperty]
        public SL_EVENTDRIVER EventDriver;
    }
}
