/*
 * Places buildings on the map. A preview follows the hovered grid and is tinted by whether the
 * spot passes the placement checks. A click places one building; dragging places one on every
 * suitable grid of a line or rectangle. OnModeEnter takes the building name, material and an
 * optional building or item being moved from objs, or reuses the last plain build when objs is
 * empty. It then builds the collider data and the preview. OnModeStep redraws when the hovered key
 * changes, CheckThing and CheckPutDown judge each spot, and Apply2Thing creates the building
 * through ThingMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using XiaWorld.Fight;
using System.Collections;

namespace XiaWorld
{
    public class UILogicMode_Build : UILogicModeBase
    {
        private string buildname;
        /// <summary>
        /// True from an accepted OnDragBegin until OnDragEnd. While set, clicks and pending delayed
        /// clicks place nothing.
        /// </summary>
        private bool isdraging = false;
        /// <summary>
        /// Grid where the drag started; together with the current key it defines the line or
        /// rectangle of grids.
        /// </summary>
        private int beginkey;
        private Map map;
        /// <summary>
        /// Facing used for the collider, the preview sprite and the placed building. It is reset to
        /// Down on every entry.
        /// </summary>
        private g_emThingDir dir = g_emThingDir.Down;
        private ThingDef def;
        /// <summary>
        /// Collider footprint, workspaces and render offset of def at the current dir. It is
        /// rebuilt on each entry and by ChangeDir.
        /// </summary>
        private CollierData coldata;
        /// <summary>
        /// Taken from the def. Single disables dragging, Line drags a linear run of grids, and any
        /// other mode drags a rectangle.
        /// </summary>
        private g_emSelectMode buildmode;
        /// <summary>
        /// A single preview object kept across entries. It is created on first need and only
        /// deactivated on leave.
        /// </summary>
        private BuildingView preView;
        /// <summary>
        /// Existing building being relocated. When set, one placement ends the mode.
        /// </summary>
        private BuildingThing MoveBuilding;
        private ItemThing MoveBuildingItem;
        private ThingDef StuffDef;

        /// <summary>
        /// Remembered only for plain builds, not moves, so entering with no arguments repeats the
        /// last building and material.
        /// </summary>
        public string LastBuildName;
        private ThingDef LastStuff;

        /// <summary>
        /// Last key handled by OnModeStep. Setting it to 0 makes the next step redraw even if the
        /// cursor has not moved.
        /// </summary>
        private int lastkey;
        private int DragingLast;

        public UILogicMode_Build()
        {
            this.Mode = g_emUILogicMode.Build;
        }

        public override void OnModeEnter(params object[] objs)
        {
            dir = g_emThingDir.Down;
            // With no arguments the last plain build is reused. If there was none, the mode
            // switches back to Select and stops.
            if (objs.Length == 0)
            {
                buildname = LastBuildName;
                StuffDef = LastStuff;
                MoveBuilding = null;
                MoveBuildingItem = null;

                if (string.IsNullOrEmpty(buildname))
                {
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
                    return;
                }
            }
            else
            {
                // Argument layout: [0] building name, [1] material def (wood when absent), [2]
                // building to move, [3] item that carries the move.
                buildname = objs[0] as string;
                if(objs.Length > 1)
                {
                    StuffDef = (ThingDef)objs[1];
                }
                else
                {
                    StuffDef = ThingMgr.WoodDef;
                }
                if(objs.Length > 2)
                {
                    MoveBuilding = (BuildingThing)objs[2];
                }
                else
                {
                    MoveBuilding = null;
                }

                if (objs.Length > 3)
                {
                    MoveBuildingItem = (ItemThing)objs[3];
                }
                else
                {
                    MoveBuildingItem = null;
                }

                // Moves are not remembered, so re-entering with no arguments never repeats a move.
                if (MoveBuilding == null && MoveBuildingItem == null && !string.IsNullOrEmpty(buildname))
                {
                    LastBuildName = buildname;
                    LastStuff = StuffDef;
                }
            }

            // A moved building keeps its current facing.
            if (MoveBuilding != null)
            {
                dir = MoveBuilding.Dir;
            }

            map = WorldMgr.Instance.curWorld.map;
            // buildname must name a building def; def and def.Building are used directly from here
            // on.
            def = ThingMgr.Instance.GetDef(g_emThingType.Building, buildname);
            buildmode = def.Building.BuildMode;
            coldata = new CollierData();

            ChangeDir();

            // Defs without a TexPath have no sprite preview; OnModeStep draws them as tiles
            // instead.
            if (string.IsNullOrEmpty(def.TexPath))
            {
                if (preView != null)
                {
                    preView.gameObject.SetActive(false);
                }
            }
            else
            {
                if (preView == null)
                {
                    GameObject go = ResourceLoader.Inst.NewGameObject("Building/BuildingTemplate");
                    preView = go.GetComponent<BuildingView>();
                    preView.Building = null;
                }
                preView.gameObject.SetActive(true);
                // A view direction is passed only when the building has an Orientation; otherwise
                // 0 is used.
                preView.ChangeSpr(
                    def.GetTexPath(-1),
                    StuffDef,
                    def.Name, 
                    fix: true,room:false,
                    (g_emThingDir)(def.Building.Orientation == null ? 0 : def.Building.GetViewDir(dir)));

                preView.Spr.transform.localScale = Vector3.one * def.TexScale;
                preView.Spr.sortingLayerName = "UI";

                preView.CloseElementArea();

                // The element area is shown only when the def has a nonzero element value and
                // world fengshui is on. A None kind falls back to the material's element kind, and
                // the radius drawn is Radius + 1, e.g. 3 draws 4.
                if(def.Element!=null&&def.Element.Value != 0 && World.Instance.Fengshui)
                {
                    g_emElementKind kind = def.Element.Kind;
                    if(kind == g_emElementKind.None && StuffDef != null)
                    {
                        kind = StuffDef.ElementKind;
                    }
                    if(kind != g_emElementKind.None)
                    {
                        preView.ShowElementArea(def.Element.Radius + 1, kind);
                    }
                }
            }

            // Buildings that can form rooms get their own head prompt. Others get the placement
            // prompt, with the rotate hint appended when the building has an Orientation.
            if (def.Building.CanMakeRoom > 0)
            {
                Wnd_GameMain.Instance.BeginHeadMsg(TFMgr.Get("房间最小面积为4，最大面积为400"));
            }
            else
            {
                string bmsg = TFMgr.Get("选择建造地点");
                if(def.Building.Orientation != null)
                {
                    bmsg += TFMgr.Get("(按[keycode]RotBuilding[/keycode]旋转)");
                }
                Wnd_GameMain.Instance.BeginHeadMsg(bmsg);
            }

            if (GlobleDataMgr.Instance.GetInt("ShowBuildLine", 0) > 0)
            {
                MapCamera.Instance.ShowGridMask(true);
            }
        }

        /// <summary>
        /// Rebuilds coldata from the collider's grids and offset for the current dir, then
        /// refreshes the preview sprite and element area to match. def and StuffDef must already be
        /// set; it runs on entry and after each rotation.
        /// </summary>
        public void ChangeDir()
        {
            coldata.Init(def.Collider.GetGridsData(dir), def.Collider.GetOffset(dir));

            if (string.IsNullOrEmpty(def.TexPath))
            {
                if (preView != null)
                {
                    preView.gameObject.SetActive(false);
                }
            }
            else
            {
                if (preView == null)
                {
                    GameObject go = ResourceLoader.Inst.NewGameObject("Building/BuildingTemplate");
                    preView = go.GetComponent<BuildingView>();
                    preView.Building = null;

                }
                preView.gameObject.SetActive(true);
                preView.ChangeSpr(
                    def.GetTexPath(-1),
                    StuffDef,
                    def.Name,
                    fix: true, room: false,
                    (g_emThingDir)(def.Building.Orientation == null ? 0 : def.Building.GetViewDir(dir)));

                preView.Spr.transform.localScale = Vector3.one * def.TexScale;
                preView.Spr.sortingLayerName = "UI";

                preView.CloseElementArea();

                if (def.Element != null && def.Element.Value != 0 && World.Instance.Fengshui)
                {
                    g_emElementKind kind = def.Element.Kind;
                    if (kind == g_emElementKind.None && StuffDef != null)
                    {
                        kind = StuffDef.ElementKind;
                    }
                    if (kind != g_emElementKind.None)
                    {
                        preView.ShowElementArea(def.Element.Radius + 1, kind);
                    }
                }
            }
        }

        public override void OnClickMap(Vector3 v, int key, int bnt)
        {
            // Only a left click outside a drag places a building.
            if (isdraging || bnt != 0)
            {
                return;
            }
            if (CheckThing(key) > 0)
            {
                // Placement is delayed by 0.05 seconds. If a drag begins in that time, ClickDelay
                // sees isdraging and places nothing, leaving the drag to place instead.
                GameWatch.Instance.StartMonoCoroutine(ClickDelay(key));
            }
        }

        public override void OnDestroy()
        {
        }

        IEnumerator ClickDelay(int key)
        {
            yield return new WaitForSeconds(0.05f);
            if(isdraging)
            {
                yield break;
            }
            Apply2Thing(key,false);
            yield break;
        }

        public override void OnModeStep(int key, float dt)
        {
            // Nothing is redrawn while the pointer is over UI, or while the hovered key is
            // unchanged.
            if (FairyGUI.Stage.isTouchOnUI)
            {
                return;
            }

            if (key == lastkey)
            {
                return;
            }

            MapCamera.Instance.SetGridMaskPos(GridMgr.Inst.Grid2Pos(key));

            // Starts as passing, so a def drawn neither as tile nor sprite still reaches the
            // fengshui readout.
            int ok = 1;

            // Tile-drawn buildings, those with a TileID and floors, are previewed by writing their
            // tile into the BuildingUI layer.
            if ((def != null && def.TileID != 0) || def.Building.IsFloor>0)
            {
                Color color = def.Color;

                int texid = def.TileID;

                // Floors use the tile id of their floor terrain def instead of their own TileID.
                if(def.Building.IsFloor > 0)
                {
                    texid = TerrainMgr.Instance.GetTerraniDef(def.Building.FloorDefName).TiledID;
                }

                // The tint comes from the material. The main colour is overridden by the floor
                // colour and then the roof colour, and NoColour forces white last, so a floor that
                // is also NoColour ends white.
                if ((StuffDef != null && def.Building.BeMade.InheritStuffTileID != 0) || def.Building.IsFloor > 0)
                {
                    if (StuffDef.Item.BeMaterial != null)
                    {
                        color = StuffDef.Item.BeMaterial.ColorWhenBeMain;
                        if (def.Building.IsFloor > 0)
                        {
                            color = StuffDef.Item.BeMaterial.ColorWhenBeFloor;
                        }
                        if (def.Building.IsRoof > 0)
                        {
                            color = StuffDef.Item.BeMaterial.ColorWhenBeRoof;
                        }
                        if (def.Building.NoColour > 0)
                        {
                            color = Color.white;
                        }
                    }
                }

                int k = key;
                int lk = lastkey;
                // Roofs are drawn one grid Up from the hovered grid, both for the current and the
                // previous key.
                if (def.Building.IsRoof > 0)
                {
                    k = GridMgr.Inst.GetGrid(key, g_emGridDir.Up);
                    lk = GridMgr.Inst.GetGrid(lastkey, g_emGridDir.Up);
                }
                MapRender.Instance.SetTileData(g_emTileMapType.BuildingUI, k, lk, texid, dir);
                ok = CheckThing(key);
                if (ok > 0)
                {
                    MapRender.Instance.SetTileColor(g_emTileMapType.BuildingUI, k, lk, color);
                }
                else
                {
                    MapRender.Instance.SetTileColor(g_emTileMapType.BuildingUI, k, lk, Color.red);
                }
            }

            // Sprite buildings clear the tile layer and move the preview to the key's world
            // position, offset by the collider's render offset.
            if (!string.IsNullOrEmpty(def.TexPath))
            {
                MapRender.Instance.GetTilemap(g_emTileMapType.BuildingUI).ClearMap();

                Vector2 rote = coldata.Center;

                if (preView != null)
                {
                    preView.transform.position = map.World.Key2Position(key);
                    preView.Spr.transform.localPosition = coldata.RenderOffset;

                    // Filled with [grid, code] pairs: 1 footprint ok, -1 footprint blocked, 2
                    // workspace ok, -2 workspace blocked.
                    var obs = new List<int[]>();
                    ok = CheckThing(key, ref obs);
                    if (ok > 0)
                    {
                        preView.Spr.color = Color.white;
                    }
                    else
                    {
                        preView.Spr.color = Color.red;
                    }

                    Color tcGreen = new Color(0, 1, 0, 0.8f);
                    Color tcRed = Color.red;
                    Color tcYellow = Color.yellow;

                    MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShowUI);
                    // Blocked footprint grids are red with tile 2, and free footprint grids are
                    // green with tile 2. Workspace grids use tile 3: red when blocked, yellow when
                    // free.
                    foreach (int[] p in obs)
                    {
                        Color dcolor = tcGreen;
                        int texidb = 2;
                        if (p[1] == -1)
                        {
                            dcolor = tcRed;
                        }
                        else if (p[1] == -2)
                        {
                            texidb = 3;
                            dcolor = tcRed;
                        }
                        else if (p[1] == 2)
                        {
                            texidb = 3;
                            dcolor = tcYellow;
                        }
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShowUI, p[0], 0, texidb, g_emThingDir.Down, dcolor);
                    }
                }
            }

            // Cleared first, so the fengshui readout or the failure message below decides what is
            // shown.
            Wnd_GameMain.Instance.ChangeHeadMsg(null);

            //风水
            if (def.Building.NoFengshui <= 0 && ok > 0)
            {
                if (World.Instance.Fengshui)
                {
                    UpdateFengshui(key);
                }
            }

            // -2 means the building count reached MaxCount, and the message shows that limit.
            // Other failures get the generic unsuitable-spot message.
            if (ok < 0)
            {
                if(ok == -2)
                {
                    Wnd_GameMain.Instance.ChangeHeadMsg(string.Format(TFMgr.Get("[color=#ff0000]已达到最大拥有个数:{0}[/color]"), def.Building.MaxCount));
                }
                else
                {
                    Wnd_GameMain.Instance.ChangeHeadMsg(TFMgr.Get("<font color=#FF0000>地点不适合</font>"));
                }
            }

            lastkey = key;
        }

        public override void OnUpdate(int key, float dt)
        {
            base.OnUpdate(key, dt);

            // Rotation is ignored for buildings with no Orientation.
            if (InputMgr.Instance.GetInputKeyDown("RotBuilding"))
            {
                if (def.Building.Orientation == null)
                {
                    return;
                }
                // The facing advances one enum step, and past Left it wraps to Up.
                g_emThingDir newdir = dir;
                newdir += 1;
                if (newdir > g_emThingDir.Left)
                {
                    newdir = g_emThingDir.Up;
                }
                dir = newdir;
                ChangeDir();
                //一定要重刷一下
                lastkey = 0;
            }
        }

        /// <summary>
        /// Averages map.GetElementPower over the footprint grids for the building's element kind,
        /// or the material's kind when the def has None. It then maps the average to a rank and
        /// shows its text. Example: two footprint grids with powers 3 and 5 give 4.
        /// </summary>
        void UpdateFengshui(int key)
        {
            float value = 1;
            float sum = 0;
            List<int> obs = coldata.GetObstacle(key);
            // A building with no footprint grids is measured on the hovered key alone, which also
            // keeps the division from being by zero.
            if (obs.Count == 0)
            {
                obs.Add(key);
            }

            g_emElementKind kind = def.ElementKind;
            if(kind == g_emElementKind.None && StuffDef != null)
            {
                kind = StuffDef.ElementKind;
            }

            for (int i = 0; i < obs.Count; i++)
            {
                int grid = obs[i];
                sum += map.GetElementPower(grid, kind);
            }
            value = sum / obs.Count;

            g_emFengshuiRank rank = GameDefine.GetBuildingFengshui(value);

            string msg = TFMgr.Get("风水:") + GameDefine.FengshuiTxts[rank];

            if(def.Building.Orientation != null)
            {
                msg += TFMgr.Get("(按[keycode]RotBuilding[/keycode]旋转)");
            }
            Wnd_GameMain.Instance.ChangeHeadMsg(msg);
        }

        /// <summary>
        /// Undoes what entry and the steps set up: the tip, the preview, the three tile layers, the
        /// head message and the grid mask.
        /// </summary>
        public override void OnModeLeave()
        {
            if (Wnd_TipMouse.Instance != null)
            {
                Wnd_TipMouse.Instance.Hide();
            }

            if (preView != null)
            {
                preView.gameObject.SetActive(false);
            }

            MapRender.Instance.CleanTileData(g_emTileMapType.BuildingUI);
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShowUI);

            Wnd_GameMain.Instance.EndHeadMsg();

            MapCamera.Instance.ShowGridMask(false);
        }

        public override void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            // Dragging needs the left button, a nonzero key and a non-Single build mode.
            if (bnt != 0 || key == 0 || buildmode == g_emSelectMode.Single)
            {
                return;
            }

            if (FairyGUI.Stage.isTouchOnUI)
            {
                return;
            }

            isdraging = true;
            beginkey = key;
        }

        /// <summary>
        /// 检查当前格子放置情况，ob 返回障碍情况，justcheck 表明只是检查，检查到第一个障碍便退出检查
        /// </summary>
        bool CheckPutDown(int key, ref List<int[]> ob, bool justchek = false)
        {
            // Footprint grids of the collider placed at key. A null list means there is nothing to
            // test, so placement passes.
            List<int> _ob = coldata.GetObstacle(key);
            if (_ob == null)
            {
                return true;
            }

            // Doors, and buildings whose footprint is empty, also test the anchor grid itself.
            if(def.Building.IsDoor > 0 || _ob.Count == 0)
            {
                _ob.Add(key);
            }

            List<int> workout = new List<int>();
            // The full check adds workspace grids not already in the footprint and lists them in
            // workout so they are judged separately. Quick checks (justchek) skip workspaces
            // entirely.
            if (!justchek && coldata.Workspaces.Count>0)
            {
                for(int i=0;i< coldata.Workspaces.Count; i++)
                {
                    int k = coldata.GetKey(key, coldata.Workspaces[i]);
                    if (!_ob.Contains(k))
                    {
                        _ob.Add(k);
                        workout.Add(k);
                    }
                }
            }

            bool canbuild = true;
            for (int i = 0; i < _ob.Count; i++)
            {
                int tmp = _ob[i];
                bool ock = true;
                // The loop body runs once; each break leaves with ock deciding whether this grid
                // is acceptable.
                while (true)
                {
                    if (!GridMgr.Inst.KeyVaild(tmp))
                    {
                        ock = false;
                        break;
                    }

                    if (World.Instance.map.IsInDark(tmp, true))
                    {
                        ock = false;
                        break;
                    }

                    // Walkability and occupancy matter only for non-virtual buildings.
                    if (def.Building.IsVirtualBuilding == 0)
                    {
                        //检查走路
                        if (!World.Instance.map.CheckGridWalkAble(tmp))
                        {
                            ock = false;
                            break;
                        }
                    }

                    if (def.Building.IsVirtualBuilding == 0)
                    {
                        //检查物体
                        BuildingThing _bp = map.Things.GetThingAtGrid(tmp, g_emThingType.Building) as BuildingThing;
                        if (_bp != null)
                        {
                            //门可以覆盖墙
                            if (    def.Building.IsDoor > 0 && 
                                    _bp.def.Building.CanMakeRoom > 0 && 
                                    _bp.BuildingState == g_emBuildingState.WaitMats)
                            {
                                ock = true;
                            }
                            else if (workout.Contains(tmp))
                            {
                                //工作空间可以放低阻挡的建筑
                                if ((_bp.def.ColliderKind == g_emColliderKind.Slow
                                        || _bp.def.ColliderKind == g_emColliderKind.None
                                        || _bp.GetObstacleKeys() == null
                                        || _bp.GetObstacleKeys().Count == 0))
                                {
                                    ock = true;
                                }
                                else
                                {
                                    ock = false;
                                    break;
                                }
                            }
                            else
                            {
                                ock = false;
                                break;
                            }
                        }
                        PlantThing _pp = map.Things.GetThingAtGrid(tmp, g_emThingType.Plant) as PlantThing;
                        if (_pp != null)
                        {
                            // Mine plants and ling plants block non-virtual buildings.
                            if (_pp.def.Plant.Kind == g_emPlantKind.Mine || _pp.bLingPlant)
                            {
                                ock = false;
                                break;
                            }
                        }
                    }

                    // A roof needs a building below that has reached at least the TooLittle state
                    // and can form rooms. That grid must also not already carry a roof of this def
                    // and material.
                    if (def.Building.IsRoof > 0)
                    {
                        Thing bp = map.Things.GetThingAtGrid(tmp, g_emThingType.Building);
                        if (bp == null)
                        {
                            ock = false;
                            break;
                        }
                        else
                        {
                            if ((int)((BuildingThing)bp).BuildingState < (int)g_emBuildingState.TooLittle)
                            {
                                ock = false;
                                break;
                            }
                            if (bp == null ||
                                    bp.def.Building != null && bp.def.Building.CanMakeRoom == 0 ||
                                    bp.RoofDef == def.Name && bp.RoofStuff == StuffDef.Name)
                            {
                                ock = false;
                                break;
                            }
                        }
                    }

                    // A floor cannot go on a mine plant or under a NoPass room-forming building,
                    // and the terrain must accept this floor def with this material.
                    if(def.Building.IsFloor > 0)
                    {
                        Thing pp = map.Things.GetThingAtGrid(tmp, g_emThingType.Plant);
                        if(pp != null)
                        {
                            if (((PlantThing)pp).def.Plant.Kind == g_emPlantKind.Mine)
                            {
                                ock = false;
                                break;
                            }
                        }

                        //不能建在房屋内
                        Thing bp = map.Things.GetThingAtGrid(tmp, g_emThingType.Building);
                        if(bp != null)
                        {
                            if(bp.def.ColliderKind == g_emColliderKind.NoPass && bp.def.Building.CanMakeRoom > 0)
                            {
                                ock = false;
                                break;
                            }
                        }
                        //副本地形，不可建造室内地板
                        if (!map.Terrain.CheckTerrain(tmp,def.Name, StuffDef.Name))
                        {
                            ock = false;
                            break;
                        }
                    }

                    // A terrain-filling building needs a walkable grid whose top terrain is not
                    // already the fill target. No other virtual building on the grid may fill
                    // terrain.
                    if (!string.IsNullOrEmpty(def.Building.FillTarrain))
                    {
                        if (!map.CheckGridWalkAble(tmp) || map.Terrain.GetTerrainUnder2Top(tmp).Name == def.Building.FillTarrain)
                        {
                            ock = false;
                            break;
                        }

                        List<BuildingThing> vbs = map.Things.GetVirtualBuildings(tmp);
                        if(vbs != null)
                        {
                            foreach(BuildingThing vb in vbs)
                            {
                                if(!string.IsNullOrEmpty(vb.def.Building.FillTarrain))
                                {
                                    ock = false;
                                    break;
                                }
                            }
                            if (!ock)
                            {
                                break;
                            }
                        }
                    }
                    TerrainDef tdef = map.Terrain.GetTerrain(tmp);
                    // Terrain of Floor type skips the affordance check; other terrain must satisfy
                    // TerrainAffordanceNeeded.
                    if (tdef == null || (tdef.TerrainType != g_emTerrainType.Floor && !tdef.CheckVaild(def.Building.TerrainAffordanceNeeded)))
                    {
                        ock = false;
                        break;
                    }

                    break;
                }

                // A blocked footprint grid fails the whole placement, and a quick check returns at
                // once. A blocked workspace grid is only marked -2 and does not fail it.
                if (!ock)
                {
                    if (!workout.Contains(tmp))
                    {
                        if (ob != null)
                        {
                            ob.Add(new int[] { tmp, -1 });
                        }
                        canbuild = false;
                        if (justchek)
                        {
                            return false;
                        }
                    }
                    else if (ob != null)
                    {
                        ob.Add(new int[] { tmp, -2 });
                    }
                }
                else if (ob != null)
                {
                    if (!workout.Contains(tmp))
                    {
                        ob.Add(new int[] { tmp, 1 });
                    }
                    else
                    {
                        ob.Add(new int[] { tmp, 2 });
                    }
                }
            }

            return canbuild;
        }

        /// <summary>
        /// Quick check used for clicks and drags. It returns -1 for an invalid key, -2 when the
        /// warehouse count has reached MaxCount, -3 when the footprint is blocked, and 1 otherwise.
        /// Example: with MaxCount 1 and one already built it returns -2.
        /// </summary>
        private int CheckThing(int key)
        {
            if (!map.CheckKeyVaild(key))
            {
                return -1;
            }

            if (World.Instance.Warehouse.GetBuildingCount(def.Name) >= def.Building.MaxCount)
            {
                return -2;
            }
            List<int[]> obs = null;
            if (!CheckPutDown(key, ref obs, true))
            {
                return -3;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Full check used for the preview. It fills ob, including workspace grids, and returns -2,
        /// -3 or 1 like the quick check.
        /// </summary>
        private int CheckThing(int key,ref List<int[]> ob)
        {
            if (World.Instance.Warehouse.GetBuildingCount(def.Name) >= def.Building.MaxCount)
            {
                return -2;
            }

            if(!CheckPutDown(key,ref ob))
            {
                return -3;
            }
            else
            {
                Wnd_GameMain.Instance.ChangeHeadMsg(null);
                return 1;
            }
        }

        private void Apply2Thing(int key, bool draging = false)
        {
            // For a virtual floor or roof, only the first existing virtual building of the same
            // role (floor or roof) on the grid is removed before the new one is added.
            if (def.Building.IsVirtualBuilding > 0)
            {
                List<BuildingThing> vbs = map.Things.GetVirtualBuildings(key);
                if(vbs != null)
                {
                    foreach(BuildingThing vb in vbs)
                    {
                        if (def.Building.IsFloor > 0 && vb.def.Building.IsFloor > 0)
                        {
                            if(vb.def != def)
                            {
                                //以前建造的，需要先拆除
                                ThingMgr.Instance.RemoveThing(vb);
                            }
                            else
                            {
                                // Re-laying the same floor removes it. On a click, not a drag, dir
                                // becomes the old floor's facing plus one step, so repeated clicks
                                // rotate it.
                                ThingMgr.Instance.RemoveThing(vb);
                                if (!draging)
                                {
                                    g_emThingDir tdir = vb.Dir;
                                    tdir += 1;
                                    if (tdir > g_emThingDir.Left)
                                    {
                                        tdir = g_emThingDir.Up;
                                    }
                                    dir = tdir;
                                }
                                //一定要重刷一下
                                lastkey = 0;
                            }
                            break;
                        }else if(def.Building.IsRoof > 0 && vb.def.Building.IsRoof > 0)
                        {
                            ThingMgr.Instance.RemoveThing(vb);
                            break;
                        }
                    }
                }
            }
            else
            {
                //门覆盖墙
                BuildingThing bt = map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                if(bt != null)
                {
                    if (     def.Building.IsDoor > 0 && 
                        bt.def.Building.CanMakeRoom > 0)
                    {
                        if(    bt.BuildingState == g_emBuildingState.WaitMats)
                        {
                            ThingMgr.Instance.RemoveThing(bt);
                        }
                    }
                }
            }

            // The new building belongs to the player camp; MoveBuilding, when set, is passed on to
            // ThingMgr.
            BuildingThing bt2 = ThingMgr.Instance.AddBuildingThing(key, def.Name, map, StuffDef == null ? null : StuffDef.Name, dir,g_emFightCamp.Player, MoveBuilding);

            if (def.Building.IsVirtualBuilding > 0 && GameMain.Instance.QuickBuild)
            {
                ThingMgr.Instance.RemoveThing(bt2);
            }

            if (def.Building.IsDoor > 0 && GameMain.Instance.QuickBuild)
            {
                bt2.ShowRoof();
            }

            
            
            // A move carried by an item gives the item a MoveBuilding command with the new
            // building's ID. This branch uses MoveBuilding, so objs[3] is only meaningful together
            // with objs[2].
            if(MoveBuildingItem != null)
            {
                MoveBuilding.WaitMove(bt2, true);
                MoveBuildingItem.AddCommand("MoveBuilding", new object[] { bt2.ID });
                // A move ends after one placement by returning to Select mode.
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
            }
            else if(MoveBuilding != null)
            {
                MoveBuilding.WaitMove(bt2);
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
            }
        }

        public override void OnDraging(Vector3 pos, int key, int bnt)
        {
            if (bnt != 0 || buildmode == g_emSelectMode.Single || isdraging == false)
            {
                return;
            }
            if (key <= 0)
            {
                return;
            }

            int[] b = GridMgr.Inst.Key2P(beginkey);
            int[] e = GridMgr.Inst.Key2P(key);
            List<int> grids = new List<int>();
            if (buildmode == g_emSelectMode.Line)
            {
                grids = GridMgr.Inst.GetLinearGrid(b[0], b[1], e[0], e[1]);
            }
            else
            {
                grids = GridMgr.Inst.GetRectGrid(b[0], b[1], e[0], e[1]);
            }
            // The tip shows width by height as the absolute difference plus one on each axis. A
            // drag from (2,3) to (5,3) shows "4x1".
            Wnd_TipMouse.Instance.Show(string.Format("{0}x{1}", Mathf.Abs(b[0] - e[0]) + 1, Mathf.Abs(b[1] - e[1]) + 1));

            // The tile layer is cleared and redrawn on every drag event, marking only grids that
            // pass the quick check, in the same colours as OnModeStep.
            MapRender.Instance.CleanTileData(g_emTileMapType.BuildingUI);
            for (int i = 0; i < grids.Count; i++)
            {
                int _key = grids[i];
                if (!map.CheckKeyVaild(_key))
                {
                    continue;
                }
                if (CheckThing(_key) > 0)
                {
                    int k = _key;
                    if (def.Building.IsRoof > 0)
                    {
                        k = GridMgr.Inst.GetGrid(_key, g_emGridDir.Up);
                    }

                    Color color = def.Color;
                    int k2 = def.TileID;
                    if (def.Building.IsFloor > 0)
                    {
                        k2 = TerrainMgr.Instance.GetTerraniDef(def.Building.FloorDefName).TiledID;
                    }

                    if (((StuffDef != null && def.Building.BeMade.InheritStuffTileID != 0) || def.Building.IsFloor > 0) && StuffDef.Item.BeMaterial != null)
                    {
                        color = StuffDef.Item.BeMaterial.ColorWhenBeMain;
                        if (def.Building.IsFloor > 0)
                        {
                            color = StuffDef.Item.BeMaterial.ColorWhenBeFloor;
                        }
                        if (def.Building.IsRoof > 0)
                        {
                            color = StuffDef.Item.BeMaterial.ColorWhenBeRoof;
                        }
                        if (def.Building.NoColour > 0)
                        {
                            color = Color.white;
                        }
                    }

                    MapRender.Instance.SetTileData(g_emTileMapType.BuildingUI, k, 0, k2, g_emThingDir.Down);
                    MapRender.Instance.SetTileColor(g_emTileMapType.BuildingUI, k, 0, color);
                }
            }

            DragingLast = key;
        }

        public override void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            if (Wnd_TipMouse.Instance != null)
            {
                Wnd_TipMouse.Instance.Hide();
            }

            if (isdraging == false)
            {
                return;
            }
            // The drag state and tile preview are cleared before the UI and key checks, so
            // releasing over UI or on key 0 cancels without placing.
            isdraging = false;

            MapRender.Instance.CleanTileData(g_emTileMapType.BuildingUI);

            if (FairyGUI.Stage.isTouchOnUI)
            {
                return;
            }

            if (key <= 0)
            {
                return;
            }

            int[] b = GridMgr.Inst.Key2P(beginkey);
            int[] e = GridMgr.Inst.Key2P(key);
            List<int> grids = new List<int>();
            if (buildmode == g_emSelectMode.Line)
            {
                grids = GridMgr.Inst.GetLinearGrid(b[0], b[1], e[0], e[1]);
            }
            else
            {
                grids = GridMgr.Inst.GetRectGrid(b[0], b[1], e[0], e[1]);
            }

            // Grids are checked and placed one by one, so each check runs after the earlier grids
            // of the same drag were placed.
            for (int i = 0; i < grids.Count; i++)
            {
                int _key = grids[i];
                if (!map.CheckKeyVaild(_key))
                {
                    continue;
                }
                if (CheckThing(_key) > 0)
                {
                    Apply2Thing(_key,true);
                }
            }
        }
    }
}
