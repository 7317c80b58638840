using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// The fate driver's state: which driver or difficulty pack runs, the queued events
    /// ({event id, due time, saved data id}, sorted by due time), their saved data, the weight
    /// changes in force and the day each event kind last happened.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_EVENTDRIVER
    {
        [JsonProperty]
        public string Driver;

        [JsonProperty]
        public DifficultyMgr.DifficultyPack DifPack;

        [JsonProperty]
        public List<float[]> Events = new List<float[]>();

        [JsonProperty]
        public Dictionary<int, GameEventMgr.EventSaveData> EventData = new Dictionary<int, GameEventMgr.EventSaveData>();

        [JsonProperty]
        public int EventDataID;

        [JsonProperty]
        public int LastTryDay;

        [JsonProperty]
        public List<GameEventMgr.WeightModifier> WeightModifiers = new List<GameEventMgr.WeightModifier>();

        [JsonProperty]
        public Dictionary<string, int> LastHappen = new Dictionary<string, int>();

        /// <summary>
        /// The day the event kind last happened; 0 if it never has.
        /// </summary>
        public int GetLastHappen(string kind)
        {
            int day;
            LastHappen.TryGetValue(kind, out day);
            return day;
        }

        public void SetLastHappen(string kind, int day)
        {
            LastHappen[kind] = day;
        }
    }
}
