using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The missiles in flight by ID and the next missile ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_MISSILE
    {
        [JsonProperty]
        public Dictionary<int, MissileBase> Missiles;

        [JsonProperty]
        public int ID;
    }
}
