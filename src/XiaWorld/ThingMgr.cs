/*
 * Loads every thing definition from mod XML into a static table keyed by thing type and def name,
 * builds lookup tables from those defs, and then registers and updates every live Thing in the
 * world. Things are created through the Add* factories, which call AddThing to give each one an ID
 * and put it in a per-type list, the ID map, and either the npc list or one of two non-npc step
 * lists. Step advances those lists each frame, collects invalid things that have no pending
 * command and drops them at the end, and re-adds things created during the step from delayList.
 * Saving and loading run through GetSaveData, LoadSaveData and AfterLoad; AfterLoad must follow
 * LoadSaveData because it reads the data that LoadSaveData keeps in loaddata. GetDef resolves def
 * inheritance lazily, on the first lookup of each def.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using XLua;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// The XLua attribute makes this class's public members callable from Lua scripts.
    /// </summary>
    [LuaCallCSharp]
    public class ThingMgr : IManagerModule {
        /// <summary>
        /// Keyed first by (int)g_emThingType and then by def name. It stays null until the first
        /// Init and is rebuilt only when it is null or GameWatch asks for a settings reload.
        /// </summary>
        public static Dictionary<int, Dictionary<string, ThingDef>> s_mapThingDefs = null;
        /// <summary>
        /// Returns the shared static table, so every instance reads the same defs.
        /// </summary>
        public Dictionary<int, Dictionary<string, ThingDef>> m_mapThingDefs {
            get {
                return s_mapThingDefs;
            }
        }

        /// <summary>
        /// Filled by LoadPhysicalLables and keyed by each lable's Name.
        /// </summary>
        private static Dictionary<string, PhysicalLableDef> mapPhysicalLables = new Dictionary<string, PhysicalLableDef>();
        /// <summary>
        /// Maps an item lable to the def names that the RandomItemDefname and RandomClothDefname
        /// picks can choose from. InitItemLableMap fills it.
        /// </summary>
        private static Dictionary<g_emItemLable, List<string>> mapLable2ItemName = new Dictionary<g_emItemLable, List<string>>();
        /// <summary>
        /// Maps a lable to the names of items that have BeMaterial set. RandomStuffItemDefname and
        /// GetBuildingAllStuff read it.
        /// </summary>
        private static Dictionary<g_emItemLable, List<string>> mapLable2StuffItemName = new Dictionary<g_emItemLable, List<string>>();

        /// <summary>
        /// Only used as the starting value of the out variable in GetClothesColor, where
        /// TryGetValue overwrites it.
        /// </summary>
        private static Color[] sys_null = new Color[] { Color.white, Color.white };
        /// <summary>
        /// Keys look like "&lt;id&gt;_M&lt;n&gt;" or "&lt;id&gt;_F&lt;n&gt;", with n from 0 to 5,
        /// and each value holds two colors.
        /// </summary>
        private static Dictionary<string, Color[]> mapClothesColors = new Dictionary<string, Color[]>();
        /// <summary>
        /// Maps a clothes ID to { male mod, female mod }. GetClothesModIndex picks slot 0 for Male
        /// and slot 1 otherwise.
        /// </summary>
        private static Dictionary<int, int[]> mapClothesMod = new Dictionary<int, int[]>();

        /// <summary>
        /// Maps an item lable to the ThingName of each building that produces items with that
        /// lable. InitItemProduce fills it.
        /// </summary>
        private static Dictionary<g_emItemLable, List<string>> ProduceFrom = new Dictionary<g_emItemLable, List<string>>();

        /// <summary>
        /// FengshuiSpecials is keyed by table ID. FengshuiSpecialTypes holds the distinct Type
        /// values, except "NotRandom", that random picks draw from.
        /// </summary>
        private static Dictionary<int, FengshuiItemSpecial> FengshuiSpecials = new Dictionary<int, FengshuiItemSpecial>();
        private static List<string> FengshuiSpecialTypes = new List<string>();

        public static ThingMgr Instance {
            get;
            private set;
        }
        /// <summary>
        /// Resolved in Init after the defs are loaded. The Lost* defs are the fallbacks that GetDef
        /// returns for unknown or empty names of their type.
        /// </summary>
        public static ThingDef WoodDef {
            get;
            private set;
        }
        public static ThingDef LostItemDef {
            get;
            private set;
        }
        public static ThingDef LostBuilingdingDef {
            get;
            private set;
        }
        public static ThingDef LostPlantDef {
            get;
            private set;
        }


        /// <summary>
        /// Both are created and initialised in Init, so the name and art helpers below need Init to
        /// have run.
        /// </summary>
        private static SpecialNamesDatas m_cSpecialNames = null;
        private static ArtItemDatas m_cArtItems = null;

        /// <summary>
        /// Next ID to hand out. It starts at 1, so ID 0 can mean "not yet assigned" in AddThing and
        /// FindThingByID can reject ids of 0 or less. It is saved and restored as MID.
        /// </summary>
        private int mid = 1;
        /// <summary>
        /// Per-type lists, keyed by (int)ThingType. A list is created the first time a thing of
        /// that type is added.
        /// </summary>
        private Dictionary<int, List<Thing>> m_mapThings = new Dictionary<int, List<Thing>>();
        public Dictionary<int, Thing> m_mapThingbyID = new Dictionary<int, Thing>();

        /// <summary>
        /// Holds things that were added while Step was running. At the end of Step they are fed
        /// back through AddThing.
        /// </summary>
        private List<Thing> delayList = new List<Thing>();

        /// <summary>
        /// Non-npc things whose def has no positive FrameStep. Step visits them in a round-robin
        /// with a per-frame budget.
        /// </summary>
        private List<Thing> m_lisThingsWithoutNpc = new List<Thing>();
        /// <summary>
        /// Non-npc things whose def has FrameStep &gt; 0. Step advances every one of them each
        /// frame with the real dt.
        /// </summary>
        private List<Thing> m_lisThingsWithoutNpcFrame = new List<Thing>();
        public List<Npc> NpcList = new List<Npc>();

        /// <summary>
        /// m_mapLingPlant maps a plant def name to plant IDs, and m_hsYaoShou holds npc IDs. Both
        /// are saved and get pruned on load.
        /// </summary>
        private Dictionary<string, List<int>> m_mapLingPlant = new Dictionary<string, List<int>>();
        private HashSet<int> m_hsYaoShou = new HashSet<int>();

        /// <summary>
        /// True from the start to the end of Step. While it is set, AddThing leaves the lists being
        /// iterated alone.
        /// </summary>
        bool m_bIsSteping = false;


        /// <summary>
        /// Loaded lazily on the first call to RandomFabaoName and then reused.
        /// </summary>
        KTabObject FabaoPrefix;
        KTabObject FabaoMid;
        public override bool PreInit {
            get {
                return true;
            }
        }
        public override string Desc {
            get {
                return TFMgr.Get("众生万物");
            }
        }

        /// <summary>
        /// Set by LoadSaveData and read by AfterLoad for SmallPlants and SmallHides. AfterLoad then
        /// sets it back to null.
        /// </summary>
        SL_Things loaddata = null;

        /// <summary>
        /// mapNormalWeapon maps a def name to the ID of the shared item made by GetNormalWeapon.
        /// HotKeyEx maps a hotkey to the thing IDs bound to it.
        /// </summary>
        Dictionary<string, int> mapNormalWeapon = new Dictionary<string, int>();
        Dictionary<int, List<int>> HotKeyEx = new Dictionary<int, List<int>>();

        public override void Init() {
            Instance = this;
            // The tables are static, so a later Init skips all loading unless settings reload is
            // requested.
            if (s_mapThingDefs == null || GameWatch.Instance.ReloadSettings) {
                s_mapThingDefs = new Dictionary<int, Dictionary<string, ThingDef>>();
                KLog.Log(KLogLevel.Debug, "Load ThingDefs");
                int count = 0;
                // The callback runs once for each loaded file, and flag is copied to FromMod. A
                // def whose type and name are already present replaces the earlier entry, so later
                // files win.
                ModsMgr.Instance.LoadXmlDefs<ThingDefs>("Settings/ThingDef", (defs, flag) => {
                    foreach (ThingDef def in defs.Defs) {
                        // Disabled defs are skipped completely and are not counted.
                        if (def == null || def.Disable > 0) {
                            continue;
                        }
                        if (def.Collider != null) {
                            def.Collider.Init();
                        }
                        if (!s_mapThingDefs.ContainsKey((int)def.Type)) {
                            s_mapThingDefs[(int)def.Type] = new Dictionary<string, ThingDef>();
                        }
                        if (!s_mapThingDefs[(int)def.Type].ContainsKey(def.Name)) {
                            s_mapThingDefs[(int)def.Type].Add(def.Name, def);
                        } else {
                            s_mapThingDefs[(int)def.Type][def.Name] = def;
                        }
                        def.FromMod = flag;
                        count++;
                    }
                }, "*.xml", null);
                // sParam must be a g_emThingType member name, because Enum.Parse throws otherwise.
                // The text is applied only if a def with that type and name is already loaded.
                ModsMgr.Instance.LoadXmlDefsLanguage<XmlTexts>("Settings/ThingDef", (defs, flag) => {
                    foreach (XmlText text in defs.texts) {
                        if (text == null) {
                            continue;
                        }
                        int type = (int)Enum.Parse(typeof(g_emThingType), text.sParam);
                        Dictionary<string, ThingDef> typedefs = null;
                        s_mapThingDefs.TryGetValue(type, out typedefs);
                        if (typedefs != null && typedefs.ContainsKey(text.Name)) {
                            GameUlt.FillText<ThingDef>(typedefs[text.Name], text);
                        }
                    }
                });
                // WoodDef is looked up before the Lost* fallbacks are assigned. If Item_Wood is
                // missing, it gets whatever LostItemDef held at that moment, which is null on the
                // first load.
                WoodDef = GetDef(g_emThingType.Item, "Item_Wood");
                LostItemDef = GetDef(g_emThingType.Item, "SYS_LOASITEM");
                LostBuilingdingDef = GetDef(g_emThingType.Building, "SYS_LOASBUILDING");
                LostPlantDef = GetDef(g_emThingType.Plant, "SYS_LOSTPLANT");
                KLog.Log(KLogLevel.Debug, "Load ThingDefs Count:" + count);
                m_cSpecialNames = new SpecialNamesDatas();
                m_cSpecialNames.Init();
                m_cArtItems = new ArtItemDatas();
                m_cArtItems.Init();
                // The builders run only after all defs are in place because they call GetDef.
                // InitItemLableMap and InitItemProduce index the Item and Building entries
                // directly, so a KeyNotFoundException occurs if no def of those types was loaded.
                LoadPhysicalLables();
                InitItemLableMap();
                InitClothesColor();
                InitClothesMod();
                InitItemProduce();
                InitFengshuiItemSpecials();
            }
        }

        /// <summary>
        /// Data rows start at row 3. Rows whose ID is 0 are skipped, and a repeated ID overwrites
        /// the earlier row. Type defaults to the ID's text, so a row without a Type forms its own
        /// single-member type.
        /// </summary>
        private static void InitFengshuiItemSpecials() {
            FengshuiSpecials.Clear();
            FengshuiSpecialTypes.Clear();
            ModsMgr.Instance.LoadTable("Settings/World/FSItemSpecial", (tab, flag, filepath) => {
                for (int i = 3; i <= tab.Row; ++i) {
                    int id = tab.GetValue<int>(i, "ID", 0);
                    if (id == 0) continue;
                    FengshuiItemSpecial item = new FengshuiItemSpecial();
                    item.Type = tab.GetValue<string>(i, "Type", id.ToString());
                    item.Desc = tab.GetValue<string>(i, "Desc", null);
                    item.Addtion = tab.GetValue<float>(i, "Addtion", 0);
                    item.Kind = tab.GetValue<string>(i, "Kind", null);
                    item.fParam1 = tab.GetValue<float>(i, "fParam1", 0);
                    item.fParam2 = tab.GetValue<float>(i, "fParam2", 0);
                    item.sParam1 = tab.GetValue<string>(i, "sParam1", null);
                    item.sParam2 = tab.GetValue<string>(i, "sParam2", null);
                    item.RoomKind = tab.GetValue<g_emRoomKind>(i, "RoomKind", g_emRoomKind.None);
                    FengshuiSpecials[id] = item;
                    // "NotRandom" entries can still be fetched by ID, but they never join the
                    // random type pool.
                    if (item.Type != "NotRandom" && !FengshuiSpecialTypes.Contains(item.Type)) {
                        FengshuiSpecialTypes.Add(item.Type);
                    }
                }
            });
        }
        /// <summary>
        /// Returns null for an unknown ID, including the 0 that RandomFengshuiItemSpecialByType
        /// gives when nothing matches.
        /// </summary>
        public FengshuiItemSpecial GetFengshuiItemSpecial(int id) {
            FengshuiItemSpecial special = null;
            FengshuiSpecials.TryGetValue(id, out special);
            return special;
        }
        /// <summary>
        /// Draws without replacement from a copy of the pool, so no type repeats. For example, with
        /// types A, B and C and a count of 2, one type is removed after it is drawn and the second
        /// comes from the two left. If count exceeds the pool size, every type comes back in random
        /// order.
        /// </summary>
        private List<string> RandomFesnghuiItemSpecialType(DORROTIX.GRandom random, int count) {
            List<string> types = new List<string>();
            List<string> copy = new List<string>(FengshuiSpecialTypes);
            while (types.Count < count && copy.Count > 0) {
                int idx = random.RandRange(0, copy.Count - 1);
                types.Add(copy[idx]);
                copy.RemoveAt(idx);
            }
            return types;
        }
        /// <summary>
        /// A special qualifies when its Type matches and its room fits. A kind of None accepts
        /// every room, and otherwise the special's RoomKind must equal kind or be None. When
        /// nothing qualifies, the result is 0.
        /// </summary>
        private int RandomFengshuiItemSpecialByType(DORROTIX.GRandom random, string type, g_emRoomKind kind = g_emRoomKind.None) {
            List<int> special_ids = new List<int>();
            foreach (var kvp in FengshuiSpecials) {
                if (kvp.Value.Type == type) {
                    if (kind == g_emRoomKind.None || kind == kvp.Value.RoomKind || kvp.Value.RoomKind == g_emRoomKind.None) {
                        special_ids.Add(kvp.Key);
                    }
                }
            }
            if (special_ids.Count == 0) return 0;
            return special_ids[random.RandRange(0, special_ids.Count - 1)];
        }
        /// <summary>
        /// Produces one ID per drawn type, so the list can be shorter than count and can hold 0
        /// entries.
        /// </summary>
        public List<int> RandomFengshuiItemSpecial(DORROTIX.GRandom random, int count, g_emRoomKind kind = g_emRoomKind.None) {
            List<int> special_ids = new List<int>();
            List<string> types = RandomFesnghuiItemSpecialType(random, count);
            foreach (string type in types) {
                special_ids.Add(RandomFengshuiItemSpecialByType(random, type, kind));
            }
            return special_ids;
        }

        /// <summary>
        /// Each row yields 12 keys: mods 0 to 5 for both the M and F columns. An empty cell stores
        /// defcolor. A filled cell must hold at least two '|'-separated HTML colors, and only the
        /// first two are read.
        /// </summary>
        private void InitClothesColor() {
            mapClothesColors.Clear();
            ModsMgr.Instance.LoadTable("Settings/Display/ClothesColor", (tab, flag, filepath) => {
                for (int row = 3; row <= tab.Row; ++row) {
                    for (int i = 0; i <= 5; ++i) {
                        string id = tab.GetValue<string>(row, "ID");
                        string key = id + "_M" + i;
                        string value = tab.GetValue<string>(row, "M" + i);
                        if (string.IsNullOrEmpty(value)) {
                            mapClothesColors[key] = defcolor;
                        } else {
                            Color[] colors = new Color[2];
                            string[] vals = value.Split('|');
                            for (int j = 0; j < 2; ++j) {
                                colors[j] = GameUlt.HtmlString2Color(vals[j]);
                            }
                            mapClothesColors[key] = colors;
                        }

                        key = id + "_F" + i;
                        value = tab.GetValue<string>(row, "F" + i);
                        if (string.IsNullOrEmpty(value)) {
                            mapClothesColors[key] = defcolor;
                        } else {
                            Color[] colors = new Color[2];
                            string[] vals = value.Split('|');
                            for (int j = 0; j < 2; ++j) {
                                colors[j] = GameUlt.HtmlString2Color(vals[j]);
                            }
                            mapClothesColors[key] = colors;
                        }
                    }
                }
            });
            
        }
        /// <summary>
        /// One shared white pair. The same array instance is stored for every empty clothes cell
        /// and returned for every missing key.
        /// </summary>
        private Color[] defcolor = new Color[] { Color.white, Color.white };

        /// <summary>
        /// Every thing previously bound to this key, if its ID still resolves, gets HotKey -1. Then
        /// the key's list is replaced with just this thing.
        /// </summary>
        public void SetHotKey(Thing t, int key) {
            if (HotKeyEx.ContainsKey(key)) {
                List<int> objs = HotKeyEx[key];
                foreach (int id in HotKeyEx[key]) {
                    Thing item = FindThingByID(id);
                    if (item != null) {
                        item.HotKey = -1;
                    }
                }
            }
            HotKeyEx[key] = new List<int>() { t.ID };
            t.HotKey = key;
        }
        /// <summary>
        /// Null entries are skipped. An empty list still replaces the old binding, so passing no
        /// things unbinds the key.
        /// </summary>
        public void SetHotKey(List<Thing> ts, int key) {
            if (HotKeyEx.ContainsKey(key)) {
                var objs = HotKeyEx[key];
                foreach (int id in objs) {
                    Thing item = FindThingByID(id);
                    if (item != null) {
                        item.HotKey = -1;
                    }
                }
            }
            HotKeyEx[key] = new List<int>();
            foreach (Thing t in ts) {
                if (t != null) {
                    HotKeyEx[key].Add(t.ID);
                    t.HotKey = key;
                }
            }
        }

        /// <summary>
        /// Cursor into m_lisThingsWithoutNpc for Step's budgeted sweep. A value of -1 means the
        /// next sweep starts at index 0.
        /// </summary>
        int lastindex = -1;
        /// <summary>
        /// With one bound thing, it is selected, and the camera moves to it only if it was already
        /// selected, so a second press focuses it. With several, every bound thing that resolves,
        /// is not hidden and is AtG goes to SelectNpcs.
        /// </summary>
        public void Jump2HotKey(int key) {
            if (HotKeyEx.ContainsKey(key)) {
                List<int> items = HotKeyEx[key];
                if (items.Count == 0) return;
                if (items.Count == 1) {
                    Thing item = FindThingByID(items[0]);
                    if (item != null && !item.IsHide && item.AtG) {
                        if (item.IsSelected) {
                            MapCamera.Instance.LookKey(item.Key);
                        }
                        UILogicMode_Select.Instance.SelectThing(item);
                    }
                } else {
                    List<Thing> things = new List<Thing>();
                    foreach (int id in items) {
                        Thing t = FindThingByID(id);
                        if (t != null && !t.IsHide && t.AtG) {
                            things.Add(t);
                        }
                    }
                    UILogicMode_Select.Instance.SelectNpcs(things);
                }
            }
        }

        /// <summary>
        /// Builds the same key as InitClothesColor, and any sex other than Female uses "_M". For
        /// example, id 7, Female and mod 2 give "7_F2". An unknown key returns defcolor.
        /// </summary>
        public Color[] GetClothesColor (int id, g_emNpcSex sex, int mod) {
            string key = id + (sex == g_emNpcSex.Female ? "_F" : "_M") + mod;
            Color[] clothesColor = sys_null;
            if (!mapClothesColors.TryGetValue(key, out clothesColor)) {
                return defcolor;
            }
            return clothesColor;
        }

        /// <summary>
        /// Reads the file directly through GFileUtil instead of ModsMgr.LoadTable. Rows with an ID
        /// of 0 or less are skipped, and missing mod columns default to 0.
        /// </summary>
        private void InitClothesMod() {
            mapClothesMod.Clear();
            string file = GFileUtil.LocateFile("Settings/Display/ClothesMod.txt");
            string content = GFileUtil.ReadTXT(file.Replace("\\", "/"));
            KTabObject tab = KTabReader.OpenString(content, Encoding.UTF8);
            for (int row = 3; row <= tab.Row; ++row) {
                int id = tab.GetValue<int>(row, "ID", 0);
                if (id <= 0) {
                    continue;
                }
                mapClothesMod[id] = new int [] {
                    tab.GetValue<int>(row, "MMod", 0),
                    tab.GetValue<int>(row, "FMod", 0),
                };
            }
        }

        /// <summary>
        /// The name is prefix + mid + suffix. The prefix row is 1 unless the item has an element
        /// kind, in which case there is an 80% chance of row ElementKind + 1; for example,
        /// ElementKind 2 gives row 3. The prefix and mid draws use a lower index bound of 1, while
        /// the suffix draw starts at 0.
        /// </summary>
        public string RandomFabaoName(ItemThing item, g_emPrestigeRank? rank = null) {
            if (FabaoPrefix == null) {
                FabaoPrefix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/FabaoName/Prefix.txt", Encoding.UTF8);
            }
            int kind = 1;
            if (item.ElementKind != 0 && World.RandomRate(0.8f)) {
                kind = (int)item.ElementKind + 1;
            }
            string[] vals = FabaoPrefix.GetValue<string>(kind, 1).Split(',');
            string prefix = vals[World.RandomRange(1, vals.Length)];
            if (FabaoMid == null) {
                FabaoMid = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/FabaoName/Mid.txt", Encoding.UTF8);
            }
            // The mid row is random unless rank is given. Then the first test that matches
            // decides: None gives row 1, at least Rank11 gives row 2, and at most Rank21 gives row
            // 3.
            kind = World.RandomRange(1, 4);
            if (rank != null) {
                if (rank == g_emPrestigeRank.None) {
                    kind = 1;
                } else if (rank >= g_emPrestigeRank.Rank11) {
                    kind = 2;
                } else if (rank <= g_emPrestigeRank.Rank21) {
                    kind = 3;
                }
            }
            vals = FabaoMid.GetValue<string>(kind, 1).Split(',');
            string mid = vals[World.RandomRange(1, vals.Length)];
            // Clears the middle part when it equals the prefix, so the same word is not used
            // twice.
            if (mid == prefix) {
                mid = string.Empty;
            }
            vals = item.def.Item.FabaoSuffix.Split(',');
            string suffix = vals[World.RandomRange(0, vals.Length)];
            return prefix + mid + suffix;
        }

        /// <summary>
        /// An unknown ID returns mod 0.
        /// </summary>
        public int GetClothesModIndex(int id, g_emNpcSex sex) {
            int[] mods = null;
            if (!mapClothesMod.TryGetValue(id, out mods)) {
                return 0;
            }
            return mods[sex == g_emNpcSex.Male ? 0 : 1];
        }

        /// <summary>
        /// Buildings are fetched through GetDef so that inherited Produces lists count. Defs whose
        /// names end in "Base" are skipped. Each building name is listed once per lable, even if it
        /// produces several items with that lable.
        /// </summary>
        private void InitItemProduce() {
            ProduceFrom.Clear();
            var buildings = s_mapThingDefs[(int)g_emThingType.Building];
            foreach (var kvp in buildings) {
                ThingDef def = GetDef(g_emThingType.Building, kvp.Key);
                if (def.Building.Produces == null || def.Building.Produces.Count == 0 || def.Name.EndsWith("Base")) continue;
                foreach (var produces in def.Building.Produces) {
                    ThingDef item = GetDef(g_emThingType.Item, produces.ThingDef);
                    g_emItemLable lable = item.Item.Lable;
                    List<string> names = null;
                    if (!ProduceFrom.TryGetValue(lable, out names)) {
                        names = new List<string>();
                        ProduceFrom[lable] = names;
                    }
                    if (!names.Contains(def.ThingName)) {
                        names.Add(def.ThingName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no building produces an item with that lable.
        /// </summary>
        public List<string> GetItemFrom(g_emItemLable name) {
            List<string> pros = null;
            ProduceFrom.TryGetValue(name, out pros);
            return pros;
        }

        /// <summary>
        /// Items with no Item section are logged and skipped. NotRandom 1 excludes an item
        /// outright, and NotRandom 2 lets it in only if the game mode is Build at the time Init
        /// runs. An item can appear in both maps.
        /// </summary>
        private void InitItemLableMap() {
            mapLable2StuffItemName.Clear();
            mapLable2ItemName.Clear();
            var items = s_mapThingDefs[(int)g_emThingType.Item];
            foreach (var kvp in items) {
                ThingDef def = GetDef(g_emThingType.Item, kvp.Key);
                if (def.Item == null) {
                    KLog.Err("def.Item == null " + kvp.Key);
                    continue;
                }
                if (def.Item.NotRandom == 1) continue;
                if (def.Item.NotRandom == 2) {
                    if (GameWatch.Instance.Mode != g_emGameMode.Build) continue;
                }
                if (def.Item != null && !def.Name.EndsWith("Base")) {
                    // Equipment enters the random-item pool only if it can be made (BeMade is
                    // set). Non-equipment items always enter unless one of the exclusions above
                    // applies.
                    if (def.Item.Kind != g_emItemKind.Equipment || def.Item.BeMade != null) {
                        List<string> names = null;
                        if (!mapLable2ItemName.TryGetValue(def.Item.Lable, out names)) {
                            names = new List<string>();
                            mapLable2ItemName[def.Item.Lable] = names;
                        }
                        if (!names.Contains(def.Name)) {
                            names.Add(def.Name);
                        }
                    }

                    if (def.Item.BeMaterial != null) {
                        List<string> names = null;
                        if (!mapLable2StuffItemName.TryGetValue(def.Item.Lable, out names)) {
                            names = new List<string>();
                            mapLable2StuffItemName[def.Item.Lable] = names;
                        }
                        if (!names.Contains(def.Name)) {
                            names.Add(def.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty file leaves the map empty. Any exception, including one from Add on a duplicate
        /// Name, is logged and stops the loop, and the entries added before the failure are kept.
        /// </summary>
        private void LoadPhysicalLables() {
            mapPhysicalLables.Clear();
            try {
                string lablecontent = GFileUtil.ReadTXT(GFileUtil.LocateFile("Settings/World/ItemPhysicalLable.xml"));
                if (lablecontent.Length == 0) {
                    return;
                }
                XmlSerializer xm = new XmlSerializer(typeof(PhysicalLableDefs));
                PhysicalLableDefs defs = (PhysicalLableDefs)xm.Deserialize(new StringReader(lablecontent));
                foreach (PhysicalLableDef labledef in defs.Lables) {
                    mapPhysicalLables.Add(labledef.Name, labledef);
                }
            } catch (Exception e) {
                KLog.Err("LoadPhysicalLables Error！\n" + e);
            }
        }

        /// <summary>
        /// With the default range of 0 to 12, the pick is uniform. Otherwise the walk starts at a
        /// random element and wraps around, returning the first name whose Rate lies in [minr,
        /// maxr]. If none fits, it falls back to a uniform pick that ignores rate.
        /// </summary>
        public string RandomItemDefname(g_emItemLable lable, int minr = 0, int maxr = 12) {
            List<string> names = null;
            if (!mapLable2ItemName.TryGetValue(lable, out names)) {
                return null;
            }
            if (minr <= 0 && maxr >= 12) {
                return names[World.RandomRange(0, names.Count)];
            } else {
                var enumerator = names.GetEnumerator();
                // The enumerator is advanced randomstart times, so Current becomes element
                // randomstart - 1. For example, with names A (rate 3), B (rate 8) and C (rate 5),
                // a range of 4 to 6 and randomstart 2, B fails and C is returned.
                int randomstart = World.RandomRange(1, names.Count + 1);
                for (int i = 0; i < randomstart; ++i) {
                    enumerator.MoveNext();
                }
                for (int i = 0; i < names.Count; ++i) {
                    ThingDef def = GetDef(g_emThingType.Item, enumerator.Current);
                    if (def.Rate <= maxr && def.Rate >= minr) {
                        return enumerator.Current;
                    } else {
                        // At the end of the list, a fresh enumerator moved once points at the
                        // first element again, so the walk checks each name exactly once.
                        if (enumerator.MoveNext() == false) {
                            enumerator = names.GetEnumerator();
                            enumerator.MoveNext();
                        }
                    }
                }
                return names[World.RandomRange(0, names.Count)];
            }
        }

        /// <summary>
        /// Uses the same wrap-around walk as RandomItemDefname but filters by season. Summer needs
        /// TemperatureMaxAdd &gt;= 2, Winter needs TemperatureMinAdd &lt;= -4, and any other season
        /// needs MaxAdd &lt; 4 and MinAdd &gt; -6. For example, MaxAdd 3 and MinAdd -2 qualify for
        /// Summer and the other seasons but not Winter. Every name must have an Equip section.
        /// </summary>
        public string RandomClothDefname(g_emItemLable lable, g_emSeason sesson) {
            List<string> names = null;
            if (!mapLable2ItemName.TryGetValue(lable, out names)) {
                return null;
            } else {
                var enumerator = names.GetEnumerator();
                int randomstart = World.RandomRange(1, names.Count + 1);
                for (int i = 0; i < randomstart; ++i) {
                    enumerator.MoveNext();
                }
                for (int i = 0; i < names.Count; ++i) {
                    string name = enumerator.Current;
                    ThingDef def = GetDef(g_emThingType.Item, name);
                    if (sesson == g_emSeason.Summer) {
                        if (def.Item.Equip.TemperatureMaxAdd >= 2) {
                            return name;
                        }
                    } else if (sesson == g_emSeason.Winter) {
                        if (def.Item.Equip.TemperatureMinAdd <= -4) {
                            return name;
                        }
                    } else {
                        if (def.Item.Equip.TemperatureMaxAdd < 4 && def.Item.Equip.TemperatureMinAdd > -6) {
                            return name;
                        }
                    }
                    
                    if (enumerator.MoveNext() == false) {
                        enumerator = names.GetEnumerator();
                        enumerator.MoveNext();
                    }
                }
                // Unlike the other random pickers, this one returns null instead of falling back
                // when no name fits the season.
                return null;
            }
        }

        /// <summary>
        /// Collects every stuff item for each StuffCategories lable of the building. Categories
        /// with no stuff items are skipped. The def must have a Building.BeMade section.
        /// </summary>
        public List<ThingDef> GetBuildingAllStuff(string defname) {
            List<ThingDef> defs = new List<ThingDef>();
            ThingDef def = GetDef(g_emThingType.Building, defname);

            if (def.Building.BeMade.StuffCategories != null) {
                foreach (var stuff in def.Building.BeMade.StuffCategories) {
                    List<string> names = null;
                    if (!mapLable2StuffItemName.TryGetValue(stuff.name, out names)) {
                        continue;
                    }
                    foreach (string name in names) {
                        defs.Add(GetDef(g_emThingType.Item, name));
                    }
                }
            }

            return defs;
        }
        /// <summary>
        /// The same rate-filtered, wrap-around pick as RandomItemDefname, but over the stuff-item
        /// map.
        /// </summary>
        public string RandomStuffItemDefname(g_emItemLable lable, int minrate = 0, int maxrate = 12) {
            List<string> names = null;
            if (!mapLable2StuffItemName.TryGetValue(lable, out names)) {
                return null;
            }
            if (maxrate >= 12 && minrate <= 0) {
                return names[World.RandomRange(0, names.Count)];
            } else {
                var enumerator = names.GetEnumerator();
                int randomstart = World.RandomRange(1, names.Count + 1);
                for (int i = 0; i < randomstart; ++i) {
                    enumerator.MoveNext();
                }
                for (int i = 0; i < names.Count; ++i) {
                    ThingDef def = GetDef(g_emThingType.Item, enumerator.Current);
                    if (def.Rate <= maxrate && def.Rate >= minrate) {
                        return enumerator.Current;
                    } else {
                        if (enumerator.MoveNext() == false) {
                            enumerator = names.GetEnumerator();
                            enumerator.MoveNext();
                        }
                    }
                }
                return names[World.RandomRange(0, names.Count)];
            }
        }


        /// <summary>
        /// A missing name is logged and null is returned.
        /// </summary>
        public PhysicalLableDef GetPhysicalLable(string name) {
            PhysicalLableDef def = null;
            if (!mapPhysicalLables.TryGetValue(name, out def)) {
                KLog.Err("GetPhysicalLable Error！ " + name);
            }
            return def;
        }

        /// <summary>
        /// HotKeyEx, mapNormalWeapon, LingPlants and YaoShous are handed over by reference, not
        /// copied. Each thing list is cast to its concrete class in the foreach, so a thing of
        /// another class in a list would throw InvalidCastException.
        /// </summary>
        public SL_Things GetSaveData() {
            SL_Things tdata = new SL_Things();
            tdata.HotKeyEx = HotKeyEx;
            tdata.NormalWeapons = mapNormalWeapon;
            List<Thing> items = GetThingList(g_emThingType.Item);
            if (items != null) {
                foreach (ItemThing item in items) {
                    // Only items that are valid and have a positive count are saved.
                    if (item.Count > 0 && item.IsValid) {
                        tdata.Things.Add(item);
                    }
                }
            }
            List<Thing> plants = GetThingList(g_emThingType.Plant);
            if (plants != null) {
                foreach (PlantThing plant in plants) {
                    if (!plant.IsValid) {
                        continue;
                    }
                    // Because && binds tighter than ||, the not-in-dark test applies only to
                    // selectable or glowing plants. A locked plant, a plant in a space, or a plant
                    // with a command is saved in full regardless.
                    if ((plant.IsSelectAble || plant.GlowPlant) &&
                        !World.Instance.map.IsInDark(plant.Key) ||
                        plant.Lock.LockCount > 0 ||
                        plant.CMDLock.LockCount > 0 ||
                        plant.m_SpaceID != 0 ||
                        CommandMgr.Instance.ThingHaveCommand(plant)) {
                        tdata.Things.Add(plant);
                    } else {
                        // Other plants are saved only as def name plus position, with visible and
                        // hidden ones kept in separate lists. AfterLoad recreates them with new
                        // IDs and rolled growth.
                        if (!plant.IsHide) {
                            List<int> poss = null;
                            if (!tdata.SmallPlants.TryGetValue(plant.def.Name, out poss)) {
                                tdata.SmallPlants[plant.def.Name] = new List<int>();
                            }
                            tdata.SmallPlants[plant.def.Name].Add(plant.Key);
                        } else {
                            List<int> poss = null;
                            if (!tdata.SmallHides.TryGetValue(plant.def.Name, out poss)) {
                                tdata.SmallHides[plant.def.Name] = new List<int>();
                            }
                            tdata.SmallHides[plant.def.Name].Add(plant.Key);
                        }
                    }
                }
            }
            // Space and CMD things are saved without any filter.
            List<Thing> space = GetThingList(g_emThingType.Space);
            if (space != null) {
                tdata.Things.AddRange(space);
            }
            
            List<Thing> buildings = GetThingList(g_emThingType.Building);
            if (buildings != null) {
                foreach (BuildingThing building in buildings) {
                    // Buildings are kept if AtG or still waiting for materials.
                    if (building.AtG || building.BuildingState == g_emBuildingState.WaitMats) {
                        tdata.Things.Add(building);
                    }
                }
            }

            List<Thing> cmds = GetThingList(g_emThingType.CMD);
            if (cmds != null) {
                tdata.Things.AddRange(cmds);
            }

            foreach (Npc npc in NpcList) {
                tdata.Things.Add(npc);
            }
            tdata.MID = mid;
            tdata.LingPlants = m_mapLingPlant;
            tdata.YaoShous = m_hsYaoShou;

            return tdata;
        }

        /// <summary>
        /// Things from Item through Building in enum order are dropped if their def failed to load.
        /// AddThing keeps saved IDs because they are nonzero, and mid is then restored from the
        /// save.
        /// </summary>
        public void LoadSaveData(SL_Things tdata) {
            loaddata = tdata;
            foreach (Thing t in tdata.Things) {
                if (t.ThingType >= g_emThingType.Item && t.ThingType <= g_emThingType.Building) {
                    if (t.def == null) {
                        continue;
                    }
                }

                AddThing(t);
            }
            // A null HotKeyEx becomes an empty map. NormalWeapons is taken as is.
            HotKeyEx = tdata.HotKeyEx;
            if (HotKeyEx == null) {
                HotKeyEx = new Dictionary<int, List<int>>();
            }
            mapNormalWeapon = tdata.NormalWeapons;
            mid = tdata.MID;
            m_mapLingPlant = tdata.LingPlants ?? new Dictionary<string, List<int>>();
            m_hsYaoShou = tdata.YaoShous ?? new HashSet<int>();
            // Drops recorded IDs that did not load. Plants restored later from SmallPlants get new
            // IDs, so only IDs already registered at this point survive.
            foreach (var kvp in m_mapLingPlant) {
                CheckRemove(kvp.Value);
            }
            CheckRemove(m_hsYaoShou);
        }

        /// <summary>
        /// Works on both List and HashSet through ICollection. It collects first and removes
        /// afterwards because changing a collection while enumerating it throws.
        /// </summary>
        private void CheckRemove(ICollection<int> list) {
            if (list == null) return;
            if (list.Count == 0) return;
            List<int> temp = new List<int>();
            foreach (int id in list) {
                if (m_mapThingbyID.ContainsKey(id)) {
                    continue;
                }
                temp.Add(id);
            }
            foreach (int id in temp) {
                list.Remove(id);
            }
        }

        /// <summary>
        /// Requires LoadSaveData to have run first, since loaddata is read and then cleared. A
        /// second call without a new load would dereference null.
        /// </summary>
        public void AfterLoad() {
            foreach (var kvp in m_mapThings) {
                foreach (var t in kvp.Value) {
                    // An item above MaxStack is cut back to the larger of MaxStack and its locked
                    // count. For example, MaxStack 50, Count 80 and LockCount 60 give 60. Its
                    // Carry command is then recreated, and any exception is swallowed.
                    if (t.ThingType == g_emThingType.Item && t.Count > t.def.MaxStack) {
                        int im = Mathf.Max(t.def.MaxStack, t.Lock.LockCount);
                        try {
                            t.ChangeCount(im, false);
                            t.RemoveCommand("Carry", false);
                            t.AddCommandIfNotExist("Carry");
                        } catch (Exception) {
                        }
                    }
                    // Precedence groups this as (valid, placed and AtG), or a building waiting for
                    // materials, or any Npc, or any Item. Other things skip their AfterLoad.
                    if (t.IsValid && t.Key != 0 && t.AtG || t.ThingType == g_emThingType.Building && (t as BuildingThing).BuildingState == g_emBuildingState.WaitMats || t.ThingType == g_emThingType.Npc || t.ThingType == g_emThingType.Item) {
                        t.AfterLoad();
                    }
                }
            }
            Map map = World.Instance.map;
            foreach (var kvp in loaddata.SmallPlants) {
                string name = kvp.Key;
                foreach (var pos in kvp.Value) {
                    int pos1 = pos;
                    PlantThing t = Instance.AddPlantThing(pos1, name, map);
                    float fertility = map.GetFertility(pos1);
                    float ling = map.GetLing(pos1);
                    // Growth is a random value between 10 * fertility and 100, capped at 100 +
                    // ling / 5. For example, fertility 3 and ling 50 give a random value from 30
                    // to 100, since the cap of 110 does not bind.
                    t.GrowProgress = Mathf.Min(100 + ling / 5, UnityEngine.Random.Range(10 * fertility, 100f));
                    if (t.GrowProgress == 100) {
                        t.HarvestProgress = UnityEngine.Random.Range(50f, 100f);
                    }
                    if (t.def.Harvest.HarvestItems != null && t.def.Harvest.HarvestItems.Count > 0) {
                        // For harvestable plants, the chance of becoming fully grown and ready
                        // rises with growth. At GrowProgress 60 it is about 40 out of 140, roughly
                        // 29%.
                        if (UnityEngine.Random.Range(t.GrowProgress, 200) > 100) {
                            t.GrowProgress = 100;
                            t.HarvestProgress = 100;
                        }
                    }
                    // Only plants with a glow texture on a cell that is not walkable can glow:
                    // HighPlant at 5%, or LowPlant on "LingSoil" terrain at 10%. A glowing plant
                    // also gets 100 ling.
                    if (!string.IsNullOrEmpty(t.def.Plant.GlowTexPath) && !map.CheckGridWalkAble(pos1, true)) {
                        if (t.def.Plant.Kind == g_emPlantKind.HighPlant && World.RandomRate(0.05f)) {
                            t.GlowPlant = true;
                            t.AddLing(100);
                        }
                        if (t.def.Plant.Kind == g_emPlantKind.LowPlant && map.Terrain.GetTerrain(pos1).Name == "LingSoil" && World.RandomRate(0.1f)) {
                            t.GlowPlant = true;
                            t.AddLing(100);
                        }
                    }
                    t.AfterLoad();
                }
            }

            // SmallHides may be absent in a save, so it is null-checked. Each entry is recreated
            // and then hidden through WitherHide.
            if (loaddata.SmallHides != null) {
                foreach (var kvp in loaddata.SmallHides) {
                    string name = kvp.Key;
                    foreach (var pos in kvp.Value) {
                        int pos1 = pos;
                        var t = Instance.AddPlantThing(pos1, name, map);
                        t.WitherHide();
                    }
                }
            }

            // Writes each saved hotkey back onto every thing whose ID still resolves.
            foreach (var kvp in HotKeyEx) {
                foreach (int id in kvp.Value) {
                    Thing t = FindThingByID(id);
                    if (t != null) {
                        t.HotKey = kvp.Key;
                    }
                }
            }
            loaddata = null;
        }


        /// <summary>
        /// Creates one unplaced item per def name on first request, flags it IsNormalWeapon, and
        /// records its ID so the same item is reused and saved. The result is null if that ID no
        /// longer resolves or is not an ItemThing.
        /// </summary>
        public ItemThing GetNormalWeapon(string name) {
            int id = 0;
            if (!mapNormalWeapon.TryGetValue(name, out id)) {
                ItemThing newitem = AddItemThing(0, name, World.Instance.map, 1);
                id = newitem.ID;
                newitem.IsNormalWeapon = true;
                mapNormalWeapon[name] = id;
            }
            return FindThingByID(id) as ItemThing;
        }

        /// <summary>
        /// A null stuff is passed on as the name "None".
        /// </summary>
        public string GetSpecialRandomName(ThingDef item, ThingDef stuff) {
            return m_cSpecialNames.GetRandomName(item.Name, stuff != null ? stuff.Name : "None");
        }
        public ArtItemDef.ArtItemData RandomArtData(string name) {
            return m_cArtItems.RandomData(name);
        }
        public ArtItemDef.ArtItemData GetArtData(string name, int index) {
            return m_cArtItems.GetData(name, index);
        }
        public string GetSpecialNameDesc(string name) {
            return m_cSpecialNames.GetDesc(name);
        }

        /// <summary>
        /// Returns null for ids of 0 or less without touching the map, and null for unknown ids.
        /// </summary>
        public Thing FindThingByID(int id) {
            if (id <= 0) {
                return null;
            }
            Thing t = null;
            m_mapThingbyID.TryGetValue(id, out t);
            return t;
        }
        #region 起死回生
        /// <summary>
        /// Returns 0 both when the def name was never recorded and when its list is null.
        /// </summary>
        public int FindLingPlantCount (string defName) {
            if (!m_mapLingPlant.ContainsKey(defName)) {
                return 0;
            }
            List<int> lingPlants = m_mapLingPlant[defName];
            if (lingPlants == null) {
                return 0;
            }
            return lingPlants.Count;
        }
        /// <summary>
        /// Creates the def name's list on first use and ignores repeated IDs. This method does not
        /// check bLingPlant.
        /// </summary>
        public void RecordLingPlant (PlantThing plant) {
            string defname = plant.def.Name;
            int id = plant.ID;
            List<int> plants = null;
            if (!m_mapLingPlant.TryGetValue(defname, out plants)) {
                plants = new List<int>();
                m_mapLingPlant[defname] = plants;
            }
            if (plants.Contains(id)) {
                return;
            }
            plants.Add(id);
        }
        /// <summary>
        /// Does nothing for plants that are not ling plants. Otherwise it asserts that the def
        /// name's list exists before removing the ID.
        /// </summary>
        public void RemoveLingPlant (PlantThing plant) {
            if (!plant.bLingPlant) {
                return;
            }
            string defname = plant.def.Name;
            int id = plant.ID;
            GException.G_Assert(m_mapLingPlant.ContainsKey(defname));
            m_mapLingPlant[defname].Remove(id);
        }
        #endregion

        #region 修士妖兽
        public int GetYaoShouCount () {
            return m_hsYaoShou.Count;
        }
        /// <summary>
        /// Only elite enemies are tracked, and the HashSet ignores duplicates.
        /// </summary>
        public void RecordYaoShou (Npc npc) {
            if (!npc.IsEliteEnemy) {
                return;
            }
            m_hsYaoShou.Add(npc.ID);
        }
        public void RemoveYaoShou (Npc npc) {
            if (!npc.IsEliteEnemy) {
                return;
            }
            m_hsYaoShou.Remove(npc.ID);
        }
        #endregion

        /// <summary>
        /// The fallback is the Lost* def for Item, Building and Plant, and null for other types. An
        /// empty name returns the fallback silently, while an unknown type or name is logged first.
        /// </summary>
        public ThingDef GetDef (g_emThingType type, string name) {
            ThingDef def = null;
            if (type == g_emThingType.Item) {
                def = LostItemDef;
            } else if (type == g_emThingType.Building) {
                def = LostBuilingdingDef;
            } else if (type == g_emThingType.Plant) {
                def = LostPlantDef;
            }
            if (string.IsNullOrEmpty(name)) {
                return def;
            }
            Dictionary<string, ThingDef> defs = null;
            if (!s_mapThingDefs.TryGetValue((int)type, out defs)) {
                KLog.Err("cant find def:" + name);
                return def;
            }
            if (!defs.TryGetValue(name, out ThingDef found)) {
                KLog.Err("cant find def:" + name);
                return def;
            }
            def = found;
            // On the first lookup, the parent is resolved recursively and merged in, or
            // ThingDef._Base is used when there is no Parent. For example, X with Parent Y first
            // resolves Y against _Base, and then X inherits from Y. The result of
            // GameUlt.InheritClass is what gets marked _Init and returned.
            if (!def._Init) {
                ThingDef parent = ThingDef._Base;
                if (!string.IsNullOrEmpty(def.Parent)) {
                    parent = GetDef(type, def.Parent);
                }
                def = GameUlt.InheritClass(def, parent);
                def._Init = true;

                if (def.Item != null && def.Item.Lable == g_emItemLable.None) {
                    def.Item.Lable = g_emItemLable.Other;
                }
                if (def.NoElementKind > 0) {
                    def.ElementKind = g_emElementKind.None;
                }
            }
            return def;
        }

        /// <summary>
        /// Only Wisdom races are equipped. makerichdata supplies the min and max rate from slots 2
        /// and 3, and the range for each RandomItem's fourth argument from slots 0 and 1. A
        /// reincarnated npc's ClothesStuff name is passed only to the clothes and trousers rolls.
        /// </summary>
        public void EquptNpc(Npc npc, int glevel, g_emNpcRichLable lable, bool justneed = false, bool vip = false, int morelearn = 0, float goldadd = 0f) {
            if (npc.Race.RaceType != g_emNpcRaceType.Wisdom) {
                return;
            }
            float[] makerichdata = GameDefine.mapNpcMakeRichData[lable];

            int min = (int)makerichdata[2];
            int max = (int)makerichdata[3];
            string name = null;
            if (npc.Reaincarnate > 0) {
                ReincarnateData reincarnateDataByID = NpcMgr.Instance.GetReincarnateDataByID(npc.Reaincarnate);
                if (reincarnateDataByID != null) {
                    name = reincarnateDataByID.ClothesStuff;
                }
            }
            // Females always get clothes and males get them 80% of the time. Trousers are always
            // rolled.
            if (npc.Sex == g_emNpcSex.Female || World.RandomRate(0.8f)) {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Clothes, min, max, World.RandomRange(makerichdata[0], makerichdata[1]), npc.world.Weather.GetSeason(), name));
            }
            npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Trousers, min, max, World.RandomRange(makerichdata[0], makerichdata[1]), npc.world.Weather.GetSeason(), name));
            // Poor or poorer npcs get a weapon half the time, and others always get one. justneed
            // skips the weapon, the 0.1% fabao and the 10% tool.
            float weaponrate = 1.0f;
            if (lable <= g_emNpcRichLable.Poor) {
                weaponrate = 0.5f;
            }
            if (!justneed && World.RandomRate(weaponrate)) {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Weapon, min, max, World.RandomRange(makerichdata[0], makerichdata[1]), g_emSeason.None, null));
            }
            if (!justneed && World.RandomRate(0.001f)) {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.TreasureFabao, min, max, World.RandomRange(makerichdata[0], makerichdata[1]), g_emSeason.None, null));
            }
            if (!justneed && lable > g_emNpcRichLable.Poor && World.RandomRate(0.1f)) {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Tool, 0, 5, 0, g_emSeason.None, null));
            }
            // && binds first, so vip always adds a Fu even with justneed. Otherwise a
            // richer-than-Poor npc has a 1% chance.
            if (vip || !justneed && lable > g_emNpcRichLable.Poor && World.RandomRate(0.01f)) {
                npc.EquipItem(ItemRandomMachine.RandomFu());
            }
            // Cultivation setup runs only when justneed is false and glevel is positive. The npc
            // becomes a disciple of a random gong at the stage mapped from glevel.
            if (!justneed && glevel > 0) {
                string name2 = PracticeMgr.Instance.RandomGong();
                GongDef roomDef = PracticeMgr.Instance.GetGongDef(name2);
                npc.PropertyMgr.Practice.Up2Disciple(roomDef.Name, roomDef.GetLogic2Stage(glevel));
                if (npc.PropertyMgr.Practice.NextNeck != null) {
                    GongStage cur = npc.PropertyMgr.Practice.CurStage;
                    // Adds random practice up to 10 below the next bottleneck point. For example,
                    // a stage Value of 200 with Location 0.5 gives val 100 and a random amount
                    // from 0 to 90.
                    float val = cur.Value * npc.PropertyMgr.Practice.NextNeck.Location;
                    if (val > 0) {
                        npc.PropertyMgr.Practice.AddPractice(World.RandomRange(0, val - 10));
                    }
                }
                npc.PropertyMgr.Practice.RefushAfterBeRobBody(false);
                npc.PropertyMgr.Practice.RandomTree(true);  
                // Each extra gong is drawn from the candidate list with the main gong removed, and
                // each pick is removed too, so morelearn must not exceed the number of remaining
                // names.
                if (morelearn > 0) {
                    List<string> names = PracticeMgr.Instance.GetAllCanRandomGongName();
                    names.Remove(roomDef.Name);
                    for (int i = 0; i < morelearn; ++i) {
                        string name3 = names[World.RandomRange(0, names.Count)];
                        npc.PropertyMgr.Practice.RandomTree(false, name3);
                        names.Remove(name3);
                    }
                }
                
                // Only npcs at Dan2 or above with no gold get gold. After a first roll of 1000 to
                // 20000, another roll is added with chance min(0.9, vip ? 0.8 : 0.4 + goldadd), so
                // at 0.4 there are about 0.67 extra rolls on average.
                if (npc.PropertyMgr.Practice.GoldLevel <= 0 && npc.PropertyMgr.Practice.GongStateLevel >= g_emGongStageLevel.Dan2) {
                    int goldcount = World.RandomRange(1000, 20000);
                    while (World.RandomRate(Mathf.Min(0.9f, vip ? 0.8f : 0.4f + goldadd))) {
                        goldcount += World.RandomRange(1000, 20000);
                    }
                    npc.PropertyMgr.Practice.MakeGold(goldcount);
                    npc.PropertyMgr.Practice.AccumulativeLing = npc.PropertyMgr.Practice.GetMaxAccumulativeLing();
                }
                // Npcs below Dan2 start with 10% to 100% of their maximum AccumulativeLing.
                // Gold-holders at Dan2 or above keep theirs unchanged.
                if (npc.PropertyMgr.Practice.GongStateLevel < g_emGongStageLevel.Dan2) {
                    npc.PropertyMgr.Practice.AccumulativeLing = World.RandomRange(0.1f, 1) * npc.PropertyMgr.Practice.GetMaxAccumulativeLing();
                }
                // Ling is filled to 75% to 100% of MaxLing, scaled by the current driver's
                // FightDifficultCoefficient.
                npc.AddLing((npc.MaxLing * World.RandomRange(0.75f, 1) * GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient));
                if (vip || World.RandomRate(0.3f)) {
                    ItemThing esotericaItem = Instance.AddEsotericaItem(0, glevel, World.Instance.map);
                    npc.EquipItem(esotericaItem);
                }
                if (vip || World.RandomRate(0.2f)) {
                    npc.EquipItem(ItemRandomMachine.RandomFu());
                }
                // The fight fabao's rate is drawn between 1 and glevel, and its ling is filled to
                // the maximum.
                ItemThing fabao2 = ItemRandomMachine.RandomItem(g_emItemLable.FightFabao, 1, glevel, 0, g_emSeason.None, null);
                if (fabao2 != null) {
                    npc.EquipItem(fabao2);
                    fabao2.AddLing(fabao2.MaxLing);
                }
            }
        }

        /// <summary>
        /// Builds a random npc of the race and school, then equips it as a non-vip with
        /// cultivation.
        /// </summary>
        public Npc CallNpc (string race, g_emNpcRichLable lable, int glevel, int morelearn = 0, float goldadd = 0f, int school = 0) {
            Npc npc = NpcRandomMechine.RandomNpc(race, school: school);
            EquptNpc(npc, glevel, lable, false, false, morelearn, goldadd);
            return npc;
        }

        /// <summary>
        /// A thing with ID 0 gets the current mid and mid advances, so the first thing gets 1. The
        /// factories call this before Init, when thing.def may still be null, so the def argument
        /// decides which step list a non-npc joins.
        /// </summary>
        public void AddThing(Thing thing, ThingDef def = null) {
            if (thing.ID == 0) {
                thing.ID = mid++;
            }
            if (!m_bIsSteping) {
                if (!m_mapThings.ContainsKey((int)thing.ThingType)) {
                    m_mapThings[(int)thing.ThingType] = new List<Thing>();
                }
                m_mapThings[(int)thing.ThingType].Add(thing);

                if (thing.ThingType != g_emThingType.Npc) {
                    def = thing.def ?? def;
                    if (def != null && def.FrameStep > 0) {
                        m_lisThingsWithoutNpcFrame.Add(thing);
                    } else {
                        m_lisThingsWithoutNpc.Add(thing);
                    }
                } else {
                    NpcList.Add(thing as Npc);
                }

                m_mapThingbyID[thing.ID] = thing;
            } else {
                m_mapThingbyID[thing.ID] = thing;
                delayList.Add(thing);
            }
        }

        /// <summary>
        /// Does not unregister the thing. The lists are pruned in Step, and only for things that
        /// report invalid and have no command.
        /// </summary>
        public void RemoveThing(Thing t, bool removecmd = false, bool npcdestroy = false) {
            if (t == null) {
                return;
            }
            if (removecmd) {
                CommandMgr.Instance.RemoveCommandByThing(t);
            }
            t.Destroy(npcdestroy);
        }


        /// <summary>
        /// Clears the given npc from the relation data of every npc that has relation data.
        /// </summary>
        public void CleanNpcMask (Npc npc) {
            foreach (Npc temp in NpcList) {
                if (temp.PropertyMgr.RelationData != null) {
                    temp.PropertyMgr.RelationData.CleanNpcMask(npc);
                }
            }
        }

        /// <summary>
        /// The factories share one order: construct, resolve the def, register with AddThing, call
        /// Init, and then place on the map.
        /// </summary>
        public SpaceThing AddSpaceThing(int key, string name, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            var t = new SpaceThing(map, g_emThingType.Space);
            var def = GetDef(g_emThingType.Space, name);
            AddThing(t, def);
            t.Init(def, false);
            t.SetPostion(key, false, true);
            return t;
        }

        /// <summary>
        /// CMD things always use the def "CMDThing".
        /// </summary>
        public SpaceThing AddCMDThing(int key, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            var t = new SpaceThing(map, g_emThingType.CMD);
            var def = GetDef(g_emThingType.CMD, "CMDThing");
            AddThing(t, def);
            t.Init(def, false);
            t.SetPostion(key, false, true);
            return t;
        }

        /// <summary>
        /// Camp, an optional pending move and the ruined state are all set before SetPostion places
        /// the building.
        /// </summary>
        public BuildingThing AddBuildingThing(int key, string name, Map map, string stuff = null, g_emThingDir dir = g_emThingDir.Down, g_emFightCamp camp = g_emFightCamp.None, BuildingThing move = null, bool ruins = false) {
            if (map == null) {
                map = World.Instance.map;
            }
            var t = new BuildingThing(map, stuff, dir);
            var def = GetDef(g_emThingType.Building, name);
            AddThing(t, def);
            t.Init(def, false);
            t.SetCamp(camp);
            if (move != null) {
                t.WaitMoveHere(move);
            }
            if (ruins) {
                t.ChangeState(g_emBuildingState.Destroied);
            }
            t.SetPostion(key, false, true);
            return t;
        }

        /// <summary>
        /// Builds an empty npc from the race's template, initialises race data and a random age,
        /// sex and name, and then lets NpcMgr place it with the given camp.
        /// </summary>
        public Npc AddNpc(string race, int key, Map map, g_emFightCamp camp = g_emFightCamp.None) {
            if (map == null) {
                map = World.Instance.map;
            }
            var racedef = NpcMgr.Instance.GetRaceDef(race);
            Npc npc = AddEmptyNpcThing(racedef.Template);
            npc.InitNpc(racedef, true);
            npc.PropertyMgr.RandomAgeSexAndName(randomname: true);
            return NpcMgr.Instance.AddNpc(npc, key, map, camp);
        }

        /// <summary>
        /// Places the npc only for a nonzero key and returns the same object.
        /// </summary>
        public Npc AddNpcThing (Npc npc, int key, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            if (key != 0) {
                npc.SetPostion(key, false, true);
            }
            return npc;
        }

        /// <summary>
        /// The npc is registered and initialised with no map and no position.
        /// </summary>
        public Npc AddEmptyNpcThing(string name) {
            Npc t = new Npc(null);
            ThingDef def = GetDef(g_emThingType.Npc, name);
            AddThing(t, def);
            t.Init(def, false);
            return t;
        }

        /// <summary>
        /// Rate 0 takes the source item's Rate. MaxHp is 6000 + 600 * rate², and MoveSpeed gets a
        /// modifier of 6 + 2 * rate; rate 5 gives 21000 and 16. A puppet made with rate 0 and no
        /// item gets 6000 and 6.
        /// </summary>
        public Npc AddPuppet(int rate, int key, ItemThing oitem = null) {
            Npc puppet = Instance.AddNpc("Puppet", 0, World.Instance.map, g_emFightCamp.Player);
            if (oitem != null) {
                puppet.InheritDataFromMade(oitem.StuffDef != null ? oitem.StuffDef : oitem.def, 1, 0f);
                if (rate == 0) {
                    rate = oitem.Rate;
                }
            }
            puppet.Rate = rate;
            puppet.PropertyMgr.SetPropertyOverwrite("MaxHp", 6000 + 600 * rate * rate);
            puppet.PropertyMgr.ModifierProperty("MoveSpeed", 6 + rate * 2);
            puppet.SetLight(false, null);
            puppet.RestHp();
            puppet.SetPostion(key, false, true);
            return puppet;
        }

        /// <summary>
        /// Key 0 leaves the item unplaced, as with equipment and shared weapons. It is still
        /// registered and stepped.
        /// </summary>
        public ItemThing AddItemThing(int key, string name, Map map, int count = 1, bool needclick = false) {
            if (map == null) {
                map = World.Instance.map;
            }
            var item = new ItemThing(map, count);
            if (needclick) {
                item.NeedClick = true;
            }
            ThingDef def = GetDef(g_emThingType.Item, name);
            AddThing(item, def);
            item.Init(def, false);
            if (key != 0) {
                item.SetPostion(key, false, true);
            }
            return item;
        }

        /// <summary>
        /// Adds a NeedClean command only when GetWalkableAround returns a positive key.
        /// </summary>
        public void AddDust (int key) {
            key = World.Instance.map.GetWalkableAround(key, 2);
            if (key > 0) {
                CommandMgr.Instance.AddSingleCMD("NeedClean", key);
            }
        }

        /// <summary>
        /// FightFabao uses the def "FightFaBao", and every other kind uses "TreasureFabao". The new
        /// item is unplaced on the source item's map.
        /// </summary>
        public ItemThing AddFaBao(ItemThing oitem,  g_emItemLable kind, float lingfix = 1, float Qualityadd = 0, float godrate = 1.0f) {
            string defname = "TreasureFabao";
            if (kind == g_emItemLable.FightFabao) {
                defname = "FightFaBao";
            }
            ItemThing fabao = AddItemThing(0, defname, oitem.map);
            fabao.InitFabao(oitem, kind, lingfix, Qualityadd, godrate);
            return fabao;
        }

        public ItemThing AddEsotericaItem(int key, int glevel, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            ItemThing esotericaItem = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData esotericaData = EsotericaMgr.Instance.RandomEsoterica(glevel, g_emEsotericaType.None);
            esotericaItem.InitEsoterica(esotericaData);
            return esotericaItem;
        }

        /// <summary>
        /// The rate is set to 12, the top of the 0 to 12 range used by the Random*Defname defaults.
        /// </summary>
        public ItemThing AddEsotericaItemCustomize(int key, Map map, string namePrefix, g_emElementKind elementKind, g_emEsotericaType EsoericaType, float valueCoe = 2, int difficulty = 1, g_emGongStageLevel gongLevel = g_emGongStageLevel.None, string valueDesc = null) {
            if (map == null) {
                map = World.Instance.map;
            }
            ItemThing esotericaItem = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData esotericaData = EsotericaMgr.Instance.RandomEsoterica(namePrefix, elementKind, EsoericaType, valueCoe, difficulty, gongLevel, valueDesc);
            esotericaItem.InitEsoterica(esotericaData);
            esotericaItem.Rate = 12;
            return esotericaItem;
        }

        /// <summary>
        /// The item is created before the lookup. If the ID is unknown, it is handed to RemoveThing
        /// and null is returned, but it stays registered until Step prunes it.
        /// </summary>
        public ItemThing AddEsotericaItemById(int key, string id, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            ItemThing esotericaItem = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData esotericaData = EsotericaMgr.Instance.GetEsoterica(id);
            if (esotericaData == null) {
                RemoveThing(esotericaItem);
                return null;
            }
            esotericaItem.InitEsoterica(esotericaData);
            return esotericaItem;
        }

        /// <summary>
        /// Uses the same create-then-remove flow as AddEsotericaItemById, but looks the data up
        /// with GetSysEsoterica.
        /// </summary>
        public ItemThing AddSysEsotericaItem(int key, string id, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            ItemThing esotericaItem = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData esotericaData = EsotericaMgr.Instance.GetSysEsoterica(id);
            if (esotericaData == null) {
                RemoveThing(esotericaItem);
                return null;
            }
            esotericaItem.InitEsoterica(esotericaData);
            return esotericaItem;
        }

        /// <summary>
        /// Only positive keys place the plant, unlike items, which check for a nonzero key.
        /// </summary>
        public PlantThing AddPlantThing(int key, string name, Map map) {
            if (map == null) {
                map = World.Instance.map;
            }
            var t = new PlantThing(map);
            var def = GetDef(g_emThingType.Plant, name);
            AddThing(t, def);
            t.Init(def, false);
            if (key > 0) {
                t.SetPostion(key, false, true);
            }
            return t;
        }

        /// <summary>
        /// Returns null until a thing of that type has been added, so callers check for null.
        /// </summary>
        public List<Thing> GetThingList(g_emThingType type) {
            List<Thing> things = null;
            m_mapThings.TryGetValue((int)type, out things);
            return things;
        }

        /// <summary>
        /// Registration changes are deferred while this runs. Order each frame: the budgeted sweep,
        /// the per-frame things, the npc jobs, the npc steps, removal of dead things, and then the
        /// deferred additions.
        /// </summary>
        public override void Step(float dt) {
            m_bIsSteping = true;
            m_fUpdateTime += dt;
            // The budget is 100 / timeScale things per frame: 100 at speed 1 and 50 at speed 2.
            // Each visited thing receives the duration of the previous full sweep. For example,
            // with 350 things at speed 1, a sweep spans 4 frames.
            for (int i = 0; i < 100 / Time.timeScale; ++i) {
                ++lastindex;
                // On wrap, the elapsed sweep time becomes the dt for the next sweep and the cursor
                // resets. The first completed sweep triggers AreaMgr.AfterLoad2 once.
                if (lastindex >= m_lisThingsWithoutNpc.Count) {
                    m_fLastUpdateTime = m_fUpdateTime;
                    m_fUpdateTime = 0;
                    lastindex = -1;
                    if (frist) {
                        AreaMgr.Instance.AfterLoad2();
                        frist = false;
                    }
                    break;
                }
                Thing t = m_lisThingsWithoutNpc[lastindex];
                if (t.IsValid) {
                    // In TeachMode, plants are not stepped.
                    if (!GameMain.Instance.TeachMode || t.ThingType != g_emThingType.Plant) {
                        t.Step(m_fLastUpdateTime);
                    }
                } else {
                    if (!CommandMgr.Instance.ThingHaveCommand(t)) {
                        lisRemove.Add(t);
                        // Queuing an invalid thing does not use up budget. An invalid thing that
                        // still has a command stays listed and is checked again on a later pass.
                        --i;
                    }
                }
            }

            for (int i = 0; i < m_lisThingsWithoutNpcFrame.Count; ++i) {
                Thing t = m_lisThingsWithoutNpcFrame[i];
                if (t.IsValid) {
                    if (!GameMain.Instance.TeachMode || t.ThingType != g_emThingType.Plant) {
                        t.Step(dt);
                    }
                } else {
                    if (!CommandMgr.Instance.ThingHaveCommand(t)) {
                        lisRemove.Add(t);
                    }
                }
            }

            NpcJobStep(dt);

            for (int i = 0; i < NpcList.Count; ++i) {
                Npc t = NpcList[i];
                if (t.IsValid) {
                    if (t.AtG) {
                        t.Step(dt);
                    }
                } else {
                    if (!CommandMgr.Instance.ThingHaveCommand(t)) {
                        lisRemove.Add(t);
                    }
                }
            }

            // Removal happens after every loop so that no list shrinks while it is being iterated.
            // Each queued thing leaves its type list, its step list or NpcList, and the ID map.
            for (int i = 0; i < lisRemove.Count; ++i) {
                Thing t = lisRemove[i];
                m_mapThings[(int)t.ThingType].Remove(t);
                if (t.ThingType != g_emThingType.Npc) {
                    m_lisThingsWithoutNpc.Remove(t);
                    m_lisThingsWithoutNpcFrame.Remove(t);
                } else {
                    NpcList.Remove(t as Npc);
                }
                m_mapThingbyID.Remove(t.ID);
                t = null;
            }
            lisRemove.Clear();

            // The flag is cleared before the re-adds so that AddThing takes its normal path.
            m_bIsSteping = false;
            if (delayList.Count > 0) {
                for (int i = 0; i < delayList.Count; ++i) {
                    AddThing(delayList[i]);
                }
                delayList.Clear();
            }
        }

        /// <summary>
        /// True until the first full sweep of m_lisThingsWithoutNpc finishes.
        /// </summary>
        bool frist = true;
        int npclastindex = -1;
        float m_fUpdateTime;
        /// <summary>
        /// 0.2 is the dt given before the first sweep of each kind completes.
        /// </summary>
        float m_fLastUpdateTime = 0.2f;
        float m_fNpcUpdateTime;
        float m_fNpcLastUpdateTime = 0.2f;

        List<Thing> lisRemove = new List<Thing>();

        /// <summary>
        /// Runs JobStep for up to 3 npcs per frame. Calls that return false do not count toward the
        /// 3, but the step counter stops the loop after 11 attempts. Invalid npcs count. On wrap,
        /// JobStep receives the duration of the previous npc sweep.
        /// </summary>
        void NpcJobStep(float dt) {
            m_fNpcUpdateTime += dt;
            int step = 0;
            for (int i = 0; i < 3; ++i) {
                ++step;
                ++npclastindex;
                if (npclastindex >= NpcList.Count) {
                    m_fNpcLastUpdateTime = m_fNpcUpdateTime;
                    m_fNpcUpdateTime = 0;
                    npclastindex = -1;
                    break;
                }
                Npc t = NpcList[npclastindex];
                if (t.IsValid) {
                    if (!t.JobStep(m_fNpcLastUpdateTime)) {
                        --i;
                    }
                }
                if (step > 10) break;
            }
        }

        /// <summary>
        /// Skipped in DebugMode. Valid things that are AtG render when their cell is not dark. Npcs
        /// that are player things or Attacker enemies render even in the dark.
        /// </summary>
        public void Render(float dt) {
            if (GameMain.Instance.DebugMode) return;
            foreach (var kvp in m_mapThingbyID) {
                if (kvp.Value != null && kvp.Value.IsValid && kvp.Value.AtG) {
                    if (!World.Instance.map.IsInDark(kvp.Value.Key) || (kvp.Value.ThingType == g_emThingType.Npc && ((kvp.Value.IsPlayerThing || (kvp.Value as Npc).EnemyType == g_emEnemyType.Attacker)))) {
                        kvp.Value.Render(dt);
                    }
                }
            }
        }

        /// <summary>
        /// Only clears Instance. The static tables and this object's lists are left as they are.
        /// </summary>
        public override void Destroy() {
            Instance = null;
        }
    }
}
