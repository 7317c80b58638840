/*
 * Spawns elite enemies of type sParam1 from one random side, passing fParam1, sParam2 and a random
 * value from 0 to 3.
 */
namespace XiaWorld.EventDriver
{
    public class EventYaoShouAttack : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            NpcMgr.Instance.CreateEliteEnemysAtSide(data.sParam1, (g_emThingDir) World.RandomRange(1, 5),
                World.Instance.map, World.RandomRange(0, 4),-1,(int) data.fParam1,-1,data.sParam2);
            return true;
        }
    }
}
