using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The running jobs and the next job ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_JOBS
    {
        [JsonProperty]
        public int JobID;

        [JsonProperty]
        public List<JobBase> jobs = new List<JobBase>();
    }
}
