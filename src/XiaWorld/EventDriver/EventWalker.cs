/*
 * Sends Human walkers. fParam1 gives their number, at least 1, sParam1 and sParam2 are passed
 * through, and the level comes from fParam2.
 */
using UnityEngine;

namespace XiaWorld.EventDriver
{
    public class EventWalker : EventBase
    {
        public override bool Check(GameEventMgr.EventData data)
        {
            return true;
        }
 
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int level = 1;
            // A zero or negative fParam2 keeps level 1. A value such as 3.7 becomes 3 after
            // truncation.
            if (data.fParam2>0)
            {
                level = (int) data.fParam2;
            }
            
            World.Instance.map.AddWalker("Human", Mathf.Max(1, (int) data.fParam1), data.sParam1, level,
                data.ID, data.sParam2);
            return true;
        }
    }
}
