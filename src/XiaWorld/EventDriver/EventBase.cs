/*
 * Base for scripted events: Check gates an event by its data and allows it unless overridden, and
 * Enter applies it, returning success.
 */
namespace XiaWorld.EventDriver
{
    public abstract class EventBase
    {
        public abstract bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save);
        
        protected EventBase(){}

        public virtual bool Check(GameEventMgr.EventData data)
        {
            return true;
        }
    }
}
