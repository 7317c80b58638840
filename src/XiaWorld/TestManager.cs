/*
 * Debug module for test maps and an on-screen readout. GameStart places the TestBuilding and
 * TestPlant entries on random spawn grids of a newly started test map. When TestItem is set, it
 * also drops a full stack of each definition in thing-def table 2. OnGUI draws diagnostics for the
 * inspected grid. ShowMenu renders the GM menu tree in Roots, which Init hands to Wnd_GM.
 */
using System.Collections.Generic;
using XiaWorld.Fight;
using XiaWorld.UI;
using UnityEngine;

namespace XiaWorld
{
    public class TestManager : IManagerModule
    {
        private ItemThing item;

        private PlantThing grass;

        private AreaBase area;

        private BuildingThing building;

        private Npc npc;
        private Npc npc2;
        private Npc npc3;
        private Npc npc4;
        private Thing atktarget;
        /// <summary>
        /// Node whose children ShowMenu lists, or null when no submenu is open; CurMenuDataIndex
        /// records the position passed when it was opened.
        /// </summary>
        private GM_MenuData CurMenuData;
        private int CurMenuDataIndex;

        private bool showdebug;

        private NpcBodyData.NpcDamage d1;
        private NpcBodyData.NpcDamage d2;
        private string lastplace;
        private string laststory;

        /// <summary>
        /// Entries pair an item name with a count after a colon; the first has no count.
        /// </summary>
        private string[] BeginItems = new string[] {
        "Item_RoughWoodBlock",
        "Item_IronBlock:20",
        "Item_Water:40",
        "Item_Cake:40",
        "Item_GrayRock:20",
        "Item_Healroot:10"
    };

        private string[] TestBuilding = new string[] {

    };

        private string[] TestPlant = new string[]
        {

    };

        /// <summary>
        /// Top-level GM menu nodes, shared with Wnd_GM by Init.
        /// </summary>
        public List<GM_MenuData> Roots = new List<GM_MenuData>();
        private List<Npc> WorkNpcs = new List<Npc>();

        public TestManager()
        {
        }
        private Vector2 Scroll = Vector2.zero;
        /// <summary>
        /// Toggles a submenu. Clicking the open node closes it and resets the index to 0; clicking
        /// another node opens it. obj must be a boxed int.
        /// </summary>
        private void ShowChild(GM_MenuData md, object obj)
        {
            if (CurMenuData == md)
            {
                CurMenuData = null;
                CurMenuDataIndex = 0;
            }
            else
            {
                CurMenuData = md;
                CurMenuDataIndex = (int)obj;
            }
        }

        /// <summary>
        /// Builds the menu before handing Roots to Wnd_GM, so the window gets the populated list.
        /// </summary>
        public override void Init()
        {
            InitMenu();
            Wnd_GM.Instance.Roots = Roots;
            GM_MenuData root = new GM_MenuData("刷道具");
        }

        public void GameStart()
        {
            WorldMgr worldMgr = WorldMgr.Instance;
            // Runs only on a freshly started test map, never on a loaded game.
            if (!GameMain.Instance.LoadGame && GameMain.Instance.TestMap &&
                !GameMain.Instance.LoadGame)
            {
                // The local is reused for TestPlant below; with both arrays empty as declared,
                // neither loop places anything.
                string[] testBuilding = TestBuilding;
                for (int j = 0; j < testBuilding.Length; j++)
                {
                    string name = testBuilding[j];
                    var b = ThingMgr.Instance.AddBuildingThing(worldMgr.curWorld.map.RandomBronGrid(), name, worldMgr.curWorld.map);
                    b.BuildFinish();
                }
                testBuilding = TestPlant;
                for (int j = 0; j < testBuilding.Length; j++)
                {
                    string name = testBuilding[j];
                    var e = ThingMgr.Instance.AddPlantThing(worldMgr.curWorld.map.RandomBronGrid(), name, worldMgr.curWorld.map);
                    e.GrowProgress = 100f;
                    e.HarvestProgress = 99f;
                    e.Draw();
                }
                if (GameMain.Instance.TestItem)
                {
                    var items = ThingMgr.Instance.m_mapThingDefs[2];
                    foreach (var i1 in items)
                    {
                        var def = i1.Value;
                        // Names ending in Base are skipped; each other definition drops its
                        // MaxStack at a random spawn grid.
                        if (def.Name.EndsWith("Base"))
                            continue;
                        var ii = ThingMgr.Instance.GetDef(g_emThingType.Item, def.Name);
                        WorldMgr.Instance.curWorld.map.DropItems(def.Name, null, ii.MaxStack, WorldMgr.Instance.curWorld.map.RandomBronGrid());
                    }
                }
            }
        }

        public override void Destroy()
        {
        }

        /// <summary>
        /// Root buttons form a column at x=200, each 20 high and spaced every 25 pixels, so root 2
        /// sits at y=50. A node with an Action runs it; otherwise its children toggle. Open
        /// children are listed in a scroll view whose position persists in Scroll.
        /// </summary>
        private void ShowMenu()
        {
            float MenuX = 200;
            float MenuY = 0f;
            for (int i = 0; i < Roots.Count; i++)
            {
                GM_MenuData md = Roots[i];
                if (GUI.Button(new Rect(MenuX, MenuY + i * 25f, 80f, 20f), md.name))
                {
                    if (md.Action != null)
                    {
                        md.Action(md);
                    }
                    else
                    {
                        ShowChild(md, i);
                    }
                }
            }

            if (CurMenuData != null && CurMenuData.Childs != null)
            {
                Scroll = GUILayout.BeginScrollView(Scroll);
                for (int k = 0; k < CurMenuData.Childs.Count; k++)
                {
                    GM_MenuData child = CurMenuData.Childs[k];
                    if (GUILayout.Button(child.name))
                    {
                        if (child.Action != null)
                        {
                            child.Action(child);
                        }
                        else
                        {
                            ShowChild(child, k);
                        }
                    }
                }
                GUILayout.EndScrollView();
            }
        }

        /// <summary>
        /// Unity IMGUI callback that draws only while debug display is on and the world layer
        /// exists. The inspected grid is the one under the mouse, unless a positive ShowDebugKey
        /// pins it.
        /// </summary>
        public void OnGUI()
        {
            if (GameMain.Instance.ShowDebug && UI_WorldLayer.Instance != null)
            {
                int key = UI_WorldLayer.Instance.MouseGridKey;
                if (GameMain.Instance.ShowDebugKey > 0)
                {
                    key = GameMain.Instance.ShowDebugKey;
                }
                Map map = WorldMgr.Instance.curWorld.map;
                GUILayout.BeginArea(new Rect(200, 0f, 500, 1000));
                GUILayout.Label(string.Concat("Days:", WorldMgr.Instance.curWorld.DayCount, " Hour:", WorldMgr.Instance.curWorld.DayHour, "Frame:", WorldMgr.Instance.curWorld.FrameCount));
                // Grid details are drawn only for a valid key; the day, hour and frame line shows
                // regardless.
                if (map.KeyVaild(key))
                {
                    GUILayout.Label(string.Concat(GameMain.Instance.GetFPS().ToString(), " LockScore:", SchoolMgr.Instance.UnLockScore, " Food:", World.Instance.Warehouse.FoodCount));
                    GUILayout.Label(string.Concat(key.ToString(), " W:", map.CheckGridWalkAble(key), " FW:", map.CheckGridWalkAble(key, true), " Cost:", map.GetNodeWalkCost(key), " FCost:", map.GetNodeWalkCost(key, true), " Lock:", map.Effect.GetEffect(key, g_emMapEffectKind.MoveLock)));
                    GUILayout.Label(string.Concat("PathFlag:", map.pathTouchFog.GetFlagNodeKey(key), map.CheckDatakeyWalkAbleFog(key), ",", map.pathTouch.GetFlagNodeKey(key), map.CheckDatakeyWalkAble(key)));
                    GUILayout.Label(string.Concat(GridMgr.Inst.Key2P(key)[0], ",", GridMgr.Inst.Key2P(key)[1]));
                    GUILayout.Label($"季节:{map.World.Weather.GetSeason().ToString()} 温度:{map.GetTemperature(key):N2} 光照:{map.GetLight(key)}% 水数量:{map.Terrain.WaterCount}");
                    GUILayout.Label($"美观:{map.GetBaseBeauty(key):N2} 平美:{map.GetBeauty(key):N2} 雪:{map.Snow.GetSnow(key,true)} HOT:{map.IsHotPoint(key)}");
                    GUILayout.Label(MapRender.Instance.Fog.GetFogValue(UI_WorldLayer.Instance.MousePostion).ToString());
                    string eleStr = string.Empty;
                    // GetElement fills this 7-value buffer in place, and it is indexed by element
                    // kind alongside the proportion table.
                    float[] eleValues = new float[7];
                    map.GetElement(key, ref eleValues);
                    var eleTable = map.GetElementProportion(key);
                    // One line per kind from None to Chaos. Proportion and power are fractions
                    // printed as percents (0.25 prints 25.00%), followed by the raw value.
                    for (g_emElementKind i = g_emElementKind.None; i <= g_emElementKind.Chaos; i++)
                    {
                        var eleRate = map.GetElementPower(key, i);
                        eleStr += string.Format("{0}:{1:N2}% {2:N2}% {3}\n",
                            i, eleTable[(int)i] * 100, eleRate * 100, eleValues[(int)i]);
                    }
                    GUILayout.Label($"地表:{map.Terrain.GetTerrain(key).Name}\n肥沃:{map.GetFertility(key)} 灵气:{map.Ling.GetLing(key)} LA:{map.Effect.GetEffect(key, g_emMapEffectKind.LingAddion)}\n五行:{eleStr}");

                    // Room stats appear only when the grid belongs to a Room area.
                    AreaRoom r = AreaMgr.Instance.CheckArea(key, "Room") as AreaRoom;
                    if (r != null)
                    {
                        GUILayout.Label($"房间: ID:{r.ID} 大小:{r.m_lisGrids.Count} 墙:{r.m_lisWalls.Count} 门:{r.IsConnected} 美观:{r.BeautyValue} 室温:{r.Temperature}");
                    }
                    GUILayout.Label(World.Instance.Warehouse.GetGroundDEBUG());
                    // Shown only when a plant occupies the grid; LastYunYangItemName prints empty
                    // while YunYangTargetInfo is null.
                    var plant = map.Things.GetThingAtGrid(key, g_emThingType.Plant) as PlantThing;
                    if (plant != null)
                    {
                        string debug = $"LingShaValue: {plant.LingShaValue}\nbLingPlant: {plant.bLingPlant}\nLingPlantAreaID: {plant.LingPlantAreaID}\nYunYangLingShaSpeed: {plant.YunYangLingShaSpeed}\nYunYangLingShaSpeedStopTime: {plant.YunYangLingShaSpeedStopTime}\nInYunYang: {plant.InYunYang}\nJiaoGanIncreaseSpeed: {plant.JiaoGanIncreaseSpeed}\nLastYunYangItemName: {(plant.YunYangTargetInfo == null ? string.Empty : plant.YunYangTargetInfo.ToString())}\nGrowSpeedDownByYunYang: {plant.GrowSpeedDownByYunYang}\nWeatherSpeed: {plant.WeatherSpeed}\nAreaElemPowerAverage: {plant.AreaElemPowerAverage}\nJiaoGanIncreaseSpeed: {plant.JiaoGanIncreaseSpeed}";
                        GUILayout.Label(debug);

                    }
                }

                // Closes the area opened above; BeginArea and EndArea must pair within the same
                // OnGUI pass.
                GUILayout.EndArea();
            }
        }

        /// <summary>
        /// No per-frame work beyond the base module step.
        /// </summary>
        public override void Step(float dt)
        {
            base.Step(dt);
        }

        private void InitMenu()
        {

        }
    }
}
