/*
 * An order that keeps only the item's ID, which is saved. It becomes removable once that item is
 * gone or invalid, and it can be found while the item still has free count.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// The owner npc eats the given item, walking to it or being fed with it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandEatItem : Command
    {
        [JsonProperty]
        public int ItemId;

        public CommandEatItem()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Thing t = objs.Length > 0 ? objs[0] as Thing : null;
            ItemId = t != null ? t.ID : 0;
        }

        protected override bool CheckRemoveAble()
        {
            Thing item = ThingMgr.Instance.FindThingByID(ItemId);
            return item == null || !item.IsValid;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc))
            {
                return false;
            }
            ItemThing item = ThingMgr.Instance.FindThingByID(ItemId) as ItemThing;
            if (item == null || item.FreeCount <= 0)
            {
                return false;
            }
            // An item not on the ground needs no path check, while one on the ground must be
            // reachable by touch.
            return !item.AtG || CheckTouchPath(npc, item, g_emPathEndMode.Touch) > 0;
        }
    }
}
