using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A person's record: what they hold and use by thing ID, their facing, equipment, needs and
    /// tiredness of each pastime.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Npc
    {
        [JsonProperty]
        public float Ang;

        [JsonProperty]
        public int InBuilding;

        [JsonProperty]
        public int ItemInHand;

        [JsonProperty]
        public int NpcInHand;

        [JsonProperty]
        public int Bed;

        [JsonProperty]
        public int Practice;

        [JsonProperty]
        public SL_NpcEquip Equip;

        [JsonProperty]
        public Dictionary<g_emNeedType, float> Needs = new Dictionary<g_emNeedType, float>();

        [JsonProperty]
        public Dictionary<string, float> Funs = new Dictionary<string, float>();
    }
}
