/*
 * Keeps the runtime indexes of things placed on the map: one slot per thing type on each cell, a
 * per-cell thing list, per-type lists, NPC lists keyed by cell, boss IDs, virtual buildings by
 * cell, and item IDs by definition name and by tag. AddThing, RemoveThing and UpdateThingKey are
 * the write path. Along the way they notify AreaMgr, adjust map beauty and set or clear the
 * thing's light, missile and fog obstacle flags. The IsThingsDataAdd flag on the thing stops an
 * add or a remove from running twice. Init must run first, because it creates the grid tables. The
 * query methods read these indexes to pick items, buildings, bosses and attack targets by
 * distance, tag level, reachability and caller predicates.
 */
using System.Collections.Generic;
using System;
using XiaWorld.Fight;
using XLua;

namespace XiaWorld
{
    public class ThingsData
    {
        /// <summary>
        /// Holds one thing per type on each cell: the inner dictionary is keyed by the int value of
        /// g_emThingType, and AddThing refuses a second thing of the same type on a cell. NPCs and
        /// virtual buildings are never stored here.
        /// </summary>
        public GridManagerEx<Dictionary<int, Thing>> m_Things;
        /// <summary>
        /// Lists every non-NPC, non-virtual thing covering a cell, in insertion order. GetFreeGird
        /// treats a cell as free only when it has no list at all.
        /// </summary>
        private GridManagerEx<List<Thing>> m_ThingsAtGrid;
        private GridManagerEx<ItemThing> m_ItemsAtGrid;
        /// <summary>
        /// ID of the thing carrying the "_StoneBox" tag. RemoveThing resets it to 0 when such a
        /// thing leaves.
        /// </summary>
        public int StoneBoxID = 0;
        /// <summary>
        /// Read through World.Instance on each access, so it follows whichever map the world
        /// currently holds.
        /// </summary>
        private Map map
        {
            get { return World.Instance.map; }
        }
        /// <summary>
        /// Non-NPC things grouped by type, filled at the end of AddThing. NPCs and virtual
        /// buildings return before that point and never reach it.
        /// </summary>
        private Dictionary<g_emThingType, List<Thing>> m_TypeThings = new Dictionary<g_emThingType, List<Thing>>();
        /// <summary>
        /// Virtual buildings per grid key. They skip the grid tables and the per-type lists
        /// entirely.
        /// </summary>
        private Dictionary<int, List<BuildingThing>> m_VirtualBuildings = new Dictionary<int, List<BuildingThing>>();
        /// <summary>
        /// Every NPC added through AddThing except parts (IsPart), including corpses and dead ones,
        /// so readers filter with IsValid and IsCorpse.
        /// </summary>
        public List<Npc> m_lisNpcs = new List<Npc>();
        private List<Npc> playeractivenpc = new List<Npc>();
        /// <summary>
        /// Returns the shared buffer, cleared and refilled on each call, so a caller that keeps the
        /// list sees it change on the next call. An NPC counts when it is valid, not a corpse, of
        /// the given race type, in the player camp, and not entombed, a puppet or a zombie.
        /// </summary>
        public List<Npc> GetPlayerActiveNpcs(g_emNpcRaceType raceType = g_emNpcRaceType.Wisdom)
        {
            playeractivenpc.Clear();
            foreach (var v in m_lisNpcs)
            {
                if (v.IsCorpse == false && v.IsValid && v.Race != null && v.Race.RaceType == raceType && v.Camp == g_emFightCamp.Player&&v.InTomb==false&&v.IsPuppet==false
                    &&v.IsZombie==false)
                {
                    playeractivenpc.Add(v);
                }
            }
            return playeractivenpc;
        }
        /// <summary>
        /// Boss NPC IDs, added by AddThing when IsBoss and removed by RemoveThing. They are stored
        /// as IDs and resolved through ThingMgr on every lookup.
        /// </summary>
        public List<int> BossList= new List<int>();
        /// <summary>
        /// Returns true as soon as any listed boss resolves to an NPC that is on the ground (AtG),
        /// not dead, and not a corpse, puppet or zombie. Returns false for an empty list.
        /// </summary>
        public bool OnlyBossExist()
        {
            foreach (var v in BossList)
            {
                var npc = ThingMgr.Instance.FindThingByID(v) as Npc;
                if (npc != null&& npc.AtG&&npc.IsDeath==false && npc.IsCorpse == false&&npc.IsPuppet==false&&npc.IsZombie==false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first listed boss that is on the ground, not dead, and whose race name
        /// equals name, or null if none matches.
        /// </summary>
        public Npc FindBoss(string name)
        {
            foreach (var v in BossList)
            {
                var npc = ThingMgr.Instance.FindThingByID(v) as Npc;
                if (npc != null && npc.AtG && npc.IsDeath == false  && npc.Race.Name== name)
                {
                    return npc;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a fresh list of valid NPCs. With a Lua predicate only the NPCs it returns true
        /// for are kept; with null every valid NPC is kept.
        /// </summary>
        public List<Npc> GetNpcsLua( LuaFunction func=null)
        {
            var list = new List<Npc>();
            foreach (var v in m_lisNpcs)
            {
                if (v != null&& v.IsValid)
                {
                    if (func == null || func.Func<Npc, bool>(v))
                    {
                        list.Add(v);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Clears and damages the map at random; only types ordered at or before Building in
        /// g_emThingType are visited. Bosses and buildings with an "Excavation" tag level above 0
        /// are always removed, and so are items whose rot speed is above 0. Anything else is
        /// removed when the first 0.4 roll hits; otherwise a second 0.4 roll may damage it.
        /// </summary>
        public void RandomKillSchool()
        {
            // Removal waits for this list because RemoveThing edits the m_TypeThings lists that
            // are being iterated.
            List<Thing> removelist = new List<Thing>();
            foreach (var pair in m_TypeThings)
            {
                var t = pair.Key;
                List<Thing> list = pair.Value;
                if (t > g_emThingType.Building) continue;
                if (list == null)
                {
                    continue;
                }
                foreach (var v in list)
                {
                    if (v.IsValid && v.AtG)
                    {
                        if (t == g_emThingType.Npc && (v as Npc).IsBoss)
                        {
                            removelist.Add(v);
                            continue;
                        }
                        if (t == g_emThingType.Building && v.TagData.GetTagLevel("Excavation") >0)
                        {
                            removelist.Add(v);
                            continue;
                        }

                        // The second roll runs only when the first fails. If each roll hits with
                        // its given rate, a thing is removed 40% of the time, damaged 0.6 × 0.4 =
                        // 24% and left alone 36%.
                        if (World.RandomRate(0.4f) || (v.ThingType == g_emThingType.Item && v.def.Item.Rot!=null&& v.def.Item.Rot.RotSpeed>0))
                        {
                            removelist.Add(v);
                        }
                        else if (World.RandomRate(0.4f))
                        {
                            // Damage is 30% to 70% of the current Hp; for example, Hp 200 and a
                            // roll of 0.5 reduce it by 100. Any roof material is also dropped and
                            // the roof is redrawn.
                            v.ReduceDamage(v.Hp * World.RandomRange(0.3f, 0.7f));
                            if (v.RoofStuff != null)
                            {
                                v.RoofStuff = null;
                                v.ShowRoof();
                            }
                        }
                    }
                }
            }
            // Valid NPCs on the ground that are dead or bosses join the removal list as well.
            foreach (var v in m_lisNpcs)
            {
                if (v.IsValid && v.AtG && (v.IsDeath || v.IsBoss))
                {
                    removelist.Add(v);
                }
            }
            foreach (var v in removelist)
            {
                // Player NPCs are picked up instead of removed; every other thing goes through
                // ThingMgr.RemoveThing with true.
                if (v.ThingType == g_emThingType.Npc && v.IsPlayerThing)
                {
                    v.PickUp();
                }
                else { 
                ThingMgr.Instance.RemoveThing(v,true);
                }
            }
        }
        /// <summary>
        /// Picks a random ID from the tag index built by AddItem. Returns null for an unknown tag
        /// or an empty list, and also when the chosen ID no longer resolves to an ItemThing.
        /// </summary>
        public ItemThing RandomItemFromTag(string tag)
        {
            List<int> itemlist = null;
            if (!TagsItems.TryGetValue(tag, out itemlist))
            {
                return null;
            }

            if (itemlist == null || itemlist.Count == 0)
            {
                return null;
            }
            // ran indexes the list directly, so it must fall in 0..Count-1.
            var ran = World.RandomRange(0, itemlist.Count);
            var id = itemlist[ran];
            var tmp = ThingMgr.Instance.FindThingByID(id) as ItemThing;
            return tmp;
        }
        /// <summary>
        /// Indexes an item ID under its definition name and under every tag key it has. There is no
        /// duplicate check, so AddThing's IsThingsDataAdd guard is what keeps an ID from being
        /// listed twice.
        /// </summary>
        [XLua.BlackList]
        private void AddItem(Thing t)
        {
            List<int> itemlist = null;
            if (!Name2Items.TryGetValue(t.def.Name,out itemlist))
            {
                itemlist = new List<int>();
                Name2Items.Add(t.def.Name, itemlist);
            }
            itemlist.Add(t.ID);
            if (t.TagData != null && t.TagData.m_mapTags.Count>0)
            {
                foreach (var v in t.TagData.m_mapTags)
                {
                    List<int> tagitems = null;
                    if (!TagsItems.TryGetValue(v.Key, out tagitems))
                    {
                        tagitems = new List<int>();
                        TagsItems.Add(v.Key, tagitems);
                    }
                    tagitems.Add(t.ID);
                }
            }
        }
        /// <summary>
        /// Undoes AddItem by removing the ID from its name list and from the list of each tag the
        /// item has now. Emptied lists stay in the dictionaries.
        /// </summary>
        [XLua.BlackList]
        private void RemoveItem(Thing t)
        {
            List<int> itemlist = null;
            if (Name2Items.TryGetValue(t.def.Name, out itemlist))
            {
                itemlist.Remove(t.ID);
            }
            if (t.TagData != null&&t.TagData.m_mapTags.Count>0)
            {
                foreach (var v in t.TagData.m_mapTags)
                {
                    List<int> tagitems = null;
                    if (TagsItems.TryGetValue(v.Key, out tagitems))
                    {
                        tagitems.Remove(t.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fresh list of the valid, non-corpse NPCs in m_lisNpcs.
        /// </summary>
        public List<Npc> GetActiveNpcs()
        {
            List<Npc> rs = new List<Npc>();
            foreach (Npc v in m_lisNpcs)
            {
                if (v.IsCorpse == false && v.IsValid)
                {
                    rs.Add(v);
                }
            }
            return rs;
        }

        /// <summary>
        /// Creates the two grid tables. It must run before AddThing, RemoveThing or any grid query,
        /// because they read these tables without null checks.
        /// </summary>
        public void Init(int x, int y)
        {
            m_Things = new GridManagerEx<Dictionary<int, Thing>>();
            m_ThingsAtGrid = new GridManagerEx<List<Thing>>();
        }
        /// <summary>
        /// Starts at a random position and walks the NPC list once, wrapping at the end. Returns
        /// the first NPC that passes Con (the start NPC when Con is null), or null when none
        /// passes.
        /// </summary>
        public Npc RandomNpc(Func<Npc, bool> Con = null)
        {
            var etor = m_lisNpcs.GetEnumerator();
            // ran is the number of MoveNext calls, so the walk starts at index ran-1. For example,
            // with 5 NPCs and ran 3 it checks indexes 2, 3, 4, 0, 1.
            var ran = World.RandomRange(1, m_lisNpcs.Count + 1);
            for (int i = 0; i < ran; i++)
            {
                etor.MoveNext();
            }
            for (int i = 0; i < m_lisNpcs.Count; i++)
            {
                var v = etor.Current;
                if (Con == null || Con.Invoke(v))
                {
                    return v;
                }
                // At the end of the list a new enumerator restarts at index 0, and the outer loop
                // caps the checks at Count NPCs.
                if (!etor.MoveNext())
                {
                    etor = m_lisNpcs.GetEnumerator();
                    etor.MoveNext();
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first cell around key within radius r that has no thing list, or -1 if there
        /// is none; noself skips key itself. NPCs are not in m_ThingsAtGrid, so a standing NPC does
        /// not occupy a cell here.
        /// </summary>
        public int GetFreeGird(int key, int r, bool noself = false)
        {
            int rs = -1;
            GridMgr.Inst.DoAroundKey(key, r,
            delegate (int i, int node)
            {
                if (noself && node == key)
                {
                    return true;
                }
                var things = GetThingsAtGrid(node);
                if (things == null)
                {
                    rs = node;
                    // The callback records the free cell and returns false to end the search.
                    return false;
                }
                return true;
            }
            );
            return rs;

        }
        /// <summary>
        /// Reads the item slot of the cell and returns null when the cell has no table or no item.
        /// </summary>
        public ItemThing GetItemAtGrid(int key)
        {
            var things = m_Things.GetGridData(key, null);
            if (things == null)
            {
                return null;
            }
            Thing t;
            if (!things.TryGetValue((int)g_emThingType.Item, out t))
            {
                return null;
            }
            return (ItemThing)t;
        }
        /// <summary>
        /// Returns null when the cell has no virtual buildings.
        /// </summary>
        [XLua.BlackList]
        public List<BuildingThing> GetVirtualBuildings(int key)
        {
            List<BuildingThing> rs;
            m_VirtualBuildings.TryGetValue(key, out rs);
            return rs;
        }
        /// <summary>
        /// Registers a placed thing. Returns true on success, or false when it is already
        /// registered or when a cell it covers already holds a thing of its type.
        /// </summary>
        public bool AddThing(Thing t)
        {
            // The flag is set before any indexing, so a repeated call is a no-op until RemoveThing
            // clears it.
            if (t.IsThingsDataAdd)
            {
                return false;
            }
            t.IsThingsDataAdd = true;
            if (t.ThingType == g_emThingType.Npc)
            {
                // Parts are flagged as added but indexed nowhere, and RemoveThing skips them in
                // the same way.
                if ((t as Npc).IsPart)
                {
                    return true;
                }
                // An NPC only affects its own key: area entry, beauty, the per-key NPC list and
                // the boss list. It never enters the grid slot tables or m_TypeThings.
                AreaMgr.Instance.ThingEnter(t.Key, t);
                map.AddBeauty(t.Key, t.Beauty);
                t.SetLightObstacle(false);
                m_lisNpcs.Add((Npc)t);
                AddNpc2Key(t as Npc, true);
                if ((t as Npc).IsBoss&&BossList.Contains(t.ID)==false)
                {
                    BossList.Add(t.ID);
                }
                return true;
            }
            else if (t.ThingType == g_emThingType.Building)
            {
                // Virtual buildings go only into m_VirtualBuildings and get no grid, area or
                // beauty effects.
                if (((BuildingThing)t).IsVirtualBuilding)
                {
                    List<BuildingThing> rs;
                    if (!m_VirtualBuildings.TryGetValue(t.Key, out rs))
                    {
                        rs = new List<BuildingThing>();
                        this.m_VirtualBuildings[t.Key] = rs;
                    }
                    m_VirtualBuildings[t.Key].Add(t as BuildingThing);
                    return true;
                }
            }
            else if (t.ThingType == g_emThingType.Item)
            {
                // Items are indexed by name and tag before their cells are claimed.
                AddItem(t);
            }
            // The covered cells are the collider's obstacle cells for the thing's key. A thing
            // without a collider, or whose collider yields none, covers only its own key.
            List<int> occupys = null;
            if (t.ColliderData != null)
            {
                occupys = t.ColliderData.GetObstacle(t.Key);
            }
            else occupys = new List<int>();
            if (occupys.Count == 0)
            {
                occupys.Add(t.Key);
            }
            for (int i = 0; i < occupys.Count; i++)
            {
                int key = occupys[i];
                AreaMgr.Instance.ThingEnter(key, t);
                map.AddBeauty(key, t.Beauty);

                Dictionary<int, Thing> things = m_Things.GetGridData(key, null);
                if (things == null)
                {
                    things = new Dictionary<int, Thing>();
                }
                // The call logs and yields true when the cell already holds this type; the thing
                // is then unflagged and the add reports failure.
                if (GException.G_LogProcessError(!things.ContainsKey((int)t.ThingType), "Add Same TypeThing at:" + key + " named:" + t.ThingType.ToString() + " ID:" + t.ID))
                {
                    t.IsThingsDataAdd = false;
                    return false;
                }
                things.Add((int)t.ThingType, t);
                List<Thing> aa = m_ThingsAtGrid.GetGridData(key, null);
                if (aa == null)
                {
                    aa = new List<Thing>();
                }
                aa.Add(t);
                // Storing the dictionary and list back also registers them for cells that had none
                // before.
                m_Things.SetGridData(key, things);
                m_ThingsAtGrid.SetGridData(key, aa);
            }
            // Light and missile obstacles are cleared only when CheckWorkingAfterPutdown holds,
            // and glow plants keep their light obstacle as it was. The fog obstacle is cleared in
            // every case.
            if (t.CheckWorkingAfterPutdown())
            {
                if (t.ThingType != g_emThingType.Plant || !(t as PlantThing).GlowPlant)
                {
                    t.SetLightObstacle(false);
                }
                t.SetMissileObstacle(false);
            }
            t.SetFogObstacle(false);
            List<Thing> list = null;
            if (!m_TypeThings.TryGetValue(t.ThingType, out list))
            {
                list = new List<Thing>();
                m_TypeThings[t.ThingType] = list;
            }
            list.Add(t);
            return true;
        }
        /// <summary>
        /// Adds npc to the list for its current key, creating the list on first use. With
        /// checkareaupdate, the area manager is told the NPC moved from key 0 to that key.
        /// </summary>
        private void AddNpc2Key(Npc npc,bool checkareaupdate=false)
        {
            List<Npc> rs = null;
            if (m_mapKey2Npcs.TryGetValue(npc.Key, out rs) == false)
            {
                rs = new List<Npc>();
                m_mapKey2Npcs[npc.Key] = rs;
            }
            rs.Add(npc);
            if (checkareaupdate)
            {
                AreaMgr.Instance.UpdateNpcKey(npc, 0, npc.Key);
            }
        }
        /// <summary>
        /// Removes npc from the list for key and drops the list once it is empty. The area update
        /// fires only when the key had a list.
        /// </summary>
        private void RemoveNpc2Key(Npc npc, int key,bool checkareaupdate=false)
        {
            List<Npc> rs = null;
            if (m_mapKey2Npcs.TryGetValue(key, out rs))
            {
                rs.Remove(npc);
                if (rs.Count == 0)
                {
                    m_mapKey2Npcs.Remove(key);
                }
                if (checkareaupdate)
                {
                    AreaMgr.Instance.UpdateNpcKey(npc, npc.Key, 0);
                }
            }
        }

        /// <summary>
        /// Picks the best attack target on a cell by score: +1 if alive, +1 for Disciple rank, +10
        /// for the enemy camp, +2 if elite, and −10000 for corpses, the caster and unselectable
        /// NPCs. For example, a living elite enemy scores 13, a living player disciple 2, and a
        /// living caster −9999. A penalized NPC is still returned when it is the only one.
        /// </summary>
        public Npc GetAttackTargetByKey(int key,Npc caster=null)
        {
            var list = GetNpcByKey(key);
            if (list == null)
            {
                return null;
            }
            // Sorting a copy leaves the shared per-key list in its original order.
            var ulist = new List<Npc>(list);
            if (ulist != null)
            {
                if (ulist.Count > 1)
                {
                    ulist.Sort((Npc n1, Npc n2) => {
                        int v1 = (n1.IsDeath ? 0 : 1) + (n1.Rank == g_emNpcRank.Disciple ? 1 : 0) 
                        +(n1.Camp == g_emFightCamp.Enemy?10 : 0) + (n1.IsEliteEnemy ? 2 : 0)
                        + (n1.IsCorpse || n1 == caster || !n1.IsSelectAble ? -10000 : 0);
                        int v2 = (n2.IsDeath ? 0 : 1) + (n2.Rank == g_emNpcRank.Disciple ? 1 : 0)+
                        (n2.Camp == g_emFightCamp.Enemy ? 10 : 0) + (n2.IsEliteEnemy ? 2 : 0) + (n2.IsCorpse || n2 == caster || !n2.IsSelectAble?-10000 : 0);
                        // Comparing v2 with v1 sorts in descending order, so index 0 has the top
                        // score. List.Sort is unstable, so ties have no guaranteed order.
                        return v2.CompareTo(v1);
                    });
                }
                return ulist[0];
            }
            return null;
        }
        [XLua.BlackList]
        public List<Npc> GetNpcByKey(int key)
        {
            List<Npc> rs = null;
            m_mapKey2Npcs.TryGetValue(key, out rs);
            return rs;
        }
        /// <summary>
        /// Linear scan of m_lisNpcs; returns null when no NPC has the ID.
        /// </summary>
        [XLua.BlackList]
        public Npc GetNpcByID(int id)
        {
            return m_lisNpcs.Find(
            delegate (Npc npc)
            {
                return npc.ID == id;
            });
        }
        [XLua.BlackList]
        public Npc GetNpcByIndex(int index)
        {
            if (index < 0 || index >= m_lisNpcs.Count)
            {
                return null;
            }
            return m_lisNpcs[index];
        }
        /// <summary>
        /// Undoes the NPC side of AddThing except the per-key list and the boss list, which
        /// RemoveThing clears before calling here. It also removes the NPC from the minimap when
        /// the main window and minimap exist. Part NPCs are ignored.
        /// </summary>
        public void RemoveNpc(Npc t)
        {
            if (t.IsPart)
            {
                return;
            }
            AreaMgr.Instance.ThingLeave(t.Key, t);
            map.AddBeauty(t.Key, -t.Beauty);
            t.SetLightObstacle(true);
            t.SetFogObstacle(true);
            m_lisNpcs.Remove(t);
            if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
            {
                Wnd_GameMain.Instance.MiniMap.RemoveNpc(t.ID);
            }
        }
        /// <summary>
        /// Unregisters a thing, mirroring AddThing. It does nothing unless IsThingsDataAdd is set,
        /// and it clears the selection when this thing is the one selected.
        /// </summary>
        public void RemoveThing(Thing t)
        {
            if (t.IsThingsDataAdd == false)
            {
                return;
            }
            if (UILogicMode_Select.Instance.CurSelectThing == t)
            {
                UILogicMode_Select.Instance.ClearSelect();
            }
            t.IsThingsDataAdd = false;
            if (t.ThingType == g_emThingType.Npc)
            {
                if ((t as Npc).IsPart)
                {
                    return;
                }
                // For NPCs the boss and per-key entries are dropped before RemoveNpc does the
                // rest. The grid tables are left alone, since NPCs never entered them.
                if ((t as Npc).IsBoss)
                { 
                    BossList.Remove(t.ID); 
                }
                RemoveNpc2Key(t as Npc, t.Key,true);
                RemoveNpc((Npc)t);
                return;
            }
            else if (t.ThingType == g_emThingType.Building)
            {
                // A virtual building leaves only m_VirtualBuildings, and its per-key list is
                // dropped once it is empty.
                if (((BuildingThing)t).IsVirtualBuilding)
                {
                    List<BuildingThing> rs;
                    if (!m_VirtualBuildings.TryGetValue(t.Key, out rs))
                    {
                        return;
                    }
                    m_VirtualBuildings[t.Key].Remove(t as BuildingThing);
                    if (m_VirtualBuildings[t.Key].Count == 0)
                    {
                        m_VirtualBuildings.Remove(t.Key);
                    }
                    return;
                }
            }
            else if (t.ThingType == g_emThingType.Item)
            {
                RemoveItem(t);
            }

            // The covered cells are recomputed from the current key and collider the same way
            // AddThing did, so they match the added cells only while both are unchanged.
            List<int> occupys = null;
            if (t.ColliderData != null)
            {
                occupys = t.ColliderData.GetObstacle(t.Key);
            }
            else occupys = new List<int>();
            if (occupys.Count == 0)
            {
                occupys.Add(t.Key);
            }
            for (int i = 0; i < occupys.Count; i++)
            {
                int key = occupys[i];
                AreaMgr.Instance.ThingLeave(key, t);

                
                map.AddBeauty(key, -t.Beauty);

                Dictionary<int, Thing> things = m_Things.GetGridData(key, null);
                List<Thing> aa = m_ThingsAtGrid.GetGridData(key, null);
                // Every covered cell must still have both tables; the assert checks this before
                // the thing is removed by type and by reference.
                GException.G_Assert(things != null && aa != null);
                things.Remove((int)t.ThingType);
                aa.Remove(t);
            }
            if (t.CheckWorkingAfterPutdown())
            {
                t.SetLightObstacle(true);
                t.SetMissileObstacle(true);
            }
            t.SetFogObstacle(true);
            m_TypeThings[t.ThingType].Remove(t);
            // Removing the stone-box thing resets StoneBoxID. Under the old message system it
            // first removes that box's message.
            if (t.TagData.CheckTag("_StoneBox") > 0)
            {
                if (MessageMgr.UseOldMessage) { 
                MsgMgr.Instance.RemoveMsg(g_emMsgBoxType.StoneBox, ThingMgr.Instance.FindThingByID(StoneBoxID));
                }
                StoneBoxID = 0;
            }
        }
        /// <summary>
        /// Moves a thing's registration after its Key has already been set to the new value. oldkey
        /// is the previous key, and 0 means it had none.
        /// </summary>
        public void UpdateThingKey(Thing t, int oldkey)
        {
            if (oldkey == t.Key)
            {
                return;
            }
            // Beauty moves from the old key to the new one only when there was an old key; the
            // area entry at the new key happens either way.
            if (oldkey > 0)
            {
                AreaMgr.Instance.ThingLeave(oldkey, t);
                map.AddBeauty(oldkey, -t.Beauty);
                map.AddBeauty(t.Key, t.Beauty);
            }
            AreaMgr.Instance.ThingEnter(t.Key, t);
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdateGridKey, t);
            // NPCs only move their per-key list entry; the area manager is then given the old and
            // new keys.
            if (t.ThingType == g_emThingType.Npc)
            {
                if (oldkey > 0)
                {
                    RemoveNpc2Key(t as Npc, oldkey,false);
                }
                if (t.Key > 0)
                {
                    AddNpc2Key(t as Npc, false);
                }
                AreaMgr.Instance.UpdateNpcKey(t as Npc, oldkey, t.Key);
            }
            else
            {
                if (oldkey > 0)
                {
                    // A non-NPC thing is re-registered only if the old cell's type slot held it.
                    // The old cell's tables, the type list and the item indexes are cleared, and
                    // AddThing then places it at its new cells.
                    Dictionary<int, Thing> things = m_Things.GetGridData(oldkey, null);
                    if (things == null)
                    {
                        return;
                    }
                    if (things.Remove((int)t.ThingType))
                    {
                        List<Thing> aa = m_ThingsAtGrid.GetGridData(oldkey, null);
                        if (aa != null)
                        {
                            aa.Remove(t);
                        }
                        m_TypeThings[t.ThingType].Remove(t);
                        if (t.ThingType == g_emThingType.Item)
                        {
                            RemoveItem(t);
                        }
                        t.IsThingsDataAdd = false;
                        // This cancels the beauty added at the new key above, because AddThing
                        // adds it again for each covered cell. For a beauty of 5 moving to key K:
                        // +5, −5, then +5 from AddThing, for a net +5 at K.
                        map.AddBeauty(t.Key, -t.Beauty);
                        this.AddThing(t);
                    }
                }
            }
        }
        /// <summary>
        /// For NPCs, returns the first NPC in the cell's per-key list; for other types, the cell's
        /// slot for that type. Returns null when nothing matches.
        /// </summary>
        public Thing GetThingAtGrid(int grid, g_emThingType type)
        {
            if (type == g_emThingType.Npc)
            {
                var npcs = this.GetNpcByKey(grid);
                if (npcs != null && npcs.Count > 0)
                {
                    return npcs[0];
                }
                return null;
            }
            Dictionary<int, Thing> things = m_Things.GetGridData(grid, null);
            if (things == null)
            {
                return null;
            }
            Thing rs = null;
            things.TryGetValue((int)type, out rs);
            return rs;
        }
        /// <summary>
        /// Returns null when no non-NPC thing was ever stored on the cell; after removals the list
        /// may exist but be empty.
        /// </summary>
        public List<Thing> GetThingsAtGrid(int grid)
        {
            List<Thing> things = m_ThingsAtGrid.GetGridData(grid, null);
            return things;
        }
        /// <summary>
        /// Item IDs by definition name and by tag key, kept up to date by AddItem and RemoveItem.
        /// </summary>
        private Dictionary<string, List<int>> Name2Items=new Dictionary<string, List<int>>();
        private Dictionary<string, List<int>> TagsItems = new Dictionary<string, List<int>>();
        /// <summary>
        /// A non-empty name takes priority and the tag is ignored; the tag index is used only when
        /// name is empty. Returns null when neither is given or the key is unknown.
        /// </summary>
        private List<int> GetItems(string name ,string tag=null)
        {
            List<int> items = null;
            if (!string.IsNullOrEmpty(name))
            {
                Name2Items.TryGetValue(name, out items);
                return items;
            }
            if (!string.IsNullOrEmpty(tag))
            {
                TagsItems.TryGetValue(tag, out items);
                return items;
            }
            return items;
        }
        /// <summary>
        /// NPCs per grid key; RemoveNpc2Key deletes a key's list once it is empty.
        /// </summary>
        private Dictionary<int, List<Npc>> m_mapKey2Npcs = new Dictionary<int, List<Npc>>();

        /// <summary>
        /// Gathers reachable, unlocked items until their summed free count covers count, searching
        /// by name or, when name is empty, by tag. Returns null when nothing qualifies, and, with
        /// accurate, also when the total falls short.
        /// </summary>
        public List<ItemThing> FindItems(Npc npc, int r, int count, string name, int okey = 0, string tag = null, int tagmin = 0, int tagmax = 9999, Func<ItemThing, bool> con = null
            , bool accurate = false, bool nocheckAct = false)
        {
            var itemlist = GetItems(name, tag);
            if (itemlist == null)
            {
                return null;
            }
            // The search origin defaults to the NPC's key. With okey 0 and no NPC, the radius
            // check is skipped.
            if (okey == 0 && npc != null)
            { 
             okey = npc.Key;
            }
            
            List<ItemThing> rs = null;
            for (int i = 0; i < itemlist.Count; i++)
            {
                var item = ThingMgr.Instance.FindThingByID(itemlist[i]) as ItemThing;
                // Skips invalid, hidden and story-bound items and those with no unlocked stock.
                // nocheckAct only drops the Actable test.
                if (item == null || item.IsValid == false || item.IsHide || (nocheckAct==false && item.Actable == false) || item.Lock.FreeCount == 0 || item.StoryCMD != 0)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(name) && item.def.Name != name)
                {
                    continue;
                }
                if (okey > 0)
                {
                    int sqr = GridMgr.Inst.sqrDistance(okey, item.Key);
                    if (sqr > r * r)
                    {
                        continue;
                    }
                }
                bool a = !string.IsNullOrEmpty(tag);
                int tagnum = 0;
                if (a)
                {
                    // A CheckTag result of 0 skips the item; otherwise the tag level plays no
                    // further part here.
                    tagnum = item.TagData.CheckTag(tag, tagmin, tagmax);
                    if (tagnum == 0)
                    {
                        continue;
                    }
                }
                if (con != null && !con(item))
                {
                    continue;
                }
                // With an npc given, there must be a path onto the item's cell; a result of 0
                // means there is none.
                if (npc != null && map.CheckPath(npc, item.Key, g_emPathEndMode.OnPos, false, true) == 0)
                {
                    continue;
                }
                if (rs == null)
                {
                    rs = new List<ItemThing>();
                }
                rs.Add(item);
                // For example, count 10 with free counts 4, 4 and 5 goes to 6, 2 and then −3, and
                // the loop stops with three items.
                count -= item.FreeCount;
                if (count <= 0)
                {
                    break;
                }
            }
            // With accurate, a partial set is thrown away: with only 4 and 4 available, count
            // stays at 2 and null is returned.
            if (accurate&&count>0)
            {
                rs = null;
            }
           
            return rs;
        }
        /// <summary>
        /// Returns one usable item within radius r of the origin. Without issort it returns the
        /// first item that passes every filter; with issort it returns the lowest score, which is
        /// the squared distance minus 1000 per tag level. Unlike FindItems, it always skips items
        /// in the dark and items that are not Actable, and the path only has to touch the item's
        /// cell.
        /// </summary>
        public ItemThing FindItem(Npc npc, int r, string name, int okey = 0, bool issort = false, string tag = null, int tagmin = 0, int tagmax = 9999, Func<ItemThing, bool> con = null
        , bool StrictSort = false)
        {
            var itemlist = GetItems(name, tag);
            if (itemlist == null)
            {
                return null;
            }
            if (okey == 0 && npc != null)
            {
                okey = npc.Key;
            }
            Thing rs = null;
            int sortsqr = int.MaxValue;
            int sorttags = 0;
            for (int i = 0; i < itemlist.Count; i++)
            {
                var item = ThingMgr.Instance.FindThingByID(itemlist[i]) as ItemThing;
                if (item == null || item.IsValid == false || item.IsHide
                    || item.Lock.FreeCount == 0 
                    || item.StoryCMD != 0 || !item.Actable || item.map.IsInDark(item.Key))
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(name) && item.def.Name != name)
                {
                    continue;
                }
                // The origin defaults to npc.Key when okey is 0, and unlike FindItems the distance
                // check always runs.
                int sqr = GridMgr.Inst.sqrDistance(okey, item.Key);
                if (sqr > r * r)
                {
                    continue;
                }
                bool a = !string.IsNullOrEmpty(tag);
                int tagnum = 0;
                if (a)
                {
                    tagnum = item.TagData.CheckTag(tag, tagmin, tagmax);
                    if (tagnum == 0)
                    {
                        continue;
                    }
                    // StrictSort drops any item whose tag level is below that of the current best,
                    // however close the item is.
                    if (StrictSort && tagnum < sorttags) continue;
                }
                // For example, tag level 2 at squared distance 25 scores 25 − 2000 = −1975 and
                // beats tag level 1 at squared distance 4, which scores −996.
                sqr -= tagnum * 1000;
                // This score cut comes before con and the path check, so those run only for items
                // that could still win. Ties pass here but are then rejected by the strict
                // less-than below.
                if (issort && sqr > sortsqr)
                {
                    continue;
                }
                if (con != null && !con(item))
                {
                    continue;
                }
                if (npc != null && map.CheckPath(npc, item.Key, g_emPathEndMode.Touch, false, true) == 0)
                {
                    continue;
                }
                if (!issort)
                {
                    return item;
                }
                if (sqr < sortsqr)
                {
                    sortsqr = sqr;
                    rs = item;
                    sorttags = tagnum;
                }
            }

            return rs as ItemThing;
        }
        /// <summary>
        /// Scans every registered item instead of a name or tag index, filtering by the label list,
        /// the allowed definition names and the tag range. It picks like FindItem but weights each
        /// tag level by 10000. npc must be non-null, because it supplies the default origin and the
        /// path check.
        /// </summary>
        public ItemThing FindItemByLables(Npc npc, int r, List<g_emItemLable> lables, int okey = 0, bool issort = false, List<string> Restricts=null, string tag = null, int tagmin = 0, int tagmax = 9999, Func<ItemThing, bool> con = null,int need=0)
        {
            List<Thing> itemlist;
            if (!m_TypeThings.TryGetValue(g_emThingType.Item, out itemlist))
            {
                return null;
            }

            if (okey == 0)
            {
                okey = npc.Key;
            }
            Thing rs = null;
            int sortsqr = int.MaxValue;
            for (int i = 0; i < itemlist.Count; i++)
            {
                var item = itemlist[i] as ItemThing;
                if ( item.IsValid == false || item.Actable==false
                    || item.IsHide || item.Lock.FreeCount == 0 || item.StoryCMD != 0|| item.map.IsInDark(item.Key))
                {
                    continue;
                }
                if (lables!=null&&!lables.Contains(item.def.Item.Lable ))
                {
                    continue;
                }
                if (Restricts != null && !Restricts.Contains(item.def.Name))
                {
                    continue;
                }
                // With need above 0, the warehouse must hold at least need of this definition, or
                // the material cost for need when the item defines BeMaterial.
                if (need>0)
                {
                    int count = need;
                    if (item.def.Item.BeMaterial != null)
                    {
                        count = item.def.Item.BeMaterial.GetCostCount(need);
                    }
                    if (World.Instance.Warehouse.GetItemCount(item.def.Name) < count)
                    {
                        continue;
                    }
                }
               
                int sqr = GridMgr.Inst.sqrDistance(okey, item.Key);
                if (sqr > r * r)
                {
                    continue;
                }
                bool a = !string.IsNullOrEmpty(tag);
                int tagnum = 0;
                if (a)
                {
                    tagnum = item.TagData.CheckTag(tag, tagmin, tagmax);
                    if (tagnum == 0)
                    {
                        continue;
                    }
                }
                // With a weight of 10000, one tag level outweighs any squared distance inside a
                // radius of up to 100 cells.
                sqr -= tagnum * 10000;
                if (issort && sqr > sortsqr)
                {
                    continue;
                }
                if (con != null && !con(item))
                {
                    continue;
                }
                if (map.CheckPath(npc, item.Key, g_emPathEndMode.OnPos, false,true)==0)
                {
                    continue;
                }
                if (!issort)
                {
                    return item;
                }
                if (sqr < sortsqr)
                {
                    sortsqr = sqr;
                    rs = item;
                }
            }

            return rs as ItemThing;
        }
        /// <summary>
        /// Returns the working buildings nearest to okey within radius r; when several tie at the
        /// same squared distance, all of them are returned. The list is empty when none qualify.
        /// </summary>
        public List<BuildingThing> FindBuildingsNearly(int r, int okey, Func<BuildingThing, bool> con = null,string thingname=null)
        {
            List<BuildingThing> rs = new List<BuildingThing>();
            int maxl = r * r;
            GridMgr.Inst.DoAroundKey(okey, r,
                delegate (int i, int node)
                {
                    BuildingThing build = GetThingAtGrid(node, g_emThingType.Building) as BuildingThing;
                    if (build == null || (!string.IsNullOrEmpty(thingname) && build.def.Name != thingname))
                    {
                        return true;
                    }

                    if (build.IsValid == false || build.BuildingState != g_emBuildingState.Working)
                    {
                        return true;
                    }
                    int l = GridMgr.Inst.sqrDistance(okey, build.Key);
                    // A building farther than the current best returns false. maxl starts at r*r,
                    // so anything beyond the radius is refused as well.
                    if (l > maxl)
                    {
                        return false;
                    }
                    if (con != null && !con(build))
                    {
                        return true;
                    }
                    // A strictly nearer building replaces the list and an equally near one is
                    // appended. For example, with r 5, a building at 9 clears the list and sets
                    // maxl to 9, another at 9 is added, and one at 16 returns false.
                    if (l < maxl)
                    {
                        rs.Clear();
                    }
                    maxl = l;
                    rs.Add(build);
                    return true;
                }
            );
            return rs;
        }
        /// <summary>
        /// Picks a working building from the given list for npc within radius r. It filters by
        /// name, owners, permission, tag range, predicate, free work space and a walkable touch
        /// cell. Without issort the first match wins; with issort the lowest score wins.
        /// </summary>
        public BuildingThing FindBuilding(List<Thing> buildings, Npc npc,int r, string tag, int okey = 0, bool needworkspace = false, bool issort = false,  int tagmin = 0, int tagmax = 9999, Func<BuildingThing, bool> con = null,string thingname=null,bool checkowner=true)
        {
            if (buildings == null ||buildings.Count==0) {
                return null;
            }
            Thing rs = null;
            int sortsqr = int.MaxValue;
            for (int i = 0; i < buildings.Count; i++)
            {
                var build = buildings[i] as BuildingThing;

                if (build == null||  (!string.IsNullOrEmpty(thingname) && build.def.Name != thingname))
                {
                    continue;
                }

                if (build.IsValid == false||build.BuildingState!= g_emBuildingState.Working)
                {
                    continue;
                }

                
                // Ownership is enforced only when the definition allows owners and the building
                // already has some, so a building without owners is open to all.
                if (npc != null && checkowner && build.def.Building.OwnerCount > 0 && build.Owners!=null&& build.Owners.Count>0&&build.Owners.Contains(npc) == false)
                {
                    continue;
                }

                // Permission limits apply only when an npc is given. JustRoom needs the npc among
                // the room's owners when the building is in a room, Disciple needs a disciple, and
                // Worker needs Worker rank; any other value passes.
                if (build.Permission != g_emBuildingPermission.All && npc != null)
                {
                    switch (build.Permission)
                    {
                        case g_emBuildingPermission.JustRoom:
                            if (build.AtRoom != null && build.AtRoom.m_lisOwner.Contains(npc) == false)
                            {
                                continue;
                            }
                            break;
                        case g_emBuildingPermission.Disciple:
                            if (npc.IsDisciple == false)
                            {
                                continue;
                            }
                            break;
                        case g_emBuildingPermission.Worker:
                            if (npc.Rank!=g_emNpcRank.Worker)
                            {
                                continue;
                            }
                            break;
                    }
                }
                // The distance origin is okey when it is set or when no npc is given; otherwise it
                // is the npc's key.
                int sqr = GridMgr.Inst.sqrDistance(okey > 0||npc==null ? okey : npc.Key, build.Key);
                if (sqr > r * r)
                {
                    continue;
                }
               
                if (!string.IsNullOrEmpty(tag))
                {
                    int tagnum = build.TagData.CheckTag(tag, tagmin, tagmax);
                    if (tagnum == 0)
                    {
                        continue;
                    }
                    // The score is the squared distance minus 10 per tag level, and 100 less again
                    // for the npc's own bed. For example, the bed at squared distance 120 with no
                    // tag scores 20, the same as a building at 30 with tag level 1.
                    sqr -= tagnum * 10;
                }
                if (npc != null && npc.MyBed == build)
                {
                    sqr -= 100;
                }

                // The check uses >=, so on a tie the earlier building in the list stays chosen.
                // This cut runs before the predicate, work-space and walkability checks, so those
                // only run for candidates that would improve the best.
                if (issort && sqr >= sortsqr)
                {
                    continue;
                }
                if (con != null && !con(build))
                {
                    continue;
                }
                if (needworkspace == true && build.CheckWorkSpace(false) <= 0)
                {
                    continue;
                }
                // A result of 0 means the npc has no walkable cell touching the building.
                if (npc != null && build.GetWalkAbleTouchGrid(npc.Key, false, true, npc.IsPlayerThing) == 0)
                {
                    continue;
                }
                if (issort == false)
                {
                    return build;
                }
                sortsqr = sqr;
                rs = build;
            }
            return rs as BuildingThing;
        }
        /// <summary>
        /// Searches all registered buildings of the Building type; virtual buildings are not among
        /// them.
        /// </summary>
        public BuildingThing FindBuilding(Npc npc, int r, string tag, int okey = 0, bool needworkspace = false, bool issort = false,  int tagmin = 0, int tagmax = 9999, Func<BuildingThing, bool> con = null,string thingname=null,bool checkowner=true)
        {
            List<Thing> things;
            if (!m_TypeThings.TryGetValue(g_emThingType.Building, out things))
            {
                return null;
            }
            return FindBuilding(things, npc, r, tag, okey, needworkspace, issort, tagmin, tagmax, con, thingname,checkowner);
        }
    }
}
