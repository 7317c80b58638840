/*
 * Accumulates step time and drops an Item_Shit item at the owner's Key, with the owner's name as
 * Author, once the time passes a random threshold. The timer is serialized, so progress survives a
 * save.
 */
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_Item_Laxative : ModifierBase
    {
        [JsonProperty]
        private float t = 0;
        protected override void OnEnter()
        {

        }
        protected override void OnLeave()
        {
            
        }

        protected override void OnStep(float dt)
        {
            
            t += dt;

            // A new threshold between 30 and 150 is drawn on every step, so the drop happens the
            // first time t exceeds that step's draw.
            if (t >= World.RandomRange(30, 150))
            {
                t = 0;
                var item = ThingMgr.Instance.AddItemThing(0, "Item_Shit", Mgr.me.map);
                item.Author = Mgr.me.GetName();
                Mgr.me.map.DropItem(item, Mgr.me.Key, false, false,false, false,0);
            }
        }
    } 
}
