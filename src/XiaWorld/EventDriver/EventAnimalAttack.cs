/*
 * Spawns hostile creatures from one random map side. The pipe-separated ids in sParam1 form the
 * pool, and the range from fParam1 to fParam2 sets how many arrive.
 */
using System;

namespace XiaWorld.EventDriver
{
    public class EventAnimalAttack : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            // One side is drawn for the whole wave, so every enemy enters from the same edge.
            g_emThingDir dir = (g_emThingDir)World.RandomRange(1, 5);

            string[] aryIds = data.sParam1.Split('|');
            // The +1 makes fParam2 reachable. For example, 2 and 4 give a count of 2, 3 or 4.
            int count = World.RandomRange((int) data.fParam1, (int) data.fParam2 + 1);
            int idcount = aryIds.Length;
            // A single id is spawned in one call with the full count. With several ids, an id is
            // drawn for each enemy and spawned one at a time.
            if (idcount == 1)
            {
                World.Instance.map.AddEnemyAtSide(aryIds[0], dir, 0, XiaWorld.g_emNpcRichLable.Normal, 60, 300, count);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    string id = aryIds[World.RandomRange(0, idcount)];
                    World.Instance.map.AddEnemyAtSide(id, dir, 0, XiaWorld.g_emNpcRichLable.Normal, 60, 300, 1);
                }
            }

            return true;
        }
    }
}
