/*
 * A planting command whose owner is treated as a SpaceThing. PlantName is saved and resolved to a
 * plant def on each check. CouldBeFind refuses when the space already holds the same plant in a
 * state at or below Riped. It then needs a path to the space and the base check.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandPlant : Command
    {
        [JsonProperty]
        public string PlantName;

		public CommandPlant()
        {
		}
        protected override bool CouldBeFind(Npc npc)
        {
            ThingDef plantdef = ThingMgr.Instance.GetDef(g_emThingType.Plant, PlantName);
            SpaceThing space = this.OwnerThing as SpaceThing;

            if (space.CurThing != null && space.CurThing.def == plantdef)
            {
                var plant = space.CurThing as PlantThing;

                if (plant.PlantState <= g_emPlantState.Riped)  //已经有同种植物在生长了
                    return false;
            }

            // This path check uses the default end mode and rejects only an exact 0.
            int haspath = npc.world.map.CheckPath(npc, this.OwnerThing.Key);
            if (haspath == 0)
                return false;
            bool b = base.CouldBeFind(npc);
            if (!b)
                return false;
            return true;
        }
		protected override void OnInit(params object[] objs)
        {
		}
    }
}
