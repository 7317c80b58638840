using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A person's properties beside NpcPropertyMgr's own JSON members: backstories by ID (0 for an
    /// empty slot), traits and experiences by name, modifiers by ID, and the body, mood and
    /// relation parts.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_NpcPropertyMgr
    {
        [JsonProperty]
        public List<int> BackStory = new List<int>();

        [JsonProperty]
        public List<string> Feature = new List<string>();

        [JsonProperty]
        public List<string> Experience = new List<string>();

        [JsonProperty]
        public List<int> Modifier = new List<int>();

        [JsonProperty]
        public SL_NpcBodyData BodyData;

        [JsonProperty]
        public SL_NpcMoodData MoodData;

        [JsonProperty]
        public SL_NpcRelatiomData RelationData;
    }
}
