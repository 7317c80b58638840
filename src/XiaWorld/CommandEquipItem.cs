using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// The owner npc is to put on the given item (a tool, a weapon, an umbrella), taking it from
    /// the ground or from his bag. It keeps its item, is over and is found as the eat order is.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandEquipItem : CommandEatItem
    {
        public CommandEquipItem()
        {
        }

        /// <summary>
        /// The cell of the item while it lies on the ground, else the owner's.
        /// </summary>
        public override int GridKey
        {
            get
            {
                Thing item = ThingMgr.Instance.FindThingByID(ItemId);
                return item != null && item.AtG ? item.Key : base.GridKey;
            }
        }
    }
}
