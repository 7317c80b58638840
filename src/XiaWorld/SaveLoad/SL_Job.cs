using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A job's record: its order by ID, its state machine, its toils (a null slot for a finished
    /// one, so indexes stay in step) and two free slots for the job's own values.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Job
    {
        [JsonProperty]
        public int CMD;

        [JsonProperty]
        public KStateQ State;

        [JsonProperty]
        public List<ToilBase> Toils = new List<ToilBase>();

        [JsonProperty]
        public int nP1;

        [JsonProperty]
        public int nP2;
    }
}
