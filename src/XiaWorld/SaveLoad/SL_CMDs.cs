using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Every order and the next order ID. Orders are of many classes, so each keeps its class
    /// name, which must be a Command.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_CMDs
    {
        [JsonProperty]
        public int id;

        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<Command> CMDs = new List<Command>();
    }
}
