using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// One saved world: MainManager fills the head values, then every manager writes its own part
    /// in list order; loading hands the same object back to each manager in the same order.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_GAME
    {
        [JsonProperty]
        public int MapSize;

        [JsonProperty]
        public string Seed;

        [JsonProperty]
        public string Version;

        /// <summary>
        /// The text the Lua GameMain.Save callback returns, given back to GameMain.Load.
        /// </summary>
        [JsonProperty]
        public string ModSave;

        [JsonProperty]
        public SL_STORY Story;

        [JsonProperty]
        public SchoolMgr School;

        [JsonProperty]
        public SL_MODIFIERS Modifier;

        [JsonProperty]
        public SL_PlACE Place;

        [JsonProperty]
        public SL_World World;

        /// <summary>
        /// Each entry is {npc id, popularity score}.
        /// </summary>
        [JsonProperty]
        public List<int[]> HotNpc;

        [JsonProperty]
        public SL_ESOTERICAL Esoterica;

        [JsonProperty]
        public SL_SKILL Skill;

        [JsonProperty]
        public SL_MISSILE Missile;

        [JsonProperty]
        public SL_FABAOS Fabao;

        [JsonProperty]
        public SL_JOBS Jobs;

        [JsonProperty]
        public SL_EVENTDRIVER EventDriver;

        [JsonProperty]
        public SL_NMSGS NMsg;

        [JsonProperty]
        public SL_TEACH Teach;

        [JsonProperty]
        public SL_SpNpc SpNpc;

        [JsonProperty]
        public SL_Repair Repair;
    }
}
