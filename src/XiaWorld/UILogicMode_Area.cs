/*
 * Lets the player paint one kind of zone (storage, plant, disciple plant, tang or breeding) onto
 * map grids. OnModeEnter reads the command from objs[0] and sets the zone name and tile id. It
 * also shows existing zones of that kind and, if enabled, the grid mask. CheckThing decides per
 * grid key whether the zone may cover it, and Apply2Thing adds the grid to the zone found at
 * BeginKey or creates one. OnDragBegin records BeginKey, and OnApplyFinish redraws the zones and
 * shows a help hint.
 */
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    public class UILogicMode_Area : UILogicMode_SelectThingsBase
    {
        /// <summary>
        /// The command chosen on entry. CheckThing switches on it to pick the placement rules for
        /// each grid.
        /// </summary>
        g_emUICommandType cmdtype = default(g_emUICommandType);        
        Map map;

        /// <summary>
        /// Key of the grid where the current drag started, or of the last grid that created a zone.
        /// Apply2Thing looks up the zone to extend here.
        /// </summary>
        int BeginKey;
        /// <summary>
        /// Def name of the zone kind. It filters ShowAllArea and CheckArea and is passed to
        /// CreateArea and GetDef.
        /// </summary>
        string AreaName;

        public UILogicMode_Area()
        {
            this.Mode = g_emUILogicMode.Area;
        }

        public override void OnModeEnter(params object[] objs)
        {
            base.OnModeEnter(objs);

            map = WorldMgr.Instance.curWorld.map;

            SelectThing = false;

            // The caller must pass the command type as the first argument; an empty objs throws
            // here.
            cmdtype = (g_emUICommandType)objs[0];
            switch(cmdtype)
            {
                case g_emUICommandType.AreaStorage:
                    TiledID = -34;
                    AreaName = "Storage";
                    break;
                case g_emUICommandType.AreaPlant:
                    TiledID =-32;
                    AreaName = "Plant";
                    break;
                case g_emUICommandType.DiscipleAreaPlant:
                    TiledID = -38;
                    AreaName = "DisciplePlant";
                    break;
                case g_emUICommandType.AreaTang:
                    TiledID = -10;
                    AreaName = "Tang";
                    break;
                case g_emUICommandType.AreaBreeding:
                    AreaName = "Breeding";
                    TiledID = -34;
                    break;
                default:
                    // Any other command trips the assert, and AreaName and TiledID keep whatever
                    // the previous entry set.
                    GException.G_Assert(false);
                    break;
            }

            AreaMgr.Instance.ShowAllArea(AreaName);
            // The grid mask is shown only when the saved ShowBuildLine setting is positive; the
            // default 0 leaves it off.
            if (GlobleDataMgr.Instance.GetInt("ShowBuildLine", 0) > 0)
            {
                MapCamera.Instance.ShowGridMask(true);
            }
        }

        public override void OnModeStep(int key, float dt)
        {
            base.OnModeStep(key,dt);

            // Moves the grid mask to the world position of the hovered grid on every step.
            MapCamera.Instance.SetGridMaskPos(GridMgr.Inst.Grid2Pos(key));
        }

        public override void OnModeLeave()
        {
            // Called with null on leave, whereas entry passes the zone name.
            AreaMgr.Instance.ShowAllArea(null);

            base.OnModeLeave();

            MapCamera.Instance.ShowGridMask(false);
        }

        /// <summary>
        /// Plain clicks do nothing in this mode; input here goes through OnDragBegin, which records
        /// BeginKey.
        /// </summary>
        public override void OnClickMap(UnityEngine.Vector3 v, int key, int bnt)
        {
        }

        /// <summary>
        /// Example: a drag from key 100 over 101 with no zone there: at 100 CheckArea finds
        /// nothing, so CreateArea makes one and BeginKey becomes 100. At 101, CheckArea(100) finds
        /// that zone, so 101 is added to it.
        /// </summary>
        protected override void Apply2Thing(int key, Thing t)
        {
            AreaBase area = null;
            area = AreaMgr.Instance.CheckArea(BeginKey, AreaName);
            if (area != null)
            {
                // A zone of another name at BeginKey is not extended; BeginKey moves to this key
                // and the grid is skipped.
                if (area.def.Name != AreaName)
                {
                    BeginKey = key;
                    return;
                }
            }

            else
            {
                area = AreaMgr.Instance.CreateArea(AreaName, key, map);
                BeginKey = key;
                // If creation fails nothing is added, but BeginKey has already moved to key.
                if (area == null)
                {
                    return;
                }
            }

            area.AddGrid(key);
        }

        public override void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            // Only the primary button (0) with a nonzero key starts a drag; otherwise the base
            // handler is not called either.
            if (bnt != 0 || key == 0)
                return;

            BeginKey = key;

            base.OnDragBegin(pos, key, bnt);
        }

        protected override void OnApplyFinish(bool did)
        {
            AreaMgr.Instance.ShowAllArea(AreaName);

            // Only Storage and Plant zones show a mini help panel after applying.
            switch (AreaName)
            {
                case "Storage":
                    UILogicMgr.Instance.ShowMiniHelp(17, true);
                    break;
                case "Plant":
                    UILogicMgr.Instance.ShowMiniHelp(16, true);
                    break;
            }
        }

        /// <summary>
        /// Returns false for grids with no terrain def and for grids that already carry a zone of
        /// the same AreaType. It then applies the per-command rules below.
        /// </summary>
        protected override bool CheckThing(int key, Thing t)
        {            
            TerrainDef def = map.Terrain.GetTerrain(key);
            if (def == null)
            {
                return false;
            }

            // GetDef must return a def for AreaName, because its AreaType is read without a null
            // check.
            AreaTypeDef checkDef = AreaMgr.Instance.GetDef(AreaName);
            if (AreaMgr.Instance.CheckType(key, checkDef.AreaType))
            {
                return false;
            }

            // Storage, disciple plant and breeding need a walkable grid with no building. Plant
            // also needs terrain Fertility above 0. Tang only needs a valid grid key.
            switch(cmdtype)
            {
                case g_emUICommandType.AreaStorage:
                case g_emUICommandType.DiscipleAreaPlant:
                case g_emUICommandType.AreaBreeding:
                    if (!map.CheckGridWalkAble(key))
                    {
                        return false;
                    }
                    if(map.Things.GetThingAtGrid(key, g_emThingType.Building) != null)
                    {
                        return false;
                    }
                    break;
                case g_emUICommandType.AreaPlant:
                    if (!map.CheckGridWalkAble(key))
                    {
                        return false;
                    }
                    if(def.Fertility <= 0)
                    {
                        return false;
                    }                 
                    if (map.Things.GetThingAtGrid(key, g_emThingType.Building) != null)
                    {
                        return false;
                    }
                    break;
                case g_emUICommandType.AreaTang:
                    if (!GridMgr.Inst.KeyVaild(key))
                    {
                        return false;
                    }
                    break;
                default:
                    GException.G_Assert(false);
                    break;
            }

            return true;
        }
        protected override g_emThingType GetThingType()
        {
            return g_emThingType.Plant;
        }
    }
}
