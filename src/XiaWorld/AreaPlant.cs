/*
 * Manages a farm-plot area whose cells are kept sown with one chosen crop and harvested when ripe.
 * Adding a cell, or reloading a saved one, registers it as a life area with the map, and removing
 * a cell unregisters it. When a building enters a cell, its key is queued rather than removed at
 * once. SpaceStep, called per cell, first removes the cell if it is queued. Otherwise it issues a
 * Plant command when the cell lacks a suitable living crop, or a Harvest command on a ripe one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Opt-in serialization means only the fields marked JsonProperty are saved, including the
    /// pending removal queue.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaPlant : AreaBase
    {
		[JsonProperty]
		public bool IsDisciple;
		[JsonProperty]
		public string PlantName = string.Empty;

		public AreaPlant() : base("PlantSpace")
        {
		}

        protected override int TiledID
        {
            get
            {
                return -32;
            }
        }

        protected override void OnInit(AreaTypeDef def)
        {
            // A name already set, for example one restored from a save, is kept; the default is
            // applied only when the name is empty.
            if(string.IsNullOrEmpty(Name))
            {
                Name = TFMgr.Get("农田");
            }
            HasHUD = true;
        }

        protected override void OnAfterLoad()
        {
            // Loaded grids are re-registered with the map the same way newly added grids are.
            foreach (int key in m_lisGrids)
            {
                OnAddGird(key);
            }
        }

        /// <summary>
        /// Keys of cells a building has entered; each is removed from the area on that cell's next
        /// SpaceStep.
        /// </summary>
        [JsonProperty]
        public List<int> m_lisRemoveList = new List<int>();

        protected override void OnBuildingEnter(int key, BuildingThing thing)
        {
            m_lisRemoveList.Add(key);
        }

        protected override void OnRemoveGird(int key)
        {
            map.RemoveLifeArea(key, false);
        }

        protected override void OnAddGird(int key)
        {
            map.AddLifeArea(key, false);
        }

        public override void SpaceStep(float dt, SpaceThing t)
        {
            // Removal takes priority, and the step stops because the cell no longer belongs to the
            // area.
            if (m_lisRemoveList.Contains(t.Key))
            {
                m_lisRemoveList.Remove(t.Key);
                RemoveGrid(t.Key);
                return;
            }

            // With no crop chosen, cells are neither sown nor harvested.
            if (string.IsNullOrEmpty(PlantName)) return;
            PlantThing plant = t.CurThing as PlantThing;
            // Replanting is triggered when the cell is empty, holds a different thing or a dead
            // plant, or holds a non-HighPlant of the right kind whose state is past Tiny.
            if (t.CurThing == null || t.CurThing.def.Name != PlantName || !plant.IsAlive || (plant.def.Plant.Kind != g_emPlantKind.HighPlant && plant.PlantState > g_emPlantState.Tiny))
            {
                TerrainDef td = map.Terrain.GetTerrain(t.Key);
                ThingDef def_plant = ThingMgr.Instance.GetDef(g_emThingType.Plant, PlantName);
                // The terrain must accept the crop's sow-place kind, or no command is issued.
                if (!td.CheckVaild(def_plant.Plant.SowPlaceKind)) return;
                // An existing Plant command is reused rather than duplicated, and its crop name is
                // refreshed on every step.
                CommandPlant plant_command = t.AddCommandIfNotExist("Plant") as CommandPlant;
                plant_command.PlantName = def_plant.Name;
            }
            else if (t.CurThing != null && plant.IsRiped && World.Instance.GameMode != g_emGameMode.Build)
            {
                // Harvesting is never ordered while the game is in Build mode.
                plant.AddCommandIfNotExist("Harvest");
            }
        }
    }
}
