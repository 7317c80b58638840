/*
 * Runs the map-command mode, which lets the player mark grid cells or things with an order such as
 * logging, mining, harvesting, dismantling, clearing, removing areas or cancelling earlier orders.
 * OnModeEnter reads the command type from its first argument, sets the inherited selection flags
 * and shows the area overlay that the command will edit. CheckThing, Apply2Thing and GetThingType
 * all switch on that same command type: one says which kind of thing a command targets, one
 * accepts or rejects a grid key and thing, and one carries out the order. OnDragBegin picks a
 * cancel sub-mode that Apply2Thing reads while the drag lasts, and OnDragEnd resets it.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace XiaWorld
{
    public class UILogicMode_Command : UILogicMode_SelectThingsBase
    {
        /// <summary>
        /// Set once per mode entry from objs[0], so callers must pass a g_emUICommandType as the
        /// first argument. Every switch below reads it.
        /// </summary>
        private g_emUICommandType cmdtype;
        /// <summary>
        /// Chosen in OnDragBegin and read only by the shift branch of CancelCMD in Apply2Thing.
        /// With 0, shift toggles every item. With 1, it only turns actable items off. With 2, it
        /// only turns non-actable items on. OnDragEnd resets it to 0.
        /// </summary>
        private int CancelMode;
        public UILogicMode_Command()
        {
            this.Mode = g_emUILogicMode.Command;
        }

        /// <summary>
        /// Starts from rectangle selection with fog and map-validity checks on. The
        /// command-specific blocks after the cast then adjust those defaults.
        /// </summary>
        public override void OnModeEnter(params object[] objs)
        {
            base.OnModeEnter(objs);
            this.SelectThing = true;
            this.SelectMode = g_emSelectMode.Rect;
            this.CheckFog = true;
            this.CheckMapVaild = true;
            this.cmdtype = (g_emUICommandType)objs[0];
            // Each remove-area command shows only its own area type, so the player sees which
            // cells the drag will clear. OnModeLeave hides them again with null.
            if (this.cmdtype == g_emUICommandType.RemoveStorageArea)
            {
                AreaMgr.Instance.ShowAllArea("Storage");
            }

            if (this.cmdtype == g_emUICommandType.RemovePlantArea)
            {
                AreaMgr.Instance.ShowAllArea("Plant");
            }

            if (this.cmdtype == g_emUICommandType.RemoveDiscipleAreaPlant)
            {
                AreaMgr.Instance.ShowAllArea("DisciplePlant");
            }

            if (this.cmdtype == g_emUICommandType.RemoveTangArea)
            {
                AreaMgr.Instance.ShowAllArea("Tang");
            }

            if (this.cmdtype == g_emUICommandType.RemoveAreaBreeding)
            {
                AreaMgr.Instance.ShowAllArea("Breeding");
            }

            // Exploring targets a single cell, ignores fog and selects no thing, so the player can
            // mark cells that are still unexplored.
            if (this.cmdtype == g_emUICommandType.Explore)
            {
                this.CheckFog = false;
                this.SelectThing = false;
                this.SelectMode = g_emSelectMode.Single;
            }

            if (this.cmdtype == g_emUICommandType.CancelCMD)
            {
                this.CheckMapVaild = true;
                this.CheckFog = false;
            }

            // The four plant and mine orders share mini help page 2.
            if (this.cmdtype == g_emUICommandType.Log || this.cmdtype == g_emUICommandType.Mine || this.cmdtype == g_emUICommandType.Cutoff || this.cmdtype == g_emUICommandType.Harvest)
            {
                UILogicMgr.Instance.ShowMiniHelp(2, true);
            }

            // Relies on enum order: Hunting and every command type declared after it get mini help
            // page 3.
            if (this.cmdtype >= g_emUICommandType.Hunting)
            {
                UILogicMgr.Instance.ShowMiniHelp(3, true);
            }
        }

        public override void OnModeStep(int key, float dt)
        {
        }

        public override void OnModeLeave()
        {
            // Clears any area overlay that OnModeEnter turned on before the base class leaves the
            // mode.
            AreaMgr.Instance.ShowAllArea(null);
            base.OnModeLeave();
        }

        public override void OnClickMap(Vector3 v, int key, int bnt)
        {
            base.OnClickMap(v, key, bnt);
        }

        public override void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            base.OnDragBegin(pos, key, bnt);
            // Only cancelling needs a sub-mode. It looks at the item on the drag's starting cell,
            // beginkey, so a shift-drag applies one direction to every item instead of flipping
            // each one on its own.
            if (this.cmdtype == g_emUICommandType.CancelCMD)
            {
                this.CancelMode = 0;
                Thing thing = World.Instance.map.Things.GetThingAtGrid(this.beginkey, g_emThingType.Item);
                if (thing != null)
                {
                    // Example: if the drag starts on an actable item, CancelMode becomes 1, and
                    // every actable item under the drag is switched off while switched-off items
                    // stay as they are.
                    this.CancelMode = thing.Actable ? 1 : 2;
                }
            }
        }

        public override void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            base.OnDragEnd(pos, key, bnt);
            this.CancelMode = 0;
        }

        /// <summary>
        /// Carries out the order for one accepted key and thing. It either tags the thing with a
        /// named command through AddCommandIfNotExist, so repeated drags add no duplicate, removes
        /// the thing or terrain at once, or queues a grid-level command through CommandMgr.
        /// </summary>
        protected override void Apply2Thing(int key, Thing t)
        {
            switch (this.cmdtype)
            {
                case g_emUICommandType.Log:
                    t.AddCommandIfNotExist("Log");
                    break;
                case g_emUICommandType.Hunting:
                    t.AddCommandIfNotExist("Hunting");
                    break;
                case g_emUICommandType.ClearMine:
                    ThingMgr.Instance.RemoveThing(t);
                    break;
                case g_emUICommandType.Mine:
                    t.AddCommandIfNotExist("Mine");
                    break;
                case g_emUICommandType.Melting:
                    // An item marked for melting is made actable first, so it takes part in the
                    // order.
                    ItemThing item =  t as ItemThing;
                    if (!item.Actable)
                    {
                        item.SetActable(true);
                    }
                    t.AddCommandIfNotExist("Melting");
                    break;
                case g_emUICommandType.ClearItem:
                    ThingMgr.Instance.RemoveThing(t);
                    break;
                case g_emUICommandType.ClearBuilding:
                    ThingMgr.Instance.RemoveThing(t);
                    break;
                case g_emUICommandType.Cutoff:
                case g_emUICommandType.ClearPlant:
                    // In Build game mode plants are removed at once. In other modes a Cutoff
                    // command is added instead, for the game to carry out.
                    if (World.Instance.GameMode == g_emGameMode.Build)
                    {
                        ThingMgr.Instance.RemoveThing(t);
                    }
                    else
                    {
                        t.AddCommandIfNotExist("Cutoff", true);
                    }
                    break;
                case g_emUICommandType.Harvest:
                    t.AddCommandIfNotExist("Harvest");
                    break;
                case g_emUICommandType.Dismantle:
                    BuildingThing buildingThing = t as BuildingThing;
                    // Shift on a destroyed building puts it back to WaitMats and asks for its
                    // materials again, so it is rebuilt. Without shift, a destroyed building is
                    // removed.
                    if (Input.GetKey(KeyCode.LeftShift))
                    {
                        if(buildingThing.BuildingState == g_emBuildingState.Destroied)
                        {
                            buildingThing.ChangeState(g_emBuildingState.WaitMats);
                            buildingThing.AddMatNeed();
                        }
                    }
                    else if(buildingThing.BuildingState == g_emBuildingState.Destroied)
                    {
                        ThingMgr.Instance.RemoveThing(t, true);
                    }
                    else if(buildingThing.BuildingState == g_emBuildingState.WaitMats || buildingThing.BuildingState == g_emBuildingState.Confirm ||  buildingThing.BuildingState == g_emBuildingState.Cancel || t.def.Building.BeMade != null && t.def.Building.BeMade.CostStuffCount <= 0 && t.def.Building.BeMade.CostItems == null)
                    {
                        ThingMgr.Instance.RemoveThing(t, true);
                    }
                    else
                    {
                        t.AddCommandIfNotExist("Dismantle");
                    }
                    break;
                case g_emUICommandType.RemoveFloor:
                case g_emUICommandType.ClearFloor:                    
                    // Build mode deletes the floor terrain immediately. Otherwise a RemoveFloor
                    // order is queued for the grid key.
                    if (World.Instance.GameMode == g_emGameMode.Build)
                    {
                        World.Instance.map.Terrain.RemoveTerrain(key, true);
                    }
                    else
                    {
                        CommandMgr.Instance.AddSingleCMD("RemoveFloor", key);
                    }
                    break;
                case g_emUICommandType.RemovePlantArea:
                    // CheckThing accepts these keys only when CheckArea finds an area, and
                    // RemoveGrid here depends on that result being non-null.
                    AreaBase area = AreaMgr.Instance.CheckArea(key, "Plant");
                    area.RemoveGrid(key);
                    break;
                case g_emUICommandType.RemoveTangArea:
                    AreaBase areaTang = AreaMgr.Instance.CheckArea(key, "Tang");
                    areaTang.RemoveGrid(key);
                    break;
                case g_emUICommandType.RemoveAreaBreeding:
                    AreaBase areaBreeding = AreaMgr.Instance.CheckArea(key, "Breeding");
                    areaBreeding.RemoveGrid(key);
                    break;
                case g_emUICommandType.RemoveDiscipleAreaPlant:
                    area = AreaMgr.Instance.CheckArea(key, "DisciplePlant");
                    area.RemoveGrid(key);
                    break;
                case g_emUICommandType.RemoveStorageArea:
                    area = AreaMgr.Instance.CheckArea(key, "Storage");
                    area.RemoveGrid(key);
                    break;
                case g_emUICommandType.CancelCMD:
                    // The grid's lists are copied into arrays before the loops, so removing things
                    // inside a loop does not disturb the list being walked.
                    List<Thing> list = World.Instance.map.Things.GetThingsAtGrid(key);
                    if (list != null)
                    {
                        Thing[] array = new Thing[list.Count];
                        list.CopyTo(array);
                        Thing[] array2 = array;
                        foreach (Thing thing in array2)
                        {
                            // Shift only changes the actable state of items, under the rule
                            // CancelMode set when the drag began. Other thing types are skipped.
                            if (Input.GetKey(KeyCode.LeftShift))
                            {
                                if (thing.ThingType == g_emThingType.Item)
                                {
                                    if (this.CancelMode == 0)
                                    {
                                        thing.SetActable(!thing.Actable);
                                    }
                                    else if (this.CancelMode == 1 && thing.Actable)
                                    {
                                        thing.SetActable(!thing.Actable);
                                    }
                                    else if (this.CancelMode == 2 && !thing.Actable)
                                    {
                                        thing.SetActable(!thing.Actable);
                                    }
                                }
                            }
                            else
                            {
                                // Without shift, every order tag this mode can place is stripped
                                // from the thing.
                                thing.RemoveCommand("Log");
                                thing.RemoveCommand("Mine");
                                thing.RemoveCommand("Cutoff");
                                thing.RemoveCommand("Harvest");
                                thing.RemoveCommand("Dismantle");
                                thing.RemoveCommand("RemoveFloor");
                                thing.RemoveCommand("Explore");
                                thing.RemoveCommand("OutFire");
                                thing.RemoveCommand("Melting");
                                thing.RemoveCommand("Hunting");
                                thing.RemoveCommand("Sacrifice");
                                // Then the player's unfinished, non-virtual buildings are removed
                                // outright, using the same state and free-recipe rule as the
                                // immediate-removal case of Dismantle.
                                if (thing.IsPlayerThing &&
                                    thing.ThingType == g_emThingType.Building &&
                                    thing.def.Building.IsVirtualBuilding <= 0 &&
                                    ((thing as BuildingThing).BuildingState == g_emBuildingState.Destroied ||
                                     (thing as BuildingThing).BuildingState == g_emBuildingState.WaitMats ||
                                     (thing as BuildingThing).BuildingState == g_emBuildingState.Confirm || 
                                     (thing as BuildingThing).BuildingState == g_emBuildingState.Cancel ||
                                     thing.def.Building.BeMade != null &&
                                     thing.def.Building.BeMade.CostStuffCount <= 0 &&
                                     thing.def.Building.BeMade.CostItems == null))
                                {
                                    ThingMgr.Instance.RemoveThing(thing, true);
                                }
                            }
                        }
                    }

                    // NPCs on the cell lose any Hunting order, and virtual buildings on it are
                    // removed.
                    List<Npc> npcByKey = World.Instance.map.Things.GetNpcByKey(key);
                    if (npcByKey != null)
                    {
                        Npc[] array = new Npc[npcByKey.Count];
                        npcByKey.CopyTo(array);
                        Npc[] array2 = array;
                        foreach (Npc npc in array2)
                        {
                            npc.RemoveCommand("Hunting");
                        }
                    }

                    List<BuildingThing> virtualBuildings = World.Instance.map.Things.GetVirtualBuildings(key);
                    if (virtualBuildings != null)
                    {
                        BuildingThing[] array = new BuildingThing[virtualBuildings.Count];
                        virtualBuildings.CopyTo(array);
                        BuildingThing[] array2 = array;
                        foreach (BuildingThing t2 in array2)
                        {
                            ThingMgr.Instance.RemoveThing(t2);
                        }
                    }

                    break;
                case g_emUICommandType.Explore:
                    CommandMgr.Instance.AddSingleCMD("Explore", key);
                    break;
                case g_emUICommandType.OutFire:
                    CommandMgr.Instance.AddSingleCMD("OutFire", key);
                    break;
                default:
                    // Any command type without a case here trips the assertion.
                    GException.G_Assert(false);
                    break;
            }
        }

        protected override void OnApplyFinish(bool did)
        {
            string text = null;
            switch (this.cmdtype)
            {
                case g_emUICommandType.RemoveStorageArea:
                    text = "Storage";
                    break;
                case g_emUICommandType.AreaPlant:
                    text = "Plant";
                    break;
                case g_emUICommandType.DiscipleAreaPlant:
                    text = "DisciplePlant";
                    break;
                case g_emUICommandType.AreaTang:
                    text = "Tang";
                    break;
                case g_emUICommandType.AreaBreeding:
                case g_emUICommandType.RemoveAreaBreeding:
                    text = "Breeding";
                    break;
            }

            if (string.IsNullOrEmpty(text))
            {
                AreaMgr.Instance.ShowAllArea(text);
            }
        }

        /// <summary>
        /// Returns false to reject a key or thing. Cases that end with break fall through to the
        /// final return true. Some cases return directly.
        /// </summary>
        protected override bool CheckThing(int key, Thing t)
        {
            switch (this.cmdtype)
            {
                case g_emUICommandType.Log:
                {
                    // Logging needs a live, visible plant whose harvest data carries the Cut tag.
                    if (t == null)
                        return false;
                    if (t.ThingType != g_emThingType.Plant)
                        return false;
                    if (t.def.Harvest == null || t.def.Harvest.HarvestTag == null)
                        return false;
                    if (!t.def.Harvest.CheckHarvestTag(g_emHarvestTag.Cut))
                        return false;
                    PlantThing plantThing3 = t as PlantThing;
                    if (!plantThing3.IsAlive || plantThing3.IsHide)
                        return false;
                    // Ling plants are skipped while dragging, so they can only be marked by a
                    // direct click.
                    if (plantThing3.bLingPlant && this.IsDraging == true)
                        return false;

                    break;
                }
                case g_emUICommandType.Mine:
                case g_emUICommandType.ClearMine:
                {
                    // Mining and clearing mines need the Dig tag and a harvest value other than 0.
                    if (t == null)
                        return false;
                    if (t.ThingType != g_emThingType.Plant)
                        return false;
                    if (t.def.Harvest == null || t.def.Harvest.HarvestTag == null)
                        return false;
                    if (!t.def.Harvest.CheckHarvestTag(g_emHarvestTag.Dig))
                        return false;
                    PlantThing plantThing4 = t as PlantThing;
                    if (plantThing4.GetHarvestValue() == 0f)
                        return false;
                    break;
                }
                case g_emUICommandType.Melting:
                case g_emUICommandType.ClearItem:
                {
                    // An item qualifies only when it is valid, visible, has a non-zero count and
                    // has a FreeCount of at least 1.
                    if (t == null)
                        return false;
                    if (t.ThingType != g_emThingType.Item)
                        return false;
                    if (t.Count == 0)
                        return false;
                    ItemThing itemThing = t as ItemThing;
                    if (itemThing == null || !itemThing.IsValid || itemThing.IsHide || itemThing.FreeCount <= 0)
                        return false;
                    break;
                }
                case g_emUICommandType.Hunting:
                {
                    if (t == null)
                        return false;
                    // Only visible, living, valid NPCs qualify. Player NPCs and corpses are also
                    // rejected.
                    if (t.ThingType != g_emThingType.Npc)
                        return false;
                    Npc npc2 = t as Npc;
                    if (npc2 == null)
                        return false;
                    if (npc2.IsHide)
                        return false;
                    if (npc2.IsDeath)
                        return false;
                    if (!npc2.IsValid)
                        return false;
                    if (npc2.IsPlayerThing)
                        return false;
                    if (npc2.IsCorpse)
                        return false;
                    // Only non-wisdom-race NPCs (animals) are huntable; player NPCs, corpses
                    // and hidden ones are excluded above.
                    if (npc2.Race.RaceType == g_emNpcRaceType.Wisdom)
                        return false;
                    break;
                }
                case g_emUICommandType.ClearBuilding:
                {
                    if (t == null)
                        return false;
                    if (t.ThingType != g_emThingType.Building)
                        return false;
                    break;
                }
                case g_emUICommandType.Cutoff:
                case g_emUICommandType.ClearPlant:
                {
                    if (t == null)
                        return false;
                    if (t.ThingType != g_emThingType.Plant)
                        return false;
                    // Mine and Object plant kinds cannot be cut. For every other kind, only the
                    // Hide state excludes the plant.
                    if (t.def.Plant.Kind == g_emPlantKind.Mine)
                        return false;
                    if (t.def.Plant.Kind == g_emPlantKind.Object)
                        return false;
                    PlantThing plantThing = t as PlantThing;
                    if (plantThing.PlantState == g_emPlantState.Hide)
                        return false;
                    if (plantThing.bLingPlant && this.IsDraging == true)
                        return false;
                    break;
                }
                case g_emUICommandType.Harvest:
                {
                    if (t == null)
                        return false;
                    if (t.ThingType != g_emThingType.Plant)
                        return false;
                    if (t.def.Harvest == null || t.def.Harvest.HarvestTag == null)
                        return false;
                    // Harvesting accepts any of three tags: harvest, squat collection or stand
                    // collection. The plant must also have a non-zero harvest value and must not
                    // be hidden.
                    if (!t.def.Harvest.CheckHarvestTag(g_emHarvestTag.Harvest) &&
                        !t.def.Harvest.CheckHarvestTag(g_emHarvestTag.SquatCollection) &&
                        !t.def.Harvest.CheckHarvestTag(g_emHarvestTag.StandCollection))
                        return false;
                    PlantThing plantThing2 = t as PlantThing;
                    if (plantThing2.GetHarvestValue() == 0f || plantThing2.PlantState == g_emPlantState.Hide)
                        return false;
                    break;
                }
                case g_emUICommandType.Dismantle:
                {
                    if (t == null)
                        return false;
                    // Any player building qualifies whatever its state. Apply2Thing then decides
                    // whether to remove it or add a Dismantle order.
                    if (t.ThingType != g_emThingType.Building || !t.IsPlayerThing)
                        return false;
                    return true;
                }
                case g_emUICommandType.RemoveFloor:
                case g_emUICommandType.ClearFloor:
                {
                    TerrainDef terrain = WorldMgr.Instance.curWorld.map.Terrain.GetTerrain(key);
                    // The cell must hold floor terrain, meaning IsFloor is above 0. Example: a
                    // floor over water that has a building on it is rejected, while the same floor
                    // with no building is accepted.
                    bool res = (terrain != null && terrain.IsFloor > 0);
                    if (res && WorldMgr.Instance.curWorld.map.Terrain.GetTerrainUnder(key).IsWater)
                    {
                        if (WorldMgr.Instance.curWorld.map.Things.GetThingAtGrid(key, g_emThingType.Building) != null)
                        {
                            res = false;
                        }
                    }

                    return res;
                }
                case g_emUICommandType.RemoveStorageArea:
                {
                    AreaBase areaBase3 = AreaMgr.Instance.CheckArea(key, "Storage");
                    return areaBase3 != null;
                }
                case g_emUICommandType.RemoveTangArea:
                {
                    AreaBase areaBase4 = AreaMgr.Instance.CheckArea(key, "Tang");
                    return areaBase4 != null;
                }
                case g_emUICommandType.RemoveAreaBreeding:
                {
                    AreaBase areaBase5 = AreaMgr.Instance.CheckArea(key, "Breeding");
                    return areaBase5 != null;
                }
                case g_emUICommandType.RemovePlantArea:
                {
                    AreaBase areaBase = AreaMgr.Instance.CheckArea(key, "Plant");
                    return areaBase != null;
                }
                case g_emUICommandType.RemoveDiscipleAreaPlant:
                {
                    AreaBase areaBase2 = AreaMgr.Instance.CheckArea(key, "DisciplePlant");
                    return areaBase2 != null;
                }
                case g_emUICommandType.CancelCMD:
                {
                    // Accepts the key when any of the three lists that Apply2Thing clears (things,
                    // NPCs, virtual buildings) has entries.
                    List<Thing> thingsAtGrid = World.Instance.map.Things.GetThingsAtGrid(key);
                    if (thingsAtGrid != null && thingsAtGrid.Count > 0)
                    {
                        return true;
                    }

                    List<Npc> npcByKey = World.Instance.map.Things.GetNpcByKey(key);
                    if (npcByKey != null && npcByKey.Count > 0)
                    {
                        return true;
                    }

                    List<BuildingThing> virtualBuildings = World.Instance.map.Things.GetVirtualBuildings(key);
                    return virtualBuildings != null && virtualBuildings.Count > 0;
                }
                case g_emUICommandType.Explore:
                {
                    return true;
                }
                case g_emUICommandType.OutFire:
                {
                    // Only cells where fire currently spreads with power above 0 can take an
                    // OutFire order.
                    return World.Instance.map.Spread.GetSpreadPower(key, g_emSpreadKind.Fire) > 0;
                }
                default:
                    // The assertion fires for command types without a case, and the method then
                    // falls through to true.
                    GException.G_Assert(false);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Tells the selection base which thing type to look for. Area, floor, cancel, explore and
        /// fire commands return None because they work on grid keys rather than on one kind of
        /// thing.
        /// </summary>
        protected override g_emThingType GetThingType()
        {
            switch (this.cmdtype)
            {
                case g_emUICommandType.Log:
                case g_emUICommandType.Mine:
                case g_emUICommandType.Cutoff:
                case g_emUICommandType.Harvest:
                case g_emUICommandType.AreaStorage:
                case g_emUICommandType.AreaPlant:
                case g_emUICommandType.DiscipleAreaPlant:
                case g_emUICommandType.ClearPlant:
                case g_emUICommandType.ClearMine:
                    return g_emThingType.Plant;
                case g_emUICommandType.ClearBuilding:
                case g_emUICommandType.Dismantle:
                    return g_emThingType.Building;
                case g_emUICommandType.RemoveFloor:
                case g_emUICommandType.RemoveStorageArea:
                case g_emUICommandType.RemovePlantArea:
                case g_emUICommandType.RemoveDiscipleAreaPlant:
                case g_emUICommandType.CancelCMD:
                case g_emUICommandType.Explore:
                case g_emUICommandType.OutFire:
                case g_emUICommandType.AreaTang:
                case g_emUICommandType.RemoveTangArea:
                case g_emUICommandType.ClearFloor:
                case g_emUICommandType.AreaBreeding:
                case g_emUICommandType.RemoveAreaBreeding:
                    return g_emThingType.None;
                case g_emUICommandType.Hunting:
                    return g_emThingType.Npc;
                case g_emUICommandType.Melting:
                case g_emUICommandType.ClearItem:
                    return g_emThingType.Item;
                default:
                    return g_emThingType.None;
            }
        }
    }
}
