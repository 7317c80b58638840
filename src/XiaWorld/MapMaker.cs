/*
 * Builds a new map's terrain, mine deposits, plants, animals and a guarded elite enemy as one
 * staged coroutine. Make first fills a scratch grid (MGDM) with terrain definitions. It then
 * reshapes that grid over and over with RandomAndExpand, OutLine, Optimize and the mine-vein
 * helpers, all of which read and write the same grid. Only near the end are cells copied into
 * map.Terrain, where each TerrainMineHelper cell becomes a mine thing standing on its Ground
 * terrain. Each stage sets a loading tip and does its work inside a WaitUntil predicate that
 * returns true at once. Keys of rock and ore cells are grouped into a static dictionary that
 * MakeSpecials and MakeLingStone draw from, and plants are staged in a second grid before they are
 * spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.ThingStep;

namespace XiaWorld
{
    /// <summary>
    /// Holds the state of one generation run: the two scratch grids, the terrain definitions looked
    /// up by name, the mine-vein paths and the start-area keys. Make assigns Width, Height,
    /// Biomedef and the grids, so every private helper depends on Make having started first.
    /// </summary>
    public class MapMaker
    {
        /// <summary>
        /// One scratch cell. key is the grid key, set once in Fill. terrain is either a real
        /// TerrainDef or an abstract TerrainMineHelper marker that the copy stage turns into a mine
        /// thing plus its ground.
        /// </summary>
        public class TerrainMakeData
        {
            public int key;
            public TerrainDef terrain;
        }
        /// <summary>
        /// A pending plant for one cell. The final stage of MakePlant spawns a plant thing called
        /// name and starts it at growpogress.
        /// </summary>
        public class TerrainPlantData
        {
            public int key;
            public string name;
            public float growpogress;
            public float harvestpogress;
        }

        /// <summary>
        /// Map size in cells, set by Make. RandomFill, RandomLine, BornSpaceRandomFill and
        /// MakeEliteEnemy use it for their coordinate ranges, and MakeMineDir uses Width to end its
        /// walk.
        /// </summary>
        private int Width;
        private int Height;
        private BiomeDef Biomedef;

        /// <summary>
        /// Scratch terrain grid. Fill creates an entry for every key, and the helpers then call
        /// GetGridData with no null check, so Fill must run before any of them.
        /// </summary>
        private GridManagerEx<TerrainMakeData> MGDM;
        /// <summary>
        /// Scratch plant grid. It holds entries only for cells picked by MakePlant or PutPlant and
        /// is null everywhere else, which the final plant stage checks for.
        /// </summary>
        private GridManagerEx<TerrainPlantData> MGDM_Plant;

        /// <summary>
        /// Concrete terrain definitions, resolved by name at the start of Make. Helpers compare
        /// them by reference to decide which cells belong to a feature.
        /// </summary>
        private TerrainDef soildef;
        private TerrainDef depthwater;
        private TerrainDef ddepthwater;
        private TerrainDef shallowwater;
        private TerrainDef mud;
        private TerrainDef fertilesoil;
        private TerrainDef lingsoil;
        private TerrainDef wetland;
        private TerrainDef stoneland;
        
        /// <summary>
        /// Abstract terrain markers for rock. Mine names the thing spawned on the cell and Ground
        /// the terrain placed under it. stones holds the three stoneland rocks with brown at index
        /// 0, and some loops index it from 1 to reach only gray and marble.
        /// </summary>
        private TerrainMineHelper RockBrown_stone;
        private TerrainMineHelper RockGray_stone;
        private TerrainMineHelper RockMarble_stone;
        private TerrainMineHelper RockLing;
        private TerrainMineHelper[] stones = new TerrainMineHelper[3];

        /// <summary>
        /// Ore markers. Each is placed as a blob, grown into a vein and ringed with brown rock
        /// during the ore stage.
        /// </summary>
        TerrainMineHelper minebase_iron;
        TerrainMineHelper minebase_coppern;
        TerrainMineHelper minebase_silver;

        TerrainMineHelper plantbase_grass;

        /// <summary>
        /// Static map from mine or terrain name to the scratch keys holding it. It is shared across
        /// instances, cleared in the constructor and in Destroy, and filled during the stage that
        /// records saveTerrain cells.
        /// </summary>
        private static Dictionary<string, List<int>> m_mapTempTerrainMap = new Dictionary<string, List<int>>();
        /// <summary>
        /// Keys along the wandering paths made by MakeMineDir. RandomLineFromMineDir draws its
        /// starting points from here, so ore veins follow these paths.
        /// </summary>
        private List<int> m_lisMineDir = new List<int>();
        /// <summary>
        /// The only names whose cells are recorded into m_mapTempTerrainMap. A mine helper is
        /// matched by its Mine name and any other terrain by its Name.
        /// </summary>
        private static List<string> saveTerrain = new List<string>() {
            "RockBrown","IronOre","CopperOre","SilverOre","RockGray","RockMarble"
        };
        /// <summary>
        /// Keys saved by SaveBornSpace. After the first stage it holds the start area together with
        /// its two-cell ring, and MakeAnimals keeps animals off these keys.
        /// </summary>
        private List<int> m_bornSpace = new List<int>();
        public MapMaker()
        {
            // The dictionary is static, so clearing it here stops keys from an earlier map leaking
            // into this one.
            m_mapTempTerrainMap.Clear();
        }

        /// <summary>
        /// Walks left to right across the map. x usually steps forward but steps back one cell with
        /// a 10% chance, so the loop ends only when x reaches Width. y drifts every step, and its
        /// range depends on the starting row. A path starting above half the height drifts by
        /// RandomRange(-fy, fx), which with the default 2 and 3 leans toward smaller y. A path
        /// starting lower uses RandomRange(-fx, fy), which leans toward larger y. Off-map keys are
        /// skipped while the walk goes on.
        /// </summary>
        private void MakeMineDir(int fx = 2, int fy = 3)
        {
            int x = 0;
            int y = World.RandomRange(0, Height);
            int dirsize = y;
            int w = Width;
            int ax = World.RandomRange(0, Height);
            
            while(x < w)
            {
                if (World.RandomRange(0, 100) < 10)
                {
                    x -= 1;
                }
                else
                {
                    x += 1;
                }
                if (dirsize > Height/2)
                {
                    y += World.RandomRange(-fy, fx);
                }
                else
                {
                    y += World.RandomRange(-fx, fy);
                }
                int key = GridMgr.Inst.P2Key(x, y);
                if (GridMgr.Inst.KeyVaild(key))
                {
                    m_lisMineDir.Add(key);
                }
            }
        }

        /// <summary>
        /// Clears the static cell dictionary so it does not keep keys after generation.
        /// </summary>
        public void Destroy()
        {
            m_mapTempTerrainMap.Clear();
        }
        

        /// <summary>
        /// Scans every key except 0 and records the cells whose terrain is def. When fill is given,
        /// each recorded cell is also repainted with fill, so one call can both capture and erase a
        /// feature.
        /// </summary>
        private void SaveBornSpace(TerrainDef def,TerrainDef fill)
        {
            m_bornSpace.Clear();
            for (int i = 1; i < GridMgr.Inst.GridCount; i++)
            {
                var data = MGDM.GetGridData(i);
                if (data.terrain == def)
                {
                    m_bornSpace.Add(i);
                    if (fill != null)
                    {
                        data.terrain = fill;
                    }
                }
            }
        }
        
        /// <summary>
        /// Generates the whole map. The caller must run it as a coroutine, because every stage
        /// yields. Width is divided by 64 in integer arithmetic before rounding, and the result is
        /// clamped to at least 1. For example, Width 192 gives SizeScale 3, and Width 100 or 32
        /// gives 1. SizeScale then scales the feature counts and spread rates below.
        /// </summary>
        public IEnumerator Make(string biomename,int w,int h, World world, Map map)
        {
            GameWatch.Instance.CoroutineTip = TFMgr.Get("混沌初开，乾坤始奠");
            Biomedef = BiomenMgr.Instance.GetBiomenDef(biomename);
            Width = w;
            Height = h;
            int SizeScale = Mathf.Max(1, Mathf.RoundToInt(Width / 64));


            // Links map and world in both directions before map.Init, so the map has its world
            // when it is initialised.
            map.World = world;
            world.map = map;
            map.Init(Biomedef);
            
            MGDM = new GridManagerEx<TerrainMakeData>();
            MGDM_Plant = new GridManagerEx<TerrainPlantData>();
            
            soildef = TerrainMgr.Instance.GetTerraniDef("Soil");
            depthwater = TerrainMgr.Instance.GetTerraniDef("DepthWater");
            ddepthwater = TerrainMgr.Instance.GetTerraniDef("DepthDepthWater");
            shallowwater = TerrainMgr.Instance.GetTerraniDef("ShallowWater");
            mud = TerrainMgr.Instance.GetTerraniDef("Mud");
            fertilesoil = TerrainMgr.Instance.GetTerraniDef("FertileSoil");
            lingsoil = TerrainMgr.Instance.GetTerraniDef("LingSoil");
            wetland = TerrainMgr.Instance.GetTerraniDef("WetLand");
            stoneland = TerrainMgr.Instance.GetTerraniDef("StoneLand");
            // The helpers are rebuilt on every Make call. Stages test cells against them by
            // reference, so all of them must be created before the first stage runs.
            RockBrown_stone = new TerrainMineHelper()
            {
                Mine = "RockBrown",
                Ground = stoneland,
            };
            RockGray_stone = new TerrainMineHelper()
            {
                Mine = "RockGray",
                Ground = stoneland,
            };
            RockMarble_stone = new TerrainMineHelper()
            {
                Mine = "RockMarble",
                Ground = stoneland,
            };
            RockLing = new TerrainMineHelper()
            {
                Mine = "LingStne",
                Ground = lingsoil,
            };
            stones[0] = RockBrown_stone;
            stones[1] = RockGray_stone;
            stones[2] = RockMarble_stone;
            
            minebase_iron = new TerrainMineHelper()
            {
                Mine = "IronOre",
                Ground = stoneland,
            };
            minebase_coppern = new TerrainMineHelper()
            {
                Mine = "CopperOre",
                Ground = stoneland,
            };
            minebase_silver = new TerrainMineHelper()
            {
                Mine = "SilverOre",
                Ground = stoneland,
            };
            
            // Three separate horizontal paths give the ore veins three bands to follow.
            MakeMineDir(2,3);
            MakeMineDir(2,3);
            MakeMineDir(2,3);
            // Short runs of edge cells kept free by CheckConNoBorn, so rivers, rocks and ore never
            // block these entries into the map.
            List<int> bornLine = new List<int>();
            int borncenter = 0;

            GameWatch.Instance.CoroutineTip = TFMgr.Get("生成云雾");
            // Every later stage depends on Fill having created all the cells. The start area grows
            // from one fertile seed, first by a solid two-cell ring and then by a ragged five-cell
            // band painted at 20% per cell.
            yield return new WaitUntil(() => {
                //先用草填充整个地图
                Fill(soildef);
                //随机生成指定数量的泥土 用于扩张草地
                borncenter = BornSpaceRandomFill(fertilesoil);
                //扩张草地
                OutLine(fertilesoil, fertilesoil, 2,100);
                OutLine(fertilesoil, fertilesoil, 5,20);
                // Turns any cell with 2 to 4 fertile cells in its radius-1 neighbourhood fertile,
                // smoothing the ragged edge before the area is saved.
                Optimize(fertilesoil,2,4);
                //保存出生区域
                SaveBornSpace(fertilesoil,null);
                // The smoothed core becomes the map's start area.
                map.BornSpace.AddRange(m_bornSpace);
                // Adds a two-cell ring around the core, then records core and ring together into
                // m_bornSpace and turns them all back into plain soil. The start area ends up as
                // plain soil, and the wider set is what MakeAnimals avoids.
                OutLine(fertilesoil, fertilesoil, 2,100);
                SaveBornSpace(fertilesoil,soildef);
                // Ring cells are the recorded keys that are not in map.BornSpace, and they are set
                // to soil here.
                foreach(var index in m_bornSpace)
                {
                    if (!map.BornSpace.Contains(index))
                    {
                        var tdata = MGDM.GetGridData(index);
                        tdata.terrain = soildef;
                    }
                }
                // The key of the seed cell, which MakeEliteEnemy uses to pick a quadrant away from
                // the start.
                map.BornCenter = borncenter;

                // Adds one run of cells on each map edge: j 0 on column 0, j 1 on the last column,
                // j 2 on row 0 and j 3 on the last row. Each run starts between 30% and 60% of
                // GridMgr.Inst.Size. Its length bound, RandomRange(5,15), is rolled again each
                // time the loop condition is checked.
                for (int j = 0; j < 4; j++)
                {
                    int r1 = World.RandomRange((int)(GridMgr.Inst.Size * 0.3f), (int)(GridMgr.Inst.Size * 0.6f));
                    for (int i = 0; i < World.RandomRange(5,15); i++)
                    {
                        if (j == 0)//左
                            bornLine.Add(GridMgr.Inst.P2Key(0, r1 + i));
                        if (j == 1)//右
                            bornLine.Add(GridMgr.Inst.P2Key(GridMgr.Inst.Size - 1, r1 + i));
                        if (j == 2)//下
                            bornLine.Add(GridMgr.Inst.P2Key(r1 + i, 0));
                        if (j == 3)//上
                            bornLine.Add(GridMgr.Inst.P2Key(r1 + i, GridMgr.Inst.Size - 1));
                    }
                }
                return true;
            });
            // A test map skips every natural feature and goes straight to copying the scratch grid
            // into the map.
            if (!GameMain.Instance.TestMap)
            {
                GameWatch.Instance.CoroutineTip = TFMgr.Get("生成山川");
                yield return new WaitUntil(() => {
                    // Places 20 fertile seeds and spreads them over 4 passes at 30% per cell. No
                    // condition is passed, so any neighbouring cell can turn fertile.
                    RandomAndExpand(fertilesoil, 20,4, 30,5);    
                    return true;
                });

                // Allows new features only on soil, fertile soil or ling soil, so water, rock and
                // ore already placed are not painted over.
                Func<TerrainMakeData,bool> CheckCon = (TerrainMakeData data) =>
                {
                    // 只有泥土和草地可以生成新地形
                    if (data.terrain == soildef || data.terrain == fertilesoil || data.terrain == lingsoil) return true;
                    return false;
                };
                // Stricter than CheckCon. It excludes ling soil and also rejects start-area keys
                // and the edge runs, so blocking features never cover them.
                Func<TerrainMakeData,bool> CheckConNoBorn = (TerrainMakeData data) =>
                {
                    // 只有泥土和草地可以生成新地形
                    if (data.terrain == soildef || data.terrain == fertilesoil)
                    {
                        if (!map.BornSpace.Contains(data.key) && !bornLine.Contains(data.key))
                            return true;
                    }
                    return false;
                };
                
                GameWatch.Instance.CoroutineTip = TFMgr.Get("生成河流");
                yield return new WaitUntil(() => {//河流生成
                    //随机生成河
                    RandomAndExpand(ddepthwater,SizeScale - 1, 2 * SizeScale - 1, 13 + 6 * SizeScale,5,3, CheckConNoBorn);
                    // Builds rivers in bands. River-core seeds are grown, ringed with depth water
                    // at 100%, and widened by further depth water at 10+6·SizeScale percent. A
                    // four-cell shallow band follows at 50+12·SizeScale percent, then smoothing,
                    // extra shallow blobs, and a four-cell mud band at 90%. For example, SizeScale
                    // 2 gives 1 core seed grown over 3 passes at 25%.
                    OutLine(ddepthwater, depthwater, 1,100,0,CheckCon);
                    // 外扩深水流
                    OutLine(depthwater, depthwater, 1, 10 + 6 * SizeScale,0,CheckConNoBorn);
                    //浅水
                    OutLine(depthwater,shallowwater,4,50 + 12 * SizeScale,0, CheckCon);
                    // 优化浅水
                    Optimize(shallowwater, 2,6,1, CheckCon);
                    //浅水相交成河
                    RandomAndExpand(shallowwater,3,3,20,5,3, CheckConNoBorn);
                    //淤泥-对流
                    OutLine(shallowwater, mud, 4,90,0,CheckCon);
                    return true;
                });
                
                GameWatch.Instance.CoroutineTip = TFMgr.Get("整理山脉");
                yield return new WaitUntil(() => {
                    //随机生成矿脉
                    for (int i = 0; i < World.RandomRange(SizeScale,SizeScale + 2); i++)
                    {
                        RandomLineFromMineDir(World.RandomRange(0, SizeScale), World.RandomRange(5 + SizeScale, 10 + SizeScale), minebase_iron, CheckConNoBorn);
                    }
                    for (int i = 0; i < 1 + SizeScale; i++)
                    {
                        RandomLineFromMineDir(World.RandomRange(0, 1), World.RandomRange(3 + SizeScale, 5 + SizeScale), minebase_coppern, CheckConNoBorn);
                    }
                    for (int i = 0; i < 1 + SizeScale; i++)
                    {
                        RandomLineFromMineDir(World.RandomRange(0, 1), World.RandomRange(3 + SizeScale, 5 + SizeScale), minebase_silver, CheckConNoBorn);
                    }
                    //随机生成矿石地块
                    for (int i = 0; i < World.RandomRange(1,3); i++)
                    {
                        // The index comes from RandomRange(1,3) and is never 0, so these rock
                        // veins are never brown rock.
                        RandomLineFromMineDir(World.RandomRange(0, 1), World.RandomRange(8, 16) , stones[World.RandomRange(1, 3)], CheckConNoBorn);
                    }
                    // i starts at 1 and the bound is rolled again on each check, so this loop runs
                    // only while the roll exceeds the current i. It grows gray or marble blobs.
                    for (int i = 1; i < World.RandomRange(1,3); i++)
                    {
                        RandomAndExpand(stones[i], World.RandomRange(0,3), 3, 15 + 3 * SizeScale, 0, 3, CheckConNoBorn);
                    }
                    return true;
                });
                
                GameWatch.Instance.CoroutineTip = TFMgr.Get("埋下矿石");
                yield return new WaitUntil(() => { 
                    // Each ore gets seeds and expansion passes scaled by random multiples of
                    // SizeScale, with a spread rate of 13 plus SizeScale times 1 to 3 percent.
                    // Brown rock then gets its own blobs.
                    RandomAndExpand(minebase_iron, World.RandomRange(0,SizeScale + 1),World.RandomRange(1,SizeScale + 1), 13 + SizeScale*World.RandomRange(1,4),0,3, CheckConNoBorn);
                    RandomAndExpand(minebase_coppern,World.RandomRange(0,SizeScale + 1),World.RandomRange(1,SizeScale + 1), 13 + SizeScale * World.RandomRange(1, 4),0,3, CheckConNoBorn);
                    RandomAndExpand(minebase_silver,World.RandomRange(0,SizeScale + 1),World.RandomRange(1,SizeScale + 1), 13 + SizeScale * World.RandomRange(1, 4),0,3, CheckConNoBorn);
                    RandomAndExpand(RockBrown_stone, World.RandomRange(2,SizeScale + 1),SizeScale + 1, 13 + SizeScale * 4,0,3, CheckConNoBorn);
                    // Wraps gray and marble rock, and then each ore, in a one-cell brown rock
                    // ring. A second band of random width follows, so ore bodies sit inside brown
                    // rock.
                    for (int i = 1; i < 3; i++)
                    {
                        OutLine(stones[i], RockBrown_stone, 1,50 + 12 * SizeScale,0, CheckConNoBorn);
                    }
                    OutLine(minebase_iron, RockBrown_stone, 1,50 + 12 * SizeScale,0, CheckConNoBorn);
                    OutLine(minebase_coppern, RockBrown_stone, 1,50 + 12 * SizeScale,0, CheckConNoBorn);
                    OutLine(minebase_silver, RockBrown_stone, 1,50 + 12 * SizeScale,0, CheckConNoBorn);
                    OutLine(minebase_iron, RockBrown_stone, World.RandomRange(1,2),8 + 8 * SizeScale,0, CheckConNoBorn);
                    OutLine(minebase_coppern, RockBrown_stone, World.RandomRange(1,2),8 + 8 * SizeScale,0, CheckConNoBorn);
                    OutLine(minebase_silver, RockBrown_stone, World.RandomRange(1,2),8 + 8 * SizeScale,0, CheckConNoBorn);
                    for (int i = 0; i < 3; i++)
                    {
                        OutLine(stones[i], RockBrown_stone, World.RandomRange(1,SizeScale),8 + 8 * SizeScale, 0, CheckConNoBorn);
                    }
                    // Fills any permitted cell with at least 2 brown rock cells around it, closing
                    // gaps in the rock mass.
                    Optimize(RockBrown_stone,2,9,1, CheckConNoBorn);
                    return true;
                });
                // Rejects cells already holding an ore or rock marker, so the stoneland halo
                // painted next lands only on the surrounding terrain. That terrain can include
                // water and mud.
                Func<TerrainMakeData,bool> CheckCon2 = (TerrainMakeData data) =>
                {
                    if (data.terrain == minebase_iron || data.terrain == minebase_coppern || data.terrain == minebase_silver 
                        || data.terrain == RockBrown_stone || data.terrain == RockGray_stone || data.terrain == RockMarble_stone
                        && !map.BornSpace.Contains(data.key) && !bornLine.Contains(data.key))
                    {
                        return false;
                    }
                    return true;
                };
                
                GameWatch.Instance.CoroutineTip = TFMgr.Get("生成星辰日月");
                yield return new WaitUntil(() => {
                    // Paints stoneland at 30% per cell around the rock and ore, widens it at 5%
                    // and smooths it. This gives mine markers a stone floor border.
                    OutLine(RockBrown_stone, stoneland, 1, 30,0, CheckCon2);
                    OutLine(minebase_iron, stoneland, 1, 30,0, CheckCon2);
                    OutLine(minebase_silver, stoneland, 1, 30,0, CheckCon2);
                    OutLine(minebase_coppern, stoneland, 1, 30,0, CheckCon2);
                    OutLine(RockBrown_stone, stoneland, 1, 30,0, CheckCon2);
                    OutLine(stoneland, stoneland, 1, 5,0, CheckCon);
                    Optimize(stoneland,2,9,1, CheckCon);
                    return true;
                });
                GameWatch.Instance.CoroutineTip = TFMgr.Get("生成大地土壤");
                yield return new WaitUntil(() => {
                    // Ling soil blobs are ringed fully with wetland, then widened at 90%. The ring
                    // conditions allow any cell except ling soil, so the wetland can cover water
                    // or rock next to a ling patch.
                    RandomAndExpand(lingsoil, SizeScale, 6, 33, 5,3, CheckCon);
                    OutLine(lingsoil, wetland, 1,100,0, (TerrainMakeData data) =>
                    {
                        return data.terrain != lingsoil;
                    });
                    OutLine(wetland, wetland, 1, 90,0, (TerrainMakeData data) =>
                    {
                        return data.terrain != lingsoil;
                    });
                    OutLine(wetland, wetland, 1, 5,0, CheckCon);
                    Optimize(wetland,2,9,1, CheckCon);
                    OutLine(mud, mud, 1, 10,0, CheckCon);
                    Optimize(mud,2,9,1, CheckCon);
                    // Adds scattered mud, fertile and wetland blobs. A 2% two-cell wetland fringe
                    // around fertile soil, followed by smoothing, can only turn plain soil.
                    RandomAndExpand(mud, 5, 3, 20,5,3, CheckCon);
                    RandomAndExpand(fertilesoil, 5, 3, 20,5,3, CheckCon);
                    RandomAndExpand(wetland, 5, 3, 20,5,3, CheckCon);
                    OutLine(fertilesoil, wetland, 2,2,0, (TerrainMakeData data) =>
                    {
                        return data.terrain == soildef;
                    });
                    Optimize(wetland,2,9,1, (TerrainMakeData data) =>
                    {
                        return data.terrain == soildef;
                    });
                    return true;
                });
                GameWatch.Instance.CoroutineTip = TFMgr.Get("埋下灵脉");
                yield return new WaitUntil(() => { 
                    // Groups scratch keys by name, using the Mine name for helpers. For example,
                    // every IronOre cell's key is appended to the "IronOre" list. MakeSpecials and
                    // MakeLingStone read these lists, so this stage must come before them.
                    var exkeys = MGDM.GetExistDataKeys();
                    foreach(var key in exkeys)
                    {
                        var data = MGDM.GetGridData(key);
                        string terstr = data.terrain.Name;
                        if (data.terrain is TerrainMineHelper helper)
                        {
                            terstr = helper.Mine;
                        }
                        if (!saveTerrain.Contains(terstr))
                            continue;
                        List<int> lis;
                        if (!m_mapTempTerrainMap.TryGetValue(terstr, out lis))
                        {
                            lis = new List<int>();
                            m_mapTempTerrainMap[terstr] = lis;
                        }
                        lis.Add(key);
                    }
                    return true;
                });
                GameWatch.Instance.CoroutineTip = TFMgr.Get("喝杯水");
                // Runs at once, without a WaitUntil, after the tip is set.
                MakeSpecials(map);
                
                yield return new WaitUntil(() => { 
                    MakeLingStone(SizeScale,map);
                    return true;
                });
            }
            
            GameWatch.Instance.CoroutineTip = TFMgr.Get("偷埋宝藏");
            // Copies the scratch grid into the map. Concrete terrain is set directly. An abstract
            // terrain is treated as a TerrainMineHelper: its mine is spawned unless
            // WorldDebugValue.NoMine is set, and its Ground, when present, becomes the cell
            // terrain.
            yield return new WaitUntil(() => { 
                var exkeys = MGDM.GetExistDataKeys();
                foreach(var key in exkeys)
                {
                    var data = MGDM.GetGridData(key);
                    if (data.terrain.Abstract == false)
                    {
                        map.Terrain.SetTerrain(key, data.terrain);
                    }
                    else
                    {
                        TerrainMineHelper helper = data.terrain as TerrainMineHelper;
                        if (!WorldDebugValue.NoMine)
                        {
                            ThingMgr.Instance.AddPlantThing(key, helper.Mine, map);
                        }
                        if (helper.Ground != null)
                        {
                            map.Terrain.SetTerrain(key, helper.Ground);
                        }
                    }
                }
                return true;
            });
            // Test maps end here, with terrain and mines placed but no ling, plants or creatures.
            if (GameMain.Instance.TestMap)
            {
                yield break;
            }
            GameWatch.Instance.CoroutineTip = TFMgr.Get("推演灵气流动");
            yield return new WaitUntil(() => {//灵流
                // Runs the ling update map.Size/2 times, for example 96 passes for Size 192. Plant
                // placement then reads the result through GetLing and GetAllLing, so this must
                // come before MakePlant.
                for (int i = 0; i < map.Size / 2; i++)
                {
                    map.Ling.UpdateAll(true, 2);
                }
                
                return true;
            });
            
            yield return MakePlant(map);
            
            GameWatch.Instance.CoroutineTip = TFMgr.Get("推演星辰变化");
            yield return new WaitUntil(() => {//灵流
                // Runs map.Size/4 further ling updates after plants exist, for example 48 passes
                // for Size 192.
                for (int i = 0; i < map.Size / 4; i++)
                {
                    map.Ling.UpdateAll(true, 5);
                }
                return true;
            });
            
            if (GameMain.Instance.NoMonster)
            {
                yield break;
            }
            GameWatch.Instance.CoroutineTip = TFMgr.Get("可爱的动物");
            yield return MakeAnimals(map, SizeScale);
            
            yield return MakeEliteEnemy(map,borncenter);
            
            yield break;
        }

        /// <summary>
        /// For each biome animal, tries data.Count·SizeScale placements at random keys. A sample is
        /// rejected if its terrain is not in the allowed list (or is not Ground when no list is
        /// given), is abstract, or lies in the start set. Rejections retry the same slot through
        /// i--. After 50 in a row the sample is kept anyway, and the second check below still keeps
        /// the spawn off costly, mine and start cells. The cluster step runs even when the centre
        /// did not spawn.
        /// </summary>
        private IEnumerator MakeAnimals(Map map,float SizeScale)
        {
            if (Biomedef.Animals == null)
                yield break;
            foreach (var data in Biomedef.Animals)
            {
                int errortime = 0;
                for (int i = 0; i < data.Count * SizeScale; i++)
                {
                    int key = 0;
                    key = World.RandomRange(1, GridMgr.Inst.GridCount);
                    var terrainData = MGDM.GetGridData(key);
                    if (data.Terrains != null && !data.Terrains.Contains(terrainData.terrain.Name) ||
                        data.Terrains == null && terrainData.terrain.TerrainType != g_emTerrainType.Ground||
                        terrainData.terrain.Abstract||
                        m_bornSpace.Contains(key))
                    {
                        errortime++;
                        if (errortime < 50)
                        {
                            i--;
                            continue;
                        }
                    }

                    errortime = 0;
                    if (terrainData.terrain.PathCost < 100 &&
                        !(terrainData.terrain is TerrainMineHelper) &&
                        !m_bornSpace.Contains(key))
                    {
                        var npc = ThingMgr.Instance.AddNpc(data.AnimalName, key, map);
                    }
                    
                    if (data.ClusterRadius > 0)
                    {
                        List<int> lisndex = GridMgr.Inst.GetAroundGrid(key, data.ClusterRadius, false);
                        // The cluster size bound, 0.5 to 1.1 times ClusterCount, is rolled again
                        // each time the loop condition is checked. Cells that fail the tests are
                        // skipped rather than retried.
                        for (int j = 0; j < World.RandomRange(0.5f,1.1f)*data.ClusterCount; j++)
                        {
                            int iszIndex = lisndex[World.RandomRange(0, lisndex.Count)];
                            var terrainData1 = MGDM.GetGridData(iszIndex);
                            if (data.Terrains != null && !data.Terrains.Contains(terrainData1.terrain.Name) ||
                                data.Terrains == null && terrainData1.terrain.TerrainType != g_emTerrainType.Ground||
                                terrainData1.terrain.Abstract||
                                m_bornSpace.Contains(iszIndex))
                            {
                                continue;
                            }
                            if (terrainData1.terrain.PathCost < 100 &&
                                !(terrainData1.terrain is TerrainMineHelper))
                            {
                                var npc = ThingMgr.Instance.AddNpc(data.AnimalName, iszIndex, map);
                            }
                        }
                    }
                }
                
            }
        }
        
        /// <summary>
        /// Places a sleeping elite enemy in a rectangle in a different quadrant from the start. The
        /// quadrant is bit 1 when the born center's x is past half the width and bit 2 when its y
        /// is past half the height. If the rolled quadrant equals the start's, 3 − quadrant, the
        /// diagonal opposite, is used. The rectangle is Width/6 by Height/6 cells and sits 1 to 3
        /// cells in from the map edges. For example, Width 192 with offset 2 in case 0 gives x1 3
        /// and x2 34.
        /// </summary>
        private IEnumerator MakeEliteEnemy(Map map,int borncenter)
        {
            int[] p = GridMgr.Inst.Key2P(borncenter);
            int rcenter = Width/6;
            int extendsz = Height/6;
            int offsetZuoX = World.RandomRange(1, 3);
            int offsetYShang = World.RandomRange(1, 3);
            int x1, x2,y1 ,y2;
            int quadrant = 0;
            if (p[0] > Width / 2)
            {
                quadrant |= 1;
            } 
            if (p[1] > Height / 2)
            {
                quadrant |= 2;
            } 
            int useQuadrant = World.RandomRange(0, 2);
            if(useQuadrant == quadrant)
            {
                useQuadrant = 3 - quadrant;
            }
            switch (useQuadrant)
            {
                case 0:
                    x1 = offsetZuoX + 1;
                    x2 = offsetZuoX + rcenter;
                    y1 = offsetYShang + 1;
                    y2 = y1 + extendsz;
                    break;
                case 1:
                    x2 = Width - offsetZuoX;
                    x1 = x2 - rcenter;
                    y1 = offsetYShang + 1;
                    y2 = y1 + extendsz;
                    break;
                case 2:
                    x1 = offsetZuoX + 1;
                    x2 = offsetZuoX + rcenter;
                    y2 = Height - offsetYShang ;
                    y1 = y2 - extendsz;
                    break;
                case 3:
                    x2 = Width - offsetZuoX;
                    x1 = x2 - rcenter;
                    y2 = Height - offsetYShang ;
                    y1 = y2 - extendsz;
                    break;
                default:
                    x1 = offsetZuoX + 1;
                    x2 = offsetZuoX + rcenter;
                    y1 = offsetYShang + 1;
                    y2 = y1 + extendsz;
                    break;
            }

            float cx = (x1 + x2) / 2.0f;
            float cy = (y1 + y2) / 2.0f;
            ThingsData thinfs = map.Things;
            List<int> emptyKey = new List<int>();
            List<int> canremovePlantKey = new List<int>();
            // Hands out free cells. Cells that are already empty are used first, then cells whose
            // plant can be removed, in which case the plant is taken away. near takes the earliest
            // scanned entry instead of a random one. It returns −1 when both lists are used up,
            // and each key is handed out once.
            Func<bool, int> getEmptyKey = (near) =>
            {
                if (emptyKey.Count != 0)
                {
                    int index = near ? 0 : World.RandomRange(0, emptyKey.Count - 1);
                    int ekey = emptyKey[index];
                    emptyKey.RemoveAt(index);
                    return ekey;
                }
                if (canremovePlantKey.Count != 0)
                {
                    int index = near ? 0 : World.RandomRange(0, canremovePlantKey.Count - 1);
                    int ekey = canremovePlantKey[index];
                    canremovePlantKey.RemoveAt(index);
                    ThingMgr.Instance.RemoveThing(thinfs.GetThingAtGrid(ekey,g_emThingType.Plant));
                    return ekey;
                }
                return -1;
            };
            // Scans the rectangle's interior without its outer row on each side and skips cells
            // holding items. The first 5 mines or tall plants found are always removed, and later
            // ones with a 60% chance. A kept one leaves its cell unused. Other plants only mark
            // their cell as removable. Deep water inside becomes shallow water so the cell can be
            // used.
            int clearminecount = 5;
            for (int kx = x1 + 1; kx < x2 - 1; kx++)
            {
                for (int ky = y1 + 1; ky < y2 - 1; ky++)
                {
                    int key = GridMgr.Inst.P2Key(kx, ky);
                    if (thinfs.GetThingAtGrid(key, g_emThingType.Item) != null)
                    {
                        continue;
                    }
                    var thingp = thinfs.GetThingAtGrid(key, g_emThingType.Plant);
                    if (thingp != null)
                    {
                        g_emPlantKind Kind = thingp.def.Plant.Kind;
                        if (Kind == g_emPlantKind.Mine || Kind == g_emPlantKind.HighPlant)
                        {
                            if(clearminecount > 0 || World.RandomRate(0.6f))
                            {
                                clearminecount--;
                                ThingMgr.Instance.RemoveThing(thingp);
                                emptyKey.Add(key);
                                continue;
                            }
                        }
                        else
                        {
                            canremovePlantKey.Add(key);
                            continue;
                        }
                        continue;
                    }

                    if (map.Terrain.GetTerrain(key).CheckVaild(g_emTerrainType.DepthWater))
                        map.Terrain.SetTerrain(key,"ShallowWater");
                    emptyKey.Add(key);
                }
            }
            // Places Corpsz cargo boxes first and then boxsz corpse boxes, each 3 to 5, stopping
            // early when no cell is left. Their IDs are kept for the enemy's modifier.
            int boxsz = World.RandomRange(3, 5);
            int Corpsz = World.RandomRange(3, 5);
            List<string> thingids = new List<string>();
            for (int i = boxsz + Corpsz; i > 0; i--)
            {
                int key = getEmptyKey(true);
                if (key < 0) break;
                string id = i > boxsz ? "Box_Cargo" : "Box_Corpse";
                var boxThing = ThingMgr.Instance.AddPlantThing(0, id, map);
                boxThing.SetPostion(key, false, true, true);
                boxThing.UpdateSize(false);
                thingids.Add(boxThing.ID.ToString());
            }

            int rembranch = 0;
            Npc npc = null;
            
            // When no interior cell is free, the rectangle's centre is used and any plant there is
            // removed.
            int key2 = getEmptyKey(false);
            if (key2 < 0)
            {
                key2 = GridMgr.Inst.P2Key((int)cx, (int)cy);
                ThingMgr.Instance.RemoveThing(thinfs.GetThingAtGrid(key2,g_emThingType.Plant));
            }
            var enemy = NpcMgr.Instance.CreateEliteEnemy(null, key2, map, 0, 4, -1);
            enemy.EliteEnemyStayInMap = true;
            enemy.FightBody.IsAttacker = false;
            // Builds the modifier's afterAdd text from the box IDs. IDs 12 and 15, for example,
            // give ListenRemove({12,15}).
            var howmsg = string.Format("m.helper:GetTable():ListenRemove({0}{1}{2})",'{',string.Join(",",thingids.ToArray()),'}');
            enemy.AddStep(new AddModifierStep(){modifierName = "MakeMapYaoShou",afterAdd = howmsg});
            // Stores the current attack wait and time as the values to reset to. The sleep job's
            // duration is 600 times a random 40 to 50.
            enemy.FightBody.ResetAttackWait = enemy.FightBody.AttackWait;
            enemy.FightBody.ResetAttackTime = enemy.FightBody.AttackTime;
            enemy.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobYSSleep", null, 600 * World.RandomRange(40f,50f), 10070));
            
            // The guard area covers the whole rectangle, including its border rows, and guards the
            // enemy placed at key2.
            var guar = AreaMgr.Instance.CreateArea("Guard", key2, map) as AreaGuard;
            for (int kx = x1; kx <= x2; kx++)
            {
                for (int ky = y1; ky <= y2; ky++)
                {
                    guar.AddGrid(GridMgr.Inst.P2Key(kx, ky));
                }
            }
            guar.IsEnemyArea = true;
            guar.AddGuard(enemy);
            rembranch = key2;
            npc = enemy;
            // The warning area extends 8 cells beyond the rectangle on each side, clamped to the
            // map, and is destroyed once triggered.
            int warnMinX = Mathf.Max(0, x1 - 8);
            int warnMaxX = Mathf.Min(x2 + 8, Width - 1);
            int warnMinY = Mathf.Max(0, y1 - 8);
            int warnMaxY = Mathf.Min(y2 + 8, Height - 1);
            var ctzareaWarning = AreaMgr.Instance.CreateArea("Warning", rembranch, map) as AreaWarning;
            ctzareaWarning.eventid = 10040;
            ctzareaWarning.destoryWhenTrigger = true;
            ctzareaWarning.msgid = 55;
            for (int kx = warnMinX; kx <= warnMaxX; kx++)
            {
                for (int ky = warnMinY; ky <= warnMaxY; ky++)
                {
                    ctzareaWarning.AddGrid(kx, ky);
                }
            }
            // Four strips form a ring up to 3 cells outside the rectangle, clamped to the map. The
            // left and right strips span the full ring height, and the bottom and top strips span
            // the width between them. Each cell passes a 48% roll (0.8 × 0.6), and any plant on a
            // passing cell is removed. flip alternates, so every second passing ground cell gets a
            // poplar. Trees grow to 56 to 104 (100 × 0.8 × 0.7 to 1.3), and 10% glow.
            int offsetsz = 3;
            int ringMinX = Mathf.Max(0, x1 - offsetsz);
            int ringMaxX = Mathf.Min(x2 + offsetsz,Width - 1);
            int ringMinY = Mathf.Max(0, y1 - offsetsz);
            int ringMaxY = Mathf.Min(y2 + offsetsz, Height - 1);
            int[,] borders = {{ringMinX,x1,ringMinY,ringMaxY},
                {x2,ringMaxX,ringMinY,ringMaxY},
                {x1 + 1,x2 - 1,ringMinY,y1,},
                {x1 + 1,x2 - 1,y2,ringMaxY}, };
            float width = cx - x1;
            float height = cy - y1;

            bool flip = true;
            for (int i = borders.GetLength(0) - 1; i >= 0; i--)
            {
                int minX = borders[i,0];
                int maxX = borders[i,1];
                int minY = borders[i,2];
                int maxY = borders[i,3];
                for(int ox = minX; ox <= maxX; ox++)
                {
                    for(int oy = minY; oy <= maxY; oy++)
                    {
                        
                        float absX = Mathf.Max(Mathf.Abs(ox - cx ) - width,Mathf.Abs(oy - cy) - height);
                        float lamda = 0.8f;
                        if (!World.RandomRate(lamda*0.6f))
                        {
                            continue;
                        }
                        int key = GridMgr.Inst.P2Key(ox, oy);
                        var tthing = thinfs.GetThingAtGrid(key, g_emThingType.Plant);
                        if (tthing != null)
                        {
                            ThingMgr.Instance.RemoveThing(tthing);
                        }
                        if (!map.Terrain.GetTerrain(key).CheckVaild(g_emTerrainType.Ground))
                        {
                            continue;
                        }
                        if(!flip){
                            flip=true;
                            continue;
                        }
                        flip = false;
                        if (WorldDebugValue.NoPlant)
                        {
                            continue;
                        }
                        var treeThing = ThingMgr.Instance.AddPlantThing(0, "TreePoplar", map);
                        treeThing.GrowProgress = 100 * lamda * World.RandomRange(0.7f, 1.3f);
                        treeThing.GlowPlant = World.RandomRate(0.1f);
                        treeThing.SetPostion(key, false, true, true);
                        treeThing.UpdateSize(false);
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Picks count ling source cells from the recorded ore lists, except that count 4 picks 7.
        /// lingtest is indexed by the original count: counts 0 and 1 need no spacing, and counts 2
        /// to 6 need a squared distance of 4096, which is 64 cells. A name with no recorded list is
        /// skipped without using up a pick. After 100 rejections in a row, a candidate is accepted
        /// without the spacing test. Each chosen cell becomes a ling source with the value 197.
        /// </summary>
        private void MakeLingStone(int count,Map map)
        {
            int ex = count;
            if (ex == 4)
            {
                ex = 7;
            }
            float[] lingtest = {0,0, 4096, 4096, 4096, 4096,4096};
            string[] ores =
            {
                "IronOre", "CopperOre", "SilverOre","DepthWater" ,"DepthDepthWater" 
            };
            List<int> stonekeys = new List<int>();
            int tearr = 0;
            while (ex > 0)
            {
                string orestr = ores[World.RandomRange(0,ores.Length)];
                List<int> lis;
                if (!m_mapTempTerrainMap.TryGetValue(orestr, out lis))
                {
                    continue;
                }
                int key = lis[World.RandomRange(0,lis.Count)];
                bool dist = false;
                if (tearr < 100)
                {
                    foreach(int tkey in stonekeys)
                    {
                        if (tkey == key || GridMgr.Inst.sqrDistance(tkey, key) < lingtest[count])
                        {
                            dist = true;
                            break;
                        }
                    }
                    if (dist)
                    {
                        tearr++;
                        continue;
                    }
                }
                stonekeys.Add(key);
                ex--;
                tearr = 0;
            }
            foreach(var key in stonekeys)
            {
                map.Ling.AddLingSource(new List<int>(){key},197);
            }
        }
        
        /// <summary>
        /// Applies the biome's special placements to the recorded cells. Replace swaps Param
        /// randomly drawn cells of the Source list, where the same cell can be drawn twice.
        /// RandomReplace gives each listed cell a Param/1000 chance, so Param 50 means 5%. Either
        /// way the new marker keeps the old marker's Ground, which assumes the source cell holds a
        /// TerrainMineHelper. Any other type fails an assertion.
        /// </summary>
        private void MakeSpecials(Map map)
        {
            if (Biomedef.Specials == null) return;
            for (int i = 0; i < Biomedef.Specials.Count; i++)
            {
                var data = Biomedef.Specials[i];
                if (data.Type == g_emBiomePlaceType.Replace)
                {
                    int count = data.Param;
                    List<int> lis;
                    if (!m_mapTempTerrainMap.TryGetValue(data.Source, out lis))
                    {
                        continue;
                    }
                    for (int j = 0; j < count; j++)
                    {
                        int key = lis[World.RandomRange(0,lis.Count)];
                        var sdata = MGDM.GetGridData(key);
                        sdata.terrain = new TerrainMineHelper()
                        {
                            Mine = data.Name,
                            Ground = (sdata.terrain as TerrainMineHelper).Ground
                        };
                    }
                }
                else if (data.Type == g_emBiomePlaceType.RandomReplace)
                {
                    float rate = data.Param / 1000f;

                    List<int> lis;
                    if (!m_mapTempTerrainMap.TryGetValue(data.Source, out lis))
                    {
                        continue;
                    }
                    for (int j = 0; j < lis.Count; j++)
                    {
                        var sdata = MGDM.GetGridData(lis[j]);
                        if (World.RandomRate(rate))
                        {
                            sdata.terrain = new TerrainMineHelper()
                            {
                                Mine = data.Name,
                                Ground = (sdata.terrain as TerrainMineHelper).Ground
                            };
                        }
                    }
                }
                else
                {
                    GException.G_Assert(false);
                }
            }
        }
        
        /// <summary>
        /// Stages every biome plant into MGDM_Plant and then spawns them all in one pass. Random
        /// placement rolls each suitable cell. Cluster placement spends half of Param on clusters
        /// at random cells and half on clusters at cells with ling. A later entry in the same cell
        /// replaces an earlier one, so the plant list order matters.
        /// </summary>
        private IEnumerator MakePlant(Map map)
        {
            if (Biomedef.Plants == null)
                yield break;
            float size = map.Size;
            for (int i = 0; i < Biomedef.Plants.Count; i++)
            {
                var data = Biomedef.Plants[i];
                if (data.Type == g_emBiomePlaceType.Random)
                {
                    var plant = ThingMgr.Instance.GetDef(g_emThingType.Plant,data.PlantName);
                    GameWatch.Instance.CoroutineTip = TFMgr.Get("放点") + plant.ThingName;
                    yield return new WaitUntil(() => {
                        for (int j = 1; j < GridMgr.Inst.GridCount; j++)
                        {
                            var terrainData = MGDM.GetGridData(j);
                            if(!terrainData.terrain.CheckVaild( plant.Plant.SowPlaceKind )
                                ||  terrainData.terrain.Fertility <= plant.Plant.FertilityMin
                                || !terrainData.terrain.TagData.CheckTagString( plant.Plant.SowPlaceTag)
                              )
                                continue;
                            float ling = map.Ling.GetLing(j);
                            if (data.LoveLing == 0)
                            {
                                ling = 0;
                            }
                            // A cell is chosen when a roll in 0 to 1000 is at most
                            // Param·(1+Fertility+ling·0.01). For example, Param 10, fertility 1
                            // and no ling give 20/1000, which is 2%. LoveLing 0 makes ling count
                            // as zero here.
                            var rand = World.RandomRange(0f, 1000f);
                            if (rand <= data.Param*(1+terrainData.terrain.Fertility + ling*0.01f))
                            {
                                MGDM_Plant.SetGridData(j, new TerrainPlantData()
                                {
                                    name = data.PlantName,
                                    growpogress = Mathf.Min(100 + ling/5,World.RandomRange(10 *
                                        terrainData.terrain.Fertility, 100)),
                                });
                                
                            }
                        }
                        return true;
                    });
                }
                else if (data.Type == g_emBiomePlaceType.Cluster)
                {
                    var plant = ThingMgr.Instance.GetDef(g_emThingType.Plant,data.PlantName);
                    GameWatch.Instance.CoroutineTip = TFMgr.Get("播种") + plant.ThingName;
                    yield return new WaitUntil(() => {
                        
                        PutPlant(data.PlantName, (int)(data.Param/2f),map);
                        return true;
                    });

                    GameWatch.Instance.CoroutineTip = plant.ThingName + TFMgr.Get("成长");
                    yield return new WaitUntil(() => {
                        
                        PutPlant(data.PlantName, (int)(data.Param/2f),map,true);
                        return true;
                    });
                    
                }else if (data.Type == g_emBiomePlaceType.Replace)
                {
                    GException.G_Assert(false);
                }
                
                
            }
            GameWatch.Instance.CoroutineTip = TFMgr.Get("推演万物生长");
            yield return new WaitUntil(() => {
                // Walks the keys downward and never spawns at key 0. Tall plants in the start area
                // are dropped unless RandomRange(0,100) is at most 1.
                for (int i = GridMgr.Inst.GridCount - 1; i > 0; i--)
                {
                    var data = MGDM_Plant.GetGridData(i);
                    if(data == null) continue;
                    var plant = ThingMgr.Instance.GetDef(g_emThingType.Plant,data.name);
                    if (plant.Plant.Kind == g_emPlantKind.HighPlant && map.BornSpace.Contains(i)
                        && World.RandomRange(0,100) > 1)
                    {
                        continue;
                    }
                    if (WorldDebugValue.NoPlant)
                    {
                        continue;
                    }
                    var plantthing = ThingMgr.Instance.AddPlantThing(0, data.name, map);
                    // Glow is only possible for plants with a glow texture. Tall plants glow 5% of
                    // the time and low plants on ling soil 30%, and a glowing plant also gets 100
                    // ling.
                    if (!string.IsNullOrEmpty(plantthing.def.Plant.GlowTexPath))
                    {
                        if (plantthing.def.Plant.Kind == g_emPlantKind.HighPlant &&World.RandomRate(0.05f))
                        {
                            plantthing.GlowPlant = true;
                            plantthing.AddLing(100);
                        }
                        if (plantthing.def.Plant.Kind == g_emPlantKind.LowPlant &&
                            MGDM.GetGridData(i).terrain == lingsoil &&
                            World.RandomRate(0.3f))
                        {
                            plantthing.GlowPlant = true;
                            plantthing.AddLing(100);
                        }
                    }
                    // Tall plants are set fully grown 90% of the time, and any fully grown plant
                    // gets a harvest progress of 50 to 100.
                    plantthing.GrowProgress = data.growpogress;
                    if (plantthing.def.Plant.Kind == g_emPlantKind.HighPlant && World.RandomRate(0.9f))
                    {
                        plantthing.GrowProgress = 100;
                    }
                    
                    if (plantthing.GrowProgress == 100)
                    {
                        plantthing.HarvestProgress = World.RandomRange(50f, 100f);
                    }

                    // Harvestable plants become ready when RandomRange(growpogress, 200) exceeds
                    // 100. For example, growpogress 60 gives roughly a 100/140 chance.
                    if (plantthing.def.Harvest.HarvestItems != null && plantthing.def.Harvest.HarvestItems.Count > 0 && World.RandomRange(data.growpogress,200) > 100)
                    {
                        plantthing.GrowProgress = 100;
                        plantthing.HarvestProgress = 100;
                    }
                    
                    plantthing.SetPostion(i, false, true, true);
                    plantthing.UpdateSize(false);
                }
                
                return true;
            });
        }

        /// <summary>
        /// Creates the cell's plant entry if it is missing, otherwise overwrites its name and
        /// growth in place.
        /// </summary>
        private void SetPlant(int key,string plant, float growpogress)
        {
            TerrainPlantData data = MGDM_Plant.GetGridData(key);
            if (data == null)
            {
                data = new TerrainPlantData();
                MGDM_Plant.SetGridData(key, data);
            }

            data.name = plant;
            data.growpogress = growpogress;
        }

        /// <summary>
        /// Places ClusterCount plant centres, taken from the ling cell list when l is true and from
        /// random keys otherwise. A centre must fit the plant's sow kind and tag and exceed
        /// FertilityMin. Rejections retry the slot until 50 in a row, after which they consume
        /// slots until one succeeds. Growth starts between HarvestValueMin·50 + 10·Fertility and
        /// 100. For example, HarvestValueMin 1 and fertility 2 give a start of 70 to 100.
        /// </summary>
        private void PutPlant(string name,int ClusterCount,Map map, bool l = false)
        {
            int errortime = 0;
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Plant, name);
            var lingns = map.Ling.GetAllLing();
            for (int i = 0; i < ClusterCount; i++)
            {
                int key = 0;
                if (l)
                {
                    key = lingns[World.RandomRange(0,lingns.Count)];
                }
                else
                {
                    key = World.RandomRange(1, GridMgr.Inst.GridCount);
                }
                var data = MGDM.GetGridData(key);
                if(!data.terrain.CheckVaild( def.Plant.SowPlaceKind )
                   ||  data.terrain.Fertility <= def.Plant.FertilityMin
                   || !data.terrain.TagData.CheckTagString( def.Plant.SowPlaceTag)
                  )
                {
                    errortime++;
                    if (errortime < 50)
                    {
                        i--;
                    }
                    continue;
                }
                errortime = 0;
                SetPlant(key, def.Name, Mathf.Min(100,World.RandomRange(def.Harvest.HarvestValueMin * 50 
                                                                        + 10 * data.terrain.Fertility, 100)));
                if (def.Plant.WildClusterRadius > 0)
                {
                    // Cluster members are drawn from within WildClusterRadius and may repeat. They
                    // need only positive fertility rather than FertilityMin.
                    List<int> lisndex = GridMgr.Inst.GetAroundGrid(key, def.Plant.WildClusterRadius, false);
                    for (int j = 0; j < World.RandomRange(def.Plant.WildClusterSizeRangemin,def.Plant.WildClusterSizeRangemax); j++)
                    {
                        int key2 = lisndex[World.RandomRange(0, lisndex.Count)];
                        var data2 = MGDM.GetGridData(key2);
                        if(!data2.terrain.CheckVaild( def.Plant.SowPlaceKind )
                           ||  data2.terrain.Fertility <= 0
                           || !data2.terrain.TagData.CheckTagString( def.Plant.SowPlaceTag)
                          )
                        {
                            continue;
                        }
                        SetPlant(key2,def.Name,Mathf.Min(100,World.RandomRange(def.Harvest.HarvestValueMin * 50
                                                                               + 10 * data.terrain.Fertility, 100)));
                    }
                }
            }
        }

        public void ApplyData()
        {
            
        }
        
        /// <summary>
        /// Follows consecutive keys of a mine path from a random start, jumping to a new random
        /// index when it runs past the end. Each step paints a random neighbour of the path cell if
        /// con allows. The vein is then thickened by radius w at a 4% chance per cell.
        /// </summary>
        private void RandomLineFromMineDir(int w,int size, TerrainDef def,Func<TerrainMakeData,bool> con = null)
        {
            int _index = World.RandomRange(0, m_lisMineDir.Count);
            for (int i = 0; i < size; i++)
            {
                if (_index >= m_lisMineDir.Count)
                {
                    _index = World.RandomRange(0, m_lisMineDir.Count);
                }
                int key = m_lisMineDir[_index];
                _index++;
                var lis = GridMgr.Inst.GetNeighbor(key);
                key = lis[World.RandomRange(0, lis.Count)];
                var data = MGDM.GetGridData(key);
                if (con == null || con.Invoke(data))
                {
                    data.terrain = def;
                }
            }
            OutLine(def, def, w,4,0,con);
        }

        /// <summary>
        /// Starts at a random cell in one of directions 1 to 7 cast to g_emGridDir. Each step moves
        /// one cell that way plus a ±1 jitter. An invalid key picks a new direction and drops the
        /// step. A cell that con rejects is skipped without moving. The collected cells are
        /// painted, widened at 60% and smoothed with a threshold of 3 to 9.
        /// </summary>
        private void RandomLine(int w,int size, TerrainDef def,Func<TerrainMakeData,bool> con = null)
        {
            List<int> lis = new List<int>();
            var x = World.RandomRange(0,Width);
            var y = World.RandomRange(0,Height);
            lis.Add(GridMgr.Inst.P2Key(x, y));
            // 方向
            int dir = World.RandomRange(1, 8);
            for (int i = 0; i < size; i++)
            {
                int index = GridMgr.Inst.GetGrid(x, y, (g_emGridDir) dir);
                int[] axy = GridMgr.Inst.Key2P(index);
                axy[0] += World.RandomRange(-1, 1);
                axy[1] += World.RandomRange(-1, 1);
                index = GridMgr.Inst.P2Key(axy[0], axy[1]);
                if (MGDM.IsVaild(index) == false)
                {
                    dir = World.RandomRange(1, 8);
                    continue;
                }

                var data = MGDM.GetGridData(index);
                if (data != null && con != null && !con.Invoke(data))
                {
                    continue;
                }
                lis.Add(index);
                GridMgr.Inst.Key2P(index,out x, out y);
            }

            for (int i = 0; i < lis.Count; i++)
            {
                MGDM.GetGridData(lis[i]).terrain = def;
            }
            
            // 外扩
            OutLine(def, def, w, 60,0,con);
            Optimize(def,3, 9,1,con);
        }

        /// <summary>
        /// Creates a fresh entry for every key, including 0, storing its own key, so later
        /// GetGridData calls always find data.
        /// </summary>
        private void Fill(TerrainDef def)
        {
            for (int i = 0; i < GridMgr.Inst.GridCount; i++)
            {
                MGDM.SetGridData(i, new TerrainMakeData()
                {
                    terrain = def,
                    key = i
                });
            }
        }
        
        /// <summary>
        /// Makes count random attempts. A rejected or repeated cell is not retried, so fewer than
        /// count cells may change.
        /// </summary>
        private void RandomFill(TerrainDef v,int count,Func<TerrainMakeData,bool> con = null)
        {
            for (int i = 0; i < count; i++)
            {
                var x = World.RandomRange(0,Width);
                var y = World.RandomRange(0,Height);
                var data = MGDM.GetGridData(x,y);
                if (con == null || con.Invoke(data))
                {
                    data.terrain = v;
                }
            }
        }
        
        /// <summary>
        /// Seeds the start area between 40% and 70% of the width and 60% and 70% of the height,
        /// after integer division by 10. For example, Width 192 gives x in 76 to 133. Returns the
        /// seed's key.
        /// </summary>
        private int BornSpaceRandomFill(TerrainDef v)
        {
            var x = World.RandomRange(Width/10*4,Width /10*7);
            var y = World.RandomRange(Height/10*6,Height /10*7);
            var data = MGDM.GetGridData(x,y);
            data.terrain = v;
            return  GridMgr.Inst.P2Key(x, y);
        }

        /// <summary>
        /// Seeds at least one cell, then runs expandcount passes. In each pass, every def cell,
        /// with expandLv percent chance, paints all its neighbours that econ allows, and econ falls
        /// back to con. Cells painted during a scan can spread again later in the same scan, so
        /// passes alternate forward and backward to avoid a one-way drift. optimisedLv and
        /// optimisedcount are passed to Optimize as the minimum and maximum neighbour counts.
        /// </summary>
        public void RandomAndExpand(TerrainDef def,int randomcount, int expandcount = 3,int expandLv = 30,int optimisedLv = 5, int optimisedcount = 3, Func<TerrainMakeData,bool> con = null, Func<TerrainMakeData,bool> econ = null)
        {
            if (econ == null)
            {
                econ = con;
            }
            randomcount = Mathf.Max(1,randomcount);
            RandomFill(def, randomcount,con);
            bool dir = true;
            //纹理外扩
            for (int i = 0; i < expandcount; i++)
            {
                if (dir)
                {
                    
                    for (int j = 0; j < GridMgr.Inst.GridCount; j++)
                    {
                        var data = MGDM.GetGridData(j);
                        if (data.terrain == def && World.RandomRange(0,100) <= expandLv )
                        {
                            var lisdata = GridMgr.Inst.GetNeighbor(j);
                            for (int k = 0; k < lisdata.Count; k++)
                            {
                                var value = MGDM.GetGridData(lisdata[k]);
                                if (econ != null && econ.Invoke(value) == false)
                                {
                                    continue;
                                }
                                value.terrain = def;
                            }
                        }
                    }
                    dir = false;
                }
                else
                {
                    for (int j = GridMgr.Inst.GridCount - 1; j >= 0; j--)
                    {
                        var data = MGDM.GetGridData(j);
                        if (data.terrain == def && World.RandomRange(0,100) <= expandLv )
                        {
                            var lisdata = GridMgr.Inst.GetNeighbor(j);
                            for (int k = 0; k < lisdata.Count; k++)
                            {
                                var value = MGDM.GetGridData(lisdata[k]);
                                if (econ != null && econ.Invoke(value) == false)
                                {
                                    continue;
                                }
                                value.terrain = def;
                            }
                        }
                    }            
                    dir = true;
                }
            }

            if (optimisedLv > 0)
            {
                Optimize(def,optimisedLv, optimisedcount,1, econ);
            }
            
        }

        /// <summary>
        /// Each pass first collects every allowed cell whose radius-1 count of def lies in the
        /// range, and only then paints them. Changes made in a pass therefore do not affect its own
        /// counts. For example, min 2 and max 9 fill any allowed cell touching at least two def
        /// cells.
        /// </summary>
        private void Optimize(TerrainDef def,int optimisedmin=3,int optimisedmax=9,int maxcount = 1,Func<TerrainMakeData,bool> con = null)
        {
            for (int i = 0; i < maxcount; i++)
            {
                List<int> selectlist = new List<int>();
                for (int j = 0; j < GridMgr.Inst.GridCount; j++)
                {
                    var data = MGDM.GetGridData(j);
                    var count = GetCount(j, 1, def);
                    if (count >= optimisedmin && count <= optimisedmax)
                    {
                        if (con == null || con.Invoke(data))
                        {
                            selectlist.Add(j);
                        }
                    }
                }

                for (int k = 0; k < selectlist.Count; k++)
                {
                    MGDM.GetGridData(selectlist[k]).terrain = def;
                }
            }
           
        }

        /// <summary>
        /// Collects the def cells first (key 0 excluded), so cells painted during this call never
        /// spread further. One call therefore adds a single band of radius w. Each cell in the band
        /// is painted with line at lv percent chance when con allows. maxcount counts down per
        /// paint and stops the walk on reaching 0. The default 0 goes negative first, so it never
        /// limits anything.
        /// </summary>
        private void OutLine(TerrainDef def, TerrainDef line,int w = 1, int lv = 100,int maxcount = 0, Func<TerrainMakeData,bool> con = null)
        {
            List<int> lis = new List<int>();

            for (int i = GridMgr.Inst.GridCount-1; i > 0; i--)
            {
                var data = MGDM.GetGridData(i);
                if (data.terrain == def)
                {
                    lis.Add(i);
                }
            }
            
            for (int i = 0; i < lis.Count; i++)
            {
                GridMgr.Inst.DoAroundKey(lis[i],w,(index, node) =>
                {
                    if (World.RandomRange(0, 100) > lv)
                    {
                        return true;
                    }

                    var value = MGDM.GetGridData(node);
                    if (con == null || con.Invoke(value))
                    {
                        value.terrain = line;
                        maxcount--;
                        if (maxcount == 0)
                            return false;
                    }

                    return true;
                });
            }
        }
        /// <summary>
        /// Counts the cells in GridMgr.Inst.GetAroundGrid(key, r) that hold def, or any terrain
        /// when def is null, and that pass con.
        /// </summary>
        private int GetCount(TerrainMakeData data, int r,TerrainDef def = null, Func<TerrainMakeData,bool> con = null)
        {
            return GetCount(data.key, r, def, con);
        }
        private int GetCount(int key, int r,TerrainDef def = null,Func<TerrainMakeData,bool> con = null)
        {
            int count = 0;
            List<int> lis = GridMgr.Inst.GetAroundGrid(key, r);
            for (int i = 0; i < lis.Count; i++)
            {
                int k = lis[i];
                var data = MGDM.GetGridData(k);
                if (def == null || data.terrain == def)
                {
                    if (con == null || con.Invoke(data))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

    }
}
