using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A plant's growth values by position; PlantThing sets the meaning of each slot.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Plant
    {
        [JsonProperty]
        public float[] P;
    }
}
