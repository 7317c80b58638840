/*
 * An order on a body that keeps only the tomb building's ID, which is saved, and looks the
 * building up each time. The order is removable once the building is gone or invalid.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Bury this body in the given tomb building.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBuryMe : Command
    {
        [JsonProperty]
        public int BuildingID;

        public CommandBuryMe()
        {
        }

        public BuildingThing Building
        {
            get
            {
                return ThingMgr.Instance.FindThingByID(BuildingID) as BuildingThing;
            }
        }

        protected override void OnInit(params object[] objs)
        {
            Thing t = objs.Length > 0 ? objs[0] as Thing : null;
            // Without a Thing argument the stored ID is 0.
            BuildingID = t != null ? t.ID : 0;
        }

        protected override bool CheckRemoveAble()
        {
            BuildingThing b = Building;
            return b == null || !b.IsValid;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            // The npc that owns the order cannot take it.
            if (!base.CouldBeFind(npc) || OwnerThing == npc)
            {
                return false;
            }
            Npc body = OwnerThing as Npc;
            // The body must lie on the ground with a free lock, and both the body and the building
            // must be reachable by touch path, or the order stays hidden from this npc.
            if (body == null || !body.AtG || body.Lock.FreeCount <= 0)
            {
                return false;
            }
            return CheckTouchPath(npc, body, g_emPathEndMode.Touch) > 0 && CheckTouchPath(npc, Building, g_emPathEndMode.Touch) > 0;
        }
    }
}
