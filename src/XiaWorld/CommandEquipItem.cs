using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// The owner npc is to put on the given item (a tool, a weapon, an umbrella), taking it from
    /// the ground or from his bag. The order is over once the item is gone.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandEquipItem : Command
    {
        [JsonProperty]
        public int ItemId;

        public CommandEquipItem()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Thing t = objs.Length > 0 ? objs[0] as Thing : null;
            ItemId = t != null ? t.ID : 0;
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
            return !item.AtG || CheckTouchPath(npc, item, g_emPathEndMode.Touch) > 0;
        }
    }
}
