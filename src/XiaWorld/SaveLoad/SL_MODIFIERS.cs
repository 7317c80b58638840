using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Modifier;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Every modifier that still has an owner, by ID, and the next modifier ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_MODIFIERS
    {
        [JsonProperty]
        public Dictionary<int, ModifierBase> data;

        [JsonProperty]
        public int id;
    }
}
