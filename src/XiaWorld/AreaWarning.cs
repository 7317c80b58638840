/*
 * Acts as a trigger area: when a player NPC enters and is not on a JobLeave2Explore job, it fires
 * the configured game event and message, and with destoryWhenTrigger set it removes all of its
 * grids. An eventid or msgid of 0 or less turns that part off.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AreaWarning : AreaBase
    {
        [JsonProperty]
        public int eventid;

        [JsonProperty]
        public int msgid;

        [JsonProperty]
        public bool destoryWhenTrigger;

        protected override void OnNpcEnterArea(Npc npc, int key)
        {
            base.OnNpcEnterArea(npc, key);
            if (npc.IsPlayerThing && !(npc.JobEngine.CurJob is JobLeave2Explore))
            {
                if (eventid > 0)
                {
                    GameEventMgr.Instance.TriggerEvent(eventid, npc);
                }
                if (msgid > 0)
                {
                    MessageMgr.Instance.AddMessage(msgid, new List<Thing> { npc });
                }
                if (destoryWhenTrigger)
                {
                    RemoveAllGrid();
                }
            }
        }
    }
}
