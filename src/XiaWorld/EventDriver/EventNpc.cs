/*
 * Applies a mood or modifier named in sParam1 to active NPCs. An fParam2 of 1 selects every active
 * NPC, and any other value selects only the player's.
 */
using System.Collections.Generic;

namespace XiaWorld.EventDriver
{
    /// <summary>
    /// 对NPC或者玩家的影响
    /// </summary>
    public class EventNpc : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            // Without a name there is nothing to apply, so the event fails.
            if (string.IsNullOrEmpty(data.sParam1))
            {
                return false;
            }
            
            List<Npc> lstNpcs = null;
            if (data.fParam2 == 1f)
            {
                lstNpcs = World.Instance.map.Things.GetActiveNpcs();
            }
            else
            {
                lstNpcs = World.Instance.map.Things.GetPlayerActiveNpcs();
            }

            foreach (var npc in lstNpcs)
            {
                // An fParam1 of 0 adds a mood tagged with the event name, and 1 adds a modifier.
                // Any other value changes no NPC but still succeeds.
                if (data.fParam1 == 0f)
                {//心情
                    npc.AddMood(data.sParam1, data.Name);
                }
                else if (data.fParam1 == 1f)
                {//buff
                    npc.AddModifier(data.sParam1, 1f, false, 1, 0);
                }
            }

            return true;
        }
    }
}
