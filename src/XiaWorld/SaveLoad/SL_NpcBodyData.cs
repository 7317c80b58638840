using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A character's body in a save (SL_NpcPropertyMgr.BodyData): the lost parts by name, each
    /// damage with its part and progress, the elixirs still working, and whether it is dead.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_NpcBodyData
    {
        public class Damage
        {
            public int ID;
            public string Part;
            public string Name;
            public float Progress;
            public string From;
            public float Treat;
            public float TreatDuration;
        }

        public class Elixir
        {
            public g_emDamageLable Lable;
            public float Value;
            public float Duration;
        }

        [JsonProperty]
        public bool Dead;
        [JsonProperty]
        public int MaxID;
        [JsonProperty]
        public List<string> RemovedParts = new List<string>();
        [JsonProperty]
        public List<Damage> Damages = new List<Damage>();
        [JsonProperty]
        public List<Elixir> Elixirs = new List<Elixir>();
    }
}
