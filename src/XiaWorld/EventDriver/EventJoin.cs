/*
 * Adds Human joiners. fParam1 gives how many, raised to at least 1, and one random level from 1 to
 * 19 is passed for the whole call.
 */
using UnityEngine;

namespace XiaWorld.EventDriver
{
    public class EventJoin : EventBase
    {
        public override bool Check(GameEventMgr.EventData data)
        {
            return true;
        }
 
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int level = World.RandomRange(1, 20);
            World.Instance.map.AddJoiner("Human", Mathf.Max(1, (int) data.fParam1), level,data.ID);
            return true;
        }
    }
}
