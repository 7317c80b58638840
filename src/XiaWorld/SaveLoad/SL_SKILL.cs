using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The fight skills made during play, by name, with their indexes.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_SKILL
    {
        [JsonProperty]
        public Dictionary<string, FightSkillDef> SkillDefs;

        [JsonProperty]
        public Dictionary<string, int> SkillDefIndex;
    }
}
