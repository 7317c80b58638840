/*
 * Spawns the creature named in sParam1 through AddGodAnimal, with fParam1 as the chance, and
 * returns that call's result.
 */
namespace XiaWorld.EventDriver
{
    public class EventMonster : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            string monster = data.sParam1;
            float chance = data.fParam1;
            return World.Instance.map.AddGodAnimal(monster, chance);
        }
    }
}
