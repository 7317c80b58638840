using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A toil's record: its state machine and free slots for the toil's own values (thing IDs in
    /// the int slots, text in the string slot).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Toil
    {
        [JsonProperty]
        public KStateQ State;

        [JsonProperty]
        public int nP1;

        [JsonProperty]
        public int nP2;

        [JsonProperty]
        public int nP3;

        [JsonProperty]
        public string sP1;
    }
}
