using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The map secrets in the world and when each secret last triggered.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_STORY
    {
        [JsonProperty]
        public List<SecretData> Secrets;

        [JsonProperty]
        public Dictionary<int, float> LastTrigger;
    }
}
