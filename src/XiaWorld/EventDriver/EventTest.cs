/*
 * Writes fParam1 and sParam1 to the debug log on entry and always succeeds.
 */
namespace XiaWorld.EventDriver
{
    public class EventTest : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            KLog.Dbg("EventTest Enter:"+ data.fParam1 + "," + data.sParam1);
            return true;
        }
    }
}
