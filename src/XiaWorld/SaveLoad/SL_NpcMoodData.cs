using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A person's moods as one flat list (each keeps its group), the shown and computed mood and
    /// the running totals.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_NpcMoodData
    {
        [JsonProperty]
        public int MID;

        [JsonProperty]
        public float RValue;

        [JsonProperty]
        public float CValue;

        [JsonProperty]
        public List<NpcMoodMgr.NpcMood> Moods = new List<NpcMoodMgr.NpcMood>();

        [JsonProperty]
        public Dictionary<string, float> MoodValueTol;
    }
}
