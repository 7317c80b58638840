using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A thing's record. The common values are kept by position in three lists, one per type:
    /// each Set appends, and each Get reads the next value of that type, so values must be read
    /// back in the order they were set. The kind-specific parts hang off Plant, Building and Npc.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_Thing
    {
        [JsonProperty]
        public int Rate;

        [JsonProperty]
        public int AtRoomID;

        /// <summary>
        /// The text the thing's Lua class saved.
        /// </summary>
        [JsonProperty]
        public string lua;

        [JsonProperty]
        public List<int> Is = new List<int>();

        [JsonProperty]
        public List<float> Fs = new List<float>();

        [JsonProperty]
        public List<string> Ss = new List<string>();

        [JsonProperty]
        public SL_Plant Plant;

        [JsonProperty]
        public SL_Building Building;

        [JsonProperty]
        public SL_Npc Npc;

        int ir;
        int fr;
        int sr;

        public void SetInt(int v)
        {
            Is.Add(v);
        }

        public void SetFloat(float v)
        {
            Fs.Add(v);
        }

        public void SetString(string v)
        {
            Ss.Add(v);
        }

        public int GetInt()
        {
            return Is[ir++];
        }

        public float GetFloat()
        {
            return Fs[fr++];
        }

        public string GetString()
        {
            return Ss[sr++];
        }
    }
}
