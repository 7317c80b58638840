/*
 * Sends one Human walker whose level is fParam1, carrying sParam2 and any saved param1.
 */
namespace XiaWorld.EventDriver
{
    public class EventVisitor : EventBase
    {
        public override bool Check(GameEventMgr.EventData data)
        {
            return true;
        }
 
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int level = (int) data.fParam1;
            // The second-to-last argument is drawn from 3 to 9, or from 5 to 9 when the level is
            // 11.
            World.Instance.map.AddWalker("Human", 1, null,
                level, data.ID, data.sParam2, World.RandomRange(level!=11?3:5, 10), save != null?save.param1:0);
            return true;
        }
    }
}
