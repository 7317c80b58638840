/*
 * Keeps per-tile terrain state for the world map: a top terrain def, an optional under def, a
 * material stuff and a direction, all held in one grid keyed by tile key. SetTerrain is the
 * central writer: it shifts layers between top and under, redraws tiles through MapRender, and
 * adds or removes walk cost, beauty, Ling and element effects on the map so those totals track the
 * terrain. FullTerrain, RemoveTerrain and RandomKillSchool build on SetTerrain, while the getters
 * and search helpers only read. Saving groups keys by def name, stuff and direction; LoadSaveData
 * rebuilds the grid, and AfterLoad then re-adds the map effects that the save does not hold.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// With OptIn, no member here carries [JsonProperty], so Json.NET writes none of them directly;
    /// terrain reaches the save only through GetSaveData and LoadSaveData.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TerrainData: SLClassDataAddion<SL_TerrainData>
    {      
        /// <summary>
        /// Sparse grid of TerrainDataUnit keyed by tile key; a tile with no entry reads as null in
        /// every getter, which callers treat as no terrain.
        /// </summary>
        GridManagerEx<TerrainDataUnit> m_Data;
        public TerrainData()
        {

        }
        /// <summary>
        /// Read on each use from World.Instance, so every effect, cost and beauty change goes to
        /// whichever map the world currently holds.
        /// </summary>
        Map map { get { return World.Instance.map; } }
    
        /// <summary>
        /// Counts water layers, not tiles: a water top and a water under each add one, so a tile
        /// with water in both layers counts twice.
        /// </summary>
        public int WaterCount { get; private set; }
        /// <summary>
        /// Replaces the grid with an empty one, dropping any stored units without touching the map
        /// totals or WaterCount.
        /// </summary>
        public void Init(int x, int y)
        {
            m_Data = new GridManagerEx<TerrainDataUnit>();
        }

        /// <summary>
        /// Maps an element kind onto a map effect kind by offset from Jin, so kind value 1 maps to
        /// Jin and value 3 to Jin + 2; removal adds the negated value rather than deleting the
        /// effect.
        /// </summary>
        void SetElement(int key, g_emElementKind kind, float value, bool remove = false)
        {
            if (kind == g_emElementKind.None)
                return;

            g_emMapEffectKind mapkind = default(g_emMapEffectKind);
            mapkind = (g_emMapEffectKind)((int)(g_emMapEffectKind.Jin) + (int)kind - 1);

            if (!remove)
                map.Effect.AddEffect(key, mapkind, (value));
            else
                map.Effect.AddEffect(key, mapkind, -(value));
        }

        /// <summary>
        /// Same kind-to-effect mapping as SetElement, applied to a list; entries with kind None or
        /// zero power are skipped so no empty effects are added.
        /// </summary>
        void SetElements(int key, List<TerrainDef.TerrainElement> elements, bool remove = false)
        {
            if (elements == null)
                return;
            foreach (TerrainDef.TerrainElement element in elements)
            {
                if (element.Kind == g_emElementKind.None || element.Power == 0)
                    continue;
                g_emMapEffectKind mapkind = default(g_emMapEffectKind);
                mapkind = (g_emMapEffectKind)((int)(g_emMapEffectKind.Jin) + (int)element.Kind - 1);

                if (!remove)
                    map.Effect.AddEffect(key, mapkind, element.Power);
                else
                    map.Effect.AddEffect(key, mapkind, -(element.Power));
            }
        }


        /// <summary>
        /// Redraws the floor tile from stored data: the top def's colour by default, replaced by
        /// the stuff material's floor colour when a stuff is set.
        /// </summary>
        public void RefuseFloor(int key)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null || data.Top == null)
                return;
            Color color = data.Top.Color;
            if (!string.IsNullOrEmpty(data.Stuff))
            {
                color = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff).Item.BeMaterial.ColorWhenBeFloor;
            }
            MapRender.Instance.SetTileData(g_emTileMapType.Floor, key, 0, data.Top.TiledID,data.dir, color);
        }

        /// <summary>
        /// For each tile that has both a top and an under, rolls a 0.7 rate and, on success, strips
        /// the top so the under becomes the visible terrain.
        /// </summary>
        public void RandomKillSchool()
        {
            // Keys are collected before the loop because RemoveTerrain writes back into the same
            // grid while it runs.
            List<int> keys = m_Data.GetExistDataKeys();
            foreach (int key in keys)
            {
                TerrainDataUnit data = m_Data.GetGridData(key);
                if(data.Top!=null && data.Under!=null)
                { 
                    if(World.RandomRate(0.7f))
                       RemoveTerrain(key);
                }
            }
        }

        /// <summary>
        /// Re-sets the tile to its own under def through SetTerrain with no stuff; tiles without an
        /// under are left as they are.
        /// </summary>
        public void RemoveTerrain(int key, bool draw=true)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
                return;
            if(data.Under!=null)
            {
                SetTerrain(key,data.Under, draw, null, g_emThingDir.Down, -1);             
            }
        }

         /// <summary>
         /// Creates the unit when the tile has none; only the stored stuff changes, and no effects
         /// or rendering are updated here.
         /// </summary>
         public void SetTerrainStuff(int key, string stuff)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if(data==null)
            {
                data = new TerrainDataUnit();
            }
            data.Stuff = stuff;

            m_Data.SetGridData(key, data);

        }


        public void RemoveTerrainStuff(int key)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if(data==null)
            {
                return;
            }
            data.Stuff = null;
        }


        /// <summary>
        /// Fills a tile with defname and then adjusts the ring of neighbours; it returns early when
        /// the tile's base layer (under if present, else top) already is that def.
        /// </summary>
        public void FullTerrain(int key, string defname, bool keepfloor = true)
        {
            TerrainDef def = TerrainMgr.Instance.GetTerraniDef(defname);
            if (GetTerrainUnder2Top(key) == def)
                return;
            // The neighbour radius anser ends up 2 whichever branch applies.
            int anser = def.GetLayer() == 1 ? 2 : 2; 
            if (def.NextBase > 0)
            {
                anser = 2;
            }
            // Layer-1 defs clear render layer 2 at the target tile before drawing.
            if(def.GetLayer()==1)
              MapRender.Instance.ClearTerrain(key,2);

            if(!keepfloor)
              RemoveTerrain(key);
            // Called with keepfloor true, so a floor sitting on an overlay tile stays on top and
            // the new def goes beneath it.
            SetTerrain(key, def, true, null, g_emThingDir.Down, -1, true);

            GridMgr.Inst.ForeachAroundGrid(key, anser, (int nkey, int diffx, int diffy) =>
            {
                // For layer-1 defs with no NextBase, render layer 2 is also cleared on neighbours
                // whose offsets sum to 2 or less, a closer set than the full radius.
                if (def.GetLayer() == 1 && def.NextBase == 0 && diffx + diffy <= 2)
                {
                    MapRender.Instance.ClearTerrain(nkey, 2);
                }

                TerrainDef otherf = GetTerrainUnder2Top(nkey);

                if (otherf != null && otherf!=def)
                {
                    string target = otherf.Name;

                    // A neighbour on a different layer than def is turned into def.OutFix, unless
                    // it already is OutFix; neighbours on the same layer keep their terrain.
                    if (!string.IsNullOrEmpty(def.OutFix) && otherf != null && otherf.GetLayer() != def.GetLayer() && otherf.Name != def.OutFix)
                    {
                        target = def.OutFix;
                        if (!keepfloor)
                           RemoveTerrain(nkey);
                        SetTerrain(nkey, target, true, null, g_emThingDir.Down, -1, true);
                    }
                }
            });
        }
        /// <summary>
        /// Looks up the def by name and forwards; an unknown name ends in the null-def log in the
        /// overload below.
        /// </summary>
        public void SetTerrain(int key, string defname, bool draw = false, string stuff = null, g_emThingDir dir = g_emThingDir.Down, int brsuhindex = -1, bool keepfloor = false)
        {
            SetTerrain(key, TerrainMgr.Instance.GetTerraniDef(defname), draw, stuff, dir, brsuhindex, keepfloor);
        }

        /// <summary>
        /// Order matters: the old top and its elements are captured before any layer changes,
        /// layers are settled, drawing uses old and new defs, effects are swapped using the
        /// captured values, and only then is the new def stored.
        /// </summary>
        public void SetTerrain(int key, TerrainDef def, bool draw = false, string stuff = null, g_emThingDir dir = g_emThingDir.Down, int brsuhindex = -1, bool keepfloor = false)
        {
            if (def == null)
            {
                KLog.Err("SetTerrain null");
                return;
            }
      

            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
            {
                data = new TerrainDataUnit();
            }

            TerrainDef old = data.Top;
            // Taken now, with the old stuff, so the removal later subtracts exactly what was added
            // when the old top was set.
            List<TerrainDef.TerrainElement> oldelements = GetElements(old, data.Stuff);
            TerrainDef oldUnder = null;

            // An overlay def keeps a base beneath it: the old top moves under if its PathCost is
            // below 100, otherwise Sand is used. A water old top moving under adds one to
            // WaterCount; the later top swap subtracts one for it, so the total stays the same
            // while the water still exists below.
            if (def.OverLayer > 0)
            {
                if (data.Under == null)
                {
                    if (old != null && old.PathCost < 100)
                    {
                        data.Under = old;
                        if(old.IsWater)
                        {
                            WaterCount++;
                        }
                    } else
                    {
                        data.Under = TerrainMgr.Sand;
                    }
                } 
            } else
            {
                // A non-overlay def removes the under layer; oldUnder keeps it for the keepfloor
                // exchange and edge drawing below.
                oldUnder = data.Under;
                data.Under = null;
            }
            if (draw)
            {
                // When the old top is a floor, the floor is removed unless keepfloor, and the
                // floor edge is chosen from the water state: cleared for water, the -42 edge in
                // the stuff's floor colour for a floor over water.
                if (old.IsFloor>0)
                {
                    if(!keepfloor)
                      MapRender.Instance.RemoveFloor(key);                                                                

                    if (def.IsWater && !keepfloor)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, 0,g_emThingDir.Down);
                    }
                    else if (def.IsFloor>0 && data.Under != null && data.Under.IsWater)
                    {
                        ThingDef dstuff = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
                        Color color=dstuff.Item.BeMaterial.ColorWhenBeFloor;                       
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42,g_emThingDir.Down, color);
                    } else if (def.IsWater&&keepfloor && oldUnder!=null)
                    {
                        ThingDef dstuff = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff);
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, dstuff.Item.BeMaterial.ColorWhenBeFloor);

                    }
                    else if (!def.IsWater && keepfloor && oldUnder != null)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, 0,g_emThingDir.Down);
                    }

                    // With keepfloor and a non-floor def, the terrain is drawn beneath the floor
                    // that stays.
                    if (keepfloor && def.IsFloor<=0)
                    {
                        MapRender.Instance.DrawTerrain(key, def, true, brsuhindex, old.RenderLayer==def.RenderLayer);                     
                    }

                }
                else
                {
                    // The last argument tells the renderer whether old and new share a render
                    // layer.
                    MapRender.Instance.DrawTerrain(key, def, true, brsuhindex, old.RenderLayer==def.RenderLayer);
                    // Laying a floor over old water draws the -42 edge in the new stuff's floor
                    // colour.
                    if (old.IsWater  && def.IsFloor>0)
                    {
                        ThingDef dstuff = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, dstuff.Item.BeMaterial.ColorWhenBeFloor);
                    }
                }


            }

            if (old != null)
            {
                // Effects change only when the def or the stuff differs; re-setting the same def
                // and stuff leaves the map totals unchanged.
                if (old != def || stuff != data.Stuff)
                {
                    // The new Ling is added here before any branch below decides whether the old
                    // Ling comes off.
                    if (def.AddionLing != 0)
                    {
                        map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, (def.AddionLing));
                    }

                    // With keepfloor over an old floor, the new def takes the under's place, so
                    // the old under's cost, beauty, Ling and elements come off in place of the
                    // floor's.
                    if (oldUnder != null && keepfloor && old.IsFloor>0)
                    {
                        // exChange  
   
                        map.AddNodeWalkCost(key, -(oldUnder.PathCost) + def.PathCost);
                        map.AddBeauty(key, -(oldUnder.Beauty) + def.Beauty);
                        if (oldUnder.AddionLing != 0)
                        {
                            map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, -(oldUnder.AddionLing));
                        }
                        SetElements(key, oldUnder.Elements,true);

                    }
                    else if (oldelements != null)
                    {
                        // Walk cost and beauty swap only when the old top was a floor or keepfloor
                        // is set. The old Ling and elements also come off when a non-overlay def
                        // replaces the old top, which then leaves the tile.
                        if (old.IsFloor>0 || keepfloor)
                        {
                            map.AddNodeWalkCost(key, -(old.PathCost) + def.PathCost);
                            map.AddBeauty(key, -(old.Beauty) + def.Beauty);
                        }
                        if (old.IsFloor>0 || keepfloor || def.OverLayer <= 0)
                        {
                            if (old.AddionLing != 0)
                            {
                                map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, -(old.AddionLing));
                            }                           
                            SetElements(key, oldelements, true);
                        }
                    }
                    // New elements include the stuff's power, matching what oldelements removed
                    // for the previous top.
                    List<TerrainDef.TerrainElement> newelements = GetElements(def, stuff);                    
                    SetElements(key, newelements);
                }
            }
            else
            {
                // A first set on an empty tile adds every contribution of def outright, with
                // nothing to subtract.
                if (def.Elements != null)
                {
                    SetElements(key, def.Elements);
                }
                map.AddNodeWalkCost(key, def.PathCost);
                map.AddBeauty(key,def.Beauty);
                if (def.AddionLing != 0)
                {
                    map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, (def.AddionLing));
                }
            }

            data.dir = dir;

            // The keepfloor exchange writes def into the under slot and leaves the floor top and
            // its stuff as stored; every other case replaces top and stuff. WaterCount moves by
            // one down for the water layer leaving and one up for the water layer arriving.
            if (keepfloor && data.Top != null && oldUnder!=null)
            {
                if (data.Under != null && data.Under.IsWater)
                    WaterCount--;
                data.Under = def;
                if (def != null && def.IsWater)
                    WaterCount++;
            }
            else
            {
                data.Stuff = stuff;
                if (data.Top != null && data.Top.IsWater)
                    WaterCount--;
                data.Top = def;
                if (def != null && def.IsWater)
                    WaterCount++;
            }
            m_Data.SetGridData(key, data);
            // The minimap is refreshed only on drawn changes, so bulk non-drawn sets leave it
            // stale until redrawn.
            if(draw)
              MapRender.Instance.MiniMap.UpdateTerrain(key);
        }

        /// <summary>
        /// Returns true when the tile differs from the requested name and stuff, and also when it
        /// has no under or no top. It returns false only for an under-backed tile whose top name
        /// matches and whose stuff is empty or equal, so a stored empty stuff matches any requested
        /// stuff.
        /// </summary>
        public bool CheckTerrain(int key, string name, string stuff)
        {
            if (GetTerrainUnder(key) == null)
                return true;
            TerrainDef def = GetTerrain(key);
            if (def == null)
                return true;
            if (def.Name != name)
                return true;
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (!string.IsNullOrEmpty(data.Stuff) && data.Stuff != stuff)
                return true;
            return false;
        }

        /// <summary>
        /// With down set, gives the under's display name, or null when there is no under or it
        /// equals the top; otherwise the top name, prefixed by the stuff material's NamePrefix when
        /// a stuff is set.
        /// </summary>
        public string GetTerrainName(int key, bool down=false)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null || data.Top == null)
                return null;
            if (down)
            {
                if (data.Under == null || data.Under == data.Top)
                    return null;
            }
            if(down)
            {
                return data.Under.DisplayName;
            }
            string name = data.Top.DisplayName;
            if (!string.IsNullOrEmpty(data.Stuff))
            {
                name= ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff).Item.BeMaterial.NamePrefix+name;
            }
            return name;
        }

        public TerrainDef GetTerrain(int key)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
                return null;
            return data.Top;
        }

        /// <summary>
        /// Out values default to null stuff and Down so callers get defined values even for tiles
        /// with no entry.
        /// </summary>
        public TerrainDef GetTerrain(int x, int y, out string stuff, out g_emThingDir dir)
        {
            stuff = null;
            dir = g_emThingDir.Down;
            int key = GridMgr.Inst.P2Key(x, y);
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
                return null;
            stuff = data.Stuff;
            dir = data.dir;
            return data.Top;
        }

        public TerrainDef GetTerrainUnder(int key)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
                return null;
            return data.Under;
        }

        public TerrainDef GetTerrainUnder(int x, int y)
        {
            int key = GridMgr.Inst.P2Key(x, y);
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
                return null;
            return data.Under;
        }

        public TerrainDef GetTerrainUnder2Top(int x, int y)
        {
            return GetTerrainUnder2Top(GridMgr.Inst.P2Key(x, y));
        }
        /// <summary>
        /// Returns the base layer: the under when present, else the top. FullTerrain compares
        /// against this, so an overlay tile counts as its underlying terrain.
        /// </summary>
        public TerrainDef GetTerrainUnder2Top(int key)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
                return null;
            if (data.Under != null)
                return data.Under;
            return data.Top;
        }

        /// <summary>
        /// Returns the first tile from the walk around okey whose top passes con and, unless
        /// endmode is None, that key can reach; -1 when none qualifies. The callback returns true
        /// to pass over a node and false once rs is set.
        /// </summary>
        public int FindTerrain(int key, Func<TerrainDef, int,bool> con, g_emPathEndMode endmode= g_emPathEndMode.OnPos, int disr=0, int r=0,  int okey=0)
        {
            GridManagerEx<LingMapData.LQData>  lqmap = map.GDM;
            // disr is capped at 50 and r defaults to 50 when 0, so the walk radius disr + r is at
            // most 100.
            if (disr >= 50)
                disr = 50;

            if(okey==0)
                okey = key;
            // Skips the first (2*disr+1)² indices of the walk, for example 25 when disr is 2; disr
            // 0 skips none.
            int start = (2 * disr +1)* (2 * disr +1);
            if (disr == 0)
                start = 0;
            if (r==0)
                r = 50;
            int rs = -1;
            GridMgr.Inst.DoAroundKey(okey, disr+r, (int i, int node) =>
            {
                if (i < start)
                    return true;
                
                TerrainDef def = GetTerrain(node);
                if (def == null)
                    return true;
                if(!con(def,node))
                    return true;
                if (endmode!=g_emPathEndMode.None)
                {                   
                    if (map.CheckPath(key, node, endmode) == 0)
                        return true;                  
                }

                rs = node;
                return false;
            });
            return rs;
        }

        /// <summary>
        /// Makes a single random pick, not a search: one index in the base-50 table is drawn, and 0
        /// is returned when that key is invalid, has no top, fails con or, with walkable set, has
        /// no path from key.
        /// </summary>
        public int RandomTerrain(int key, Func<TerrainDef,int, bool> con, bool walkable=true, int disr = 0, int r = 0)
        {
            GridManagerEx<LingMapData.LQData>  lqmap = map.GDM;

            if (disr > 50)
                disr = 50;
            // Unlike FindTerrain, disr 0 still gives start 1, so index 0 is never drawn.
            int start = (2 * disr +1)* (2 * disr +1);
            int end = GridMgr.Inst.baseAround50.Count;
            // A positive r limits the range to the square of side 2*(disr+r)+1; disr 0 and r 3
            // give start 1 and end 49.
            if (r > 0)
                end = Mathf.Min(end, (2 * (disr + r) +1)* (2 * (disr + r) +1));

            int ret = World.RandomRange(start, end);
            int k = GridMgr.Inst.Base50ToKey(key, ret);
            if (!lqmap.IsVaild(k))
                return 0;
            TerrainDef def = GetTerrain(k);
            if (def == null)
                return 0;
            if (con != null)
            {
                if (!con(def, k))
                    return 0;
            }
            if (walkable)
            {
                if (map.CheckPath(key, k) <= 0)
                {
                    return 0;
                }
            }
            return k;
        }


        /// <summary>
        /// Stores keys grouped by top name, under name and stuff, plus a Dir group only for
        /// non-Down directions, since Down is the unit's default.
        /// </summary>
        public override SL_TerrainData GetSaveData()
        {
            SL_TerrainData data = new SL_TerrainData();

            data.Size = GridMgr.Inst.Size;

            List<int> intlist = m_Data.GetExistDataKeys();
            foreach (int key in intlist)
            {
                TerrainDataUnit unit = m_Data.GetGridData(key); 
                if (unit.Top != null)
                {
                    List<int> l = null;
                    // Creates each group list on first use of a name; the out value is not used.
                    if (!data.Top.TryGetValue(unit.Top.Name, out l))
                    {
                        data.Top[unit.Top.Name] = new List<int>();
                    }
                    data.Top[unit.Top.Name].Add(key);
                }
                if (unit.Under != null)
                {
                    List<int> l = null;
                    if (!data.Under.TryGetValue(unit.Under.Name, out l))
                    {
                        data.Under[unit.Under.Name] = new List<int>();
                    }
                    data.Under[unit.Under.Name].Add(key);
                }
                if (!string.IsNullOrEmpty(unit.Stuff))
                {
                    List<int> l = null;
                    if (!data.Stuff.TryGetValue(unit.Stuff, out l))
                    {
                        data.Stuff[unit.Stuff] = new List<int>();
                    }
                    data.Stuff[unit.Stuff].Add(key);
                }
                if (unit.dir != g_emThingDir.Down)
                {
                    List<int> l = null;
                    if (!data.Dir.TryGetValue(unit.dir, out l))
                    {
                        data.Dir[unit.dir] = new List<int>();
                    }
                    data.Dir[unit.dir].Add(key);
                }

            }            
            return data;
        }


        /// <summary>
        /// Rebuilds the grid and WaterCount from the grouped lists; map effects, cost and beauty
        /// are not added here, which AfterLoad does afterwards.
        /// </summary>
        public override void LoadSaveData(SL_TerrainData data)
        {
            // Grid size is set and PreRun called before Init so the new grid and the map follow
            // the saved size.
            GridMgr.Inst.Init(data.Size);
            MainManager.Instance.PreRun();
            this.Init(data.Size, data.Size);

            foreach (KeyValuePair<string,List<int>> kv in data.Top)
            {
                TerrainDef def = TerrainMgr.Instance.GetTerraniDef(kv.Key);
                foreach (int key in kv.Value)
                {
                    // Top lists run first and create fresh units; the later passes fetch an
                    // existing unit or create one, so their order among themselves does not
                    // matter.
                    m_Data.SetGridData(key, new TerrainDataUnit() { Top = def});
                }
                // Water counts add per key in each layer, matching how SetTerrain counts top and
                // under separately.
                if (def.IsWater)
                    WaterCount += kv.Value.Count;
            }
            foreach (KeyValuePair<string, List<int>> kv in data.Under)
            {
                TerrainDef def = TerrainMgr.Instance.GetTerraniDef(kv.Key);
                foreach (int key in kv.Value)
                {
                    TerrainDataUnit td = m_Data.GetGridData(key, new TerrainDataUnit());
                    td.Under = def;
                    m_Data.SetGridData(key, td);
                }
                if (def.IsWater)
                    WaterCount += kv.Value.Count;
            }
            foreach (KeyValuePair<string, List<int>> kv in data.Stuff)
            {
                string stuff = kv.Key;
                foreach (int key in kv.Value)
                {
                    TerrainDataUnit td = m_Data.GetGridData(key, new TerrainDataUnit());
                    td.Stuff = stuff;
                    m_Data.SetGridData(key, td);                   
                }
            }
            foreach (KeyValuePair<g_emThingDir, List<int>> kv in data.Dir)
            {
                g_emThingDir d = kv.Key;
                foreach (int key in kv.Value)
                {
                    TerrainDataUnit td = m_Data.GetGridData(key, new TerrainDataUnit());
                    td.dir = d;
                    m_Data.SetGridData(key, td);
                }
            }
        }

        /// <summary>
        /// Gives a new list of copies of def's elements each call, so adding stuff power leaves
        /// def.Elements as they are.
        /// </summary>
        List<TerrainDef.TerrainElement> GetElements(TerrainDef def, string stuff)
        {
            // With a stuff, a def without elements gets one element of the material's kind and
            // power; otherwise each copied element gains the material power, so powers 2 and 3
            // with material power 1 become 3 and 4.
            if (def == null)
                return null;
            List<TerrainDef.TerrainElement> elements = new List<TerrainDef.TerrainElement>();
            if (def.Elements != null)
            {
              
               elements.AddRange(def.Elements.ConvertAll(e => new TerrainDef.TerrainElement() { Kind = e.Kind, Power = e.Power })); 
            }
             if(!string.IsNullOrEmpty(stuff))
             {

                ThingDef ddef = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);

                if (elements.Count==0)
                {
                    elements.Add(new TerrainDef.TerrainElement() { Kind = ddef.ElementKind, Power = ddef.Item.BeMaterial.ElementPowerWhenBeMain});
                } else
                {
                    foreach(TerrainDef.TerrainElement element in elements)
                    {
                        element.Power += ddef.Item.BeMaterial.ElementPowerWhenBeMain;
                    }
                }
            }

            return elements;
        }

       /// <summary>
       /// Re-adds each tile's element effects for top with stuff and for under, plus the top's
       /// Ling, walk cost and beauty, which the save does not keep. Tiles without a top get
       /// nothing.
       /// </summary>
       public void AfterLoad()
        {
            List<int> keys = m_Data.GetExistDataKeys();
            foreach(int key in keys)
            {
                TerrainDataUnit unit = m_Data.GetGridData(key);                
                if (unit.Top == null)
                    continue;

                TerrainDef def = unit.Top;
                int k = key;
                var allElement = GetElements(def, unit.Stuff);

                SetElements(k, allElement);
                if (unit.Under != null)
                {
                    SetElements(k, GetElements(unit.Under, null));
                }

                if (def.AddionLing != 0)
                {
                    map.Effect.AddEffect(k, g_emMapEffectKind.LingAddion, (def.AddionLing));
                }
                // Only the top's cost and beauty are added, matching how SetTerrain keeps the
                // tile's cost and beauty on the top def in its non-keepfloor paths.
                map.AddNodeWalkCost(k, def.PathCost);
                map.AddBeauty(k, def.Beauty);

                // A floor top over water gets the -42 floor edge in its stuff's floor colour, the
                // same edge SetTerrain draws for that case.
                if(unit.Under!=null && unit.Under.IsWater && unit.Top.IsFloor>0)
                {
                    ThingDef dstuff = ThingMgr.Instance.GetDef(g_emThingType.Item, unit.Stuff);
                    MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, k, 0, -42, g_emThingDir.Down, dstuff.Item.BeMaterial.ColorWhenBeFloor);
                }
            }
        }


        /// <summary>
        /// Top is the visible terrain and Under the layer kept beneath an overlay def or a kept
        /// floor; dir defaults to Down, which GetSaveData leaves out of the save.
        /// </summary>
        class TerrainDataUnit
        {
            public string Stuff;
            public TerrainDef Top;
            public TerrainDef Under;
            public g_emThingDir dir = g_emThingDir.Down;

            public TerrainDataUnit()
            {

            }
        }
    }
}
