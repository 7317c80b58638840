/*
 * Watches the grids around one building and reports what enters or leaves them back to that
 * building. A sittable building on a grid is registered as that key's workspace chair. Other real
 * buildings and tall plants or mines lock or release the workspace, and npcs are forwarded to the
 * building's Helper when there is one. Building must be assigned before any grid event arrives,
 * because every hook reads it.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    public class AreaBuildingWorkSpace : AreaBase
    {
        public AreaBuildingWorkSpace() : base(null)
        { }

        protected override void OnInit(AreaTypeDef def)
        {
        }

        public BuildingThing Building { get; set; }

        protected override void OnThingEnter(int key, Thing thing)
        {
            if (thing.ThingType == g_emThingType.Building && thing.TagData.CheckTag("Sitable") > 0)
            {
                this.Building.SetWorkSpaceChair(key, thing);
            }
            else if (thing != this.Building)
            {
                // On entry only buildings whose IsVirtualBuilding is zero or below count. The
                // matching leave check has no such test, so any building leaving triggers the
                // call.
                bool bRealBuild = thing.ThingType == g_emThingType.Building && thing.def.Building.IsVirtualBuilding <= 0;
                bool bPlant = thing.ThingType == g_emThingType.Plant && (thing.def.Plant.Kind == g_emPlantKind.HighPlant || thing.def.Plant.Kind == g_emPlantKind.Mine);
                if (bRealBuild || bPlant)
                {
                    // Entry passes false as the last argument, and OnThingLeave passes true for
                    // the same thing and key.
                    this.Building.LockWorkSpace(thing, key, false);
                }
            }
        }

        protected override void OnThingLeave(int key, Thing thing)
        {
            if (thing.ThingType == g_emThingType.Building && thing.TagData.CheckTag("Sitable") > 0)
            {
                // Clearing the chair slot by key undoes the SetWorkSpaceChair made when the
                // sittable thing entered.
                this.Building.SetWorkSpaceChair(key, null);
            }
            else if (thing != this.Building)
            {
                bool bRealBuild = thing.ThingType == g_emThingType.Building;
                bool bPlant = thing.ThingType == g_emThingType.Plant && (thing.def.Plant.Kind == g_emPlantKind.HighPlant || thing.def.Plant.Kind == g_emPlantKind.Mine);
                if (bRealBuild || bPlant)
                {
                    this.Building.LockWorkSpace(thing, key, true);
                }
            }

        }

        protected override void OnNpcEnter(int key, Npc npc)
        {
            if (Building.Helper != null) Building.Helper.OnNpcEnter(npc);
        }

        protected override void OnNpcLeave(int key, Npc npc)
        {
            if (Building.Helper != null) Building.Helper.OnNpcLeave(npc);
        }
    }
}
