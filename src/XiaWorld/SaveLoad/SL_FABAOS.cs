using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The treasures flying in fights and the next treasure ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_FABAOS
    {
        [JsonProperty]
        public List<SL_FABAO> Fabaos = new List<SL_FABAO>();

        [JsonProperty]
        public int MID;

        /// <summary>
        /// One flying treasure: Pos is {x, y, height}; Target is a thing ID when positive and a
        /// negated treasure ID when negative.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class SL_FABAO
        {
            [JsonProperty]
            public int ID;

            [JsonProperty]
            public float[] Pos;

            [JsonProperty]
            public int Owner;

            [JsonProperty]
            public int Item;

            [JsonProperty]
            public g_emFaBaoState State;

            [JsonProperty]
            public g_emFaBaoMode Mode;

            [JsonProperty]
            public float Cloud;

            [JsonProperty]
            public int Target;
        }
    }
}
