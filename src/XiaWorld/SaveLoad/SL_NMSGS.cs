using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The message history (removed entries included), the specially handled messages and the
    /// two combat flags: bosses on the map and ordinary enemies on the map.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_NMSGS
    {
        [JsonProperty]
        public List<MessageMgr.MessageData> data;

        [JsonProperty]
        public List<MessageMgr.MessageData> specialHandleDatas;

        [JsonProperty]
        public int inFightB;

        [JsonProperty]
        public bool inFightN;
    }
}
