/*
 * Loads and serves practice definitions (spells, magics, gongs and dan formulas) from XML settings
 * under Settings/Practice, and builds spell items, random picks and mood reactions from them. Init
 * fills four static name-keyed dictionaries through loader callbacks, so the maps outlive any
 * single manager instance. They are rebuilt only when missing or when GameWatch requests a
 * settings reload. The Get…Def lookups resolve each definition's Parent chain lazily on first
 * access and flag it with _Init so the merge runs once. Magic behaviour objects are cached by
 * class name and released in Destroy, which also clears Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Magic;
namespace XiaWorld
{
    /// <summary>
    /// 修行系统管理类
    /// </summary>
    [XLua.LuaCallCSharp]
    public class PracticeMgr : IManagerModule
    {
        /// <summary>
        /// Static, so definitions loaded once persist across manager instances; InitSpellDefs
        /// replaces the whole map on reload.
        /// </summary>
        public static Dictionary<string, SpellDef> s_mapSpellDefs = null;

        static Dictionary<string, MagicDef> m_mapMagicDefs = null;
        static Dictionary<string, GongDef> m_mapGongDefs = null;
        /// <summary>
        /// Loader callback: tags each spell with the source flag in FromMod and stores it by Name,
        /// so a later definition with a duplicate name replaces the earlier one. s_mapSpellDefs
        /// must already exist when this runs.
        /// </summary>
        static Action<SpellDefs, string> OnSpellDefsLoaded = (defs, flag) =>
        {
            foreach (var item in defs.Spells)
            {
                item.FromMod = flag;
                if (!s_mapSpellDefs.ContainsKey(item.Name))
                {
                    s_mapSpellDefs.Add(item.Name, item);
                }
                else
                {
                    s_mapSpellDefs[item.Name] = item;
                }
            }
        };
        /// <summary>
        /// Cache of MagicBase objects keyed by MagicDef.ClassName, filled by GetMagicClass and
        /// emptied in Destroy.
        /// </summary>
        Dictionary<string, MagicBase> MagicClasses = new Dictionary<string, MagicBase>();

        public static PracticeMgr Instance
        {
            get;
            private set;
        }
        public override bool PreInit
        {
            get
            {
                return true;
            }
        }
        public override string Desc { get { return TFMgr.Get("修行运转之法"); } }
        /// <summary>
        /// Instance view of the static spell map; it reflects whichever map InitSpellDefs last
        /// created.
        /// </summary>
        public Dictionary<string, SpellDef> m_mapSpellDefs { get { return s_mapSpellDefs; } }

        static Action<MagicDefs, string> OnMagicDefsLoaded = (magics, flag) =>
        {
            foreach (var item in magics.Magics)
            {
                item.FromMod = flag;
                if (!m_mapMagicDefs.ContainsKey(item.Name))
                {
                    m_mapMagicDefs.Add(item.Name, item);
                }
                else
                {
                    m_mapMagicDefs[item.Name] = item;
                }
            }
        };
        /// <summary>
        /// Same replace-on-duplicate storage as the other loaders, and additionally sorts each
        /// stage's Necks by ascending Location, skipping stages whose Necks is null.
        /// </summary>
        static Action<GongDefs, string> OnGongDefsLoaded = (gongs, flag) =>
        {
            foreach (var item in gongs.Gongs)
            {
                item.FromMod = flag;
                if (!m_mapGongDefs.ContainsKey(item.Name))
                {
                    m_mapGongDefs.Add(item.Name, item);
                }
                else
                {
                    m_mapGongDefs[item.Name] = item;
                }
                foreach (var s in item.Stages)
                {
                    if (s.Necks == null) continue;
                    s.Necks.Sort((n1, n2) =>
                    {
                        return n1.Location.CompareTo(n2.Location);
                    });
                }
            }
        };

        /// <summary>
        /// Spell paper item types by tier; RandomSpellItem indexes this 0 to 2, and its level
        /// argument indexes it directly.
        /// </summary>
        List<string> ItemSpellNames
            = new List<string>() { "Item_Spell", "Item_SpellLv2", "Item_SpellLv3" };

        static Action<DanFormulaDefs, string> OnDanFormulaDefsLoaded = (dans, flag) =>
        {
            foreach (var item in dans.DanFormulas)
            {
                item.FromMod = flag;
                if (!sDanFormulaDefs.ContainsKey(item.Name))
                {
                    sDanFormulaDefs.Add(item.Name, item);
                }
                else
                {
                    sDanFormulaDefs[item.Name] = item;
                }
            }
        };
        
        public static Dictionary<string, DanFormulaDef> sDanFormulaDefs
        {
            get; private set;
        }
         
        public Dictionary<string, DanFormulaDef> DanFormulaDefs { get { return sDanFormulaDefs; } }

        /// <summary>
        /// Label table for unnamed random spells, opened on first need in RandomSpellItem and kept
        /// afterwards.
        /// </summary>
        KTabObject m_RandomFuLable;


        public NpcSkillTree SkillTree
        {
            get;
            private set;
        }
        /// <summary>
        /// Sets Instance, loads the four definition maps, then creates a new NpcSkillTree on every
        /// Init even when the maps are reused.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            InitMagicDefs();
            InitGongDefs();
            InitDan();
            InitSpellDefs();
            SkillTree = new NpcSkillTree();
        }

        private void InitSpellDefs()
        {
            // Loads only when no map exists yet or a settings reload is requested; otherwise the
            // map from an earlier Init is reused.
            if (s_mapSpellDefs == null || GameWatch.Instance.ReloadSettings)
            {
                // A new dictionary is created before LoadXmlDefs because OnSpellDefsLoaded writes
                // into s_mapSpellDefs. The old map is replaced rather than mutated, so anyone
                // holding the old reference keeps the previous definitions.
                s_mapSpellDefs = new Dictionary<string, SpellDef>();
                KLog.Log(KLogLevel.Default, "Load SpellDefs", new object[] { });
                s_mapSpellDefs.Clear();
                ModsMgr.Instance.LoadXmlDefs<SpellDefs>("Settings/Practice/Spell", OnSpellDefsLoaded, "*.xml");
                // Applies language data to the filled map after all spell files have been loaded.
                ModsMgr.Instance.DoXmlDefsLanguage<SpellDef>("Settings/Practice/Spell", s_mapSpellDefs);
                KLog.Log(KLogLevel.Default, "Load SpellDefs Count:" + s_mapSpellDefs.Count, new object[] { });
            }
        }

        private void InitMagicDefs()
        {
            if (m_mapMagicDefs == null || GameWatch.Instance.ReloadSettings)
            {
                KLog.Log(KLogLevel.Default, "Load MagicDefs", new object[] { });
                m_mapMagicDefs = new Dictionary<string, MagicDef>();
                m_mapMagicDefs.Clear();
                ModsMgr.Instance.LoadXmlDefs<MagicDefs>("Settings/Practice/Magic", OnMagicDefsLoaded, "*.xml");
                ModsMgr.Instance.DoXmlDefsLanguage<MagicDef>("Settings/Practice/Magic", m_mapMagicDefs);

                KLog.Log(KLogLevel.Default, "Load MagicDefs Count:" + m_mapMagicDefs.Count, new object[] { });
            }
        }

        private void InitGongDefs()
        {
            if (m_mapGongDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapGongDefs = new Dictionary<string, GongDef>();
                KLog.Log(KLogLevel.Default, "Load GongDefs", new object[] { });

                m_mapGongDefs.Clear();
                ModsMgr.Instance.LoadXmlDefs<GongDefs>("Settings/Practice/Gong", OnGongDefsLoaded, "*.xml");
                ModsMgr.Instance.DoXmlDefsLanguage<GongDef>("Settings/Practice/Gong", m_mapGongDefs);
                KLog.Log(KLogLevel.Default, "Load GongDefs Count:" + m_mapGongDefs.Count, new object[] { });
            }
        }

        /// <summary>
        /// Picks a random gong whose Hide is below 2. The enumerator is first advanced r times so
        /// the scan starts at a random entry. It then walks forward, wrapping to the start,
        /// checking at most Count entries, and returns null if none qualifies. Example: with 5
        /// gongs and r = 4, entries 4, 5, 1, 2, 3 are checked in enumeration order.
        /// </summary>
        public string RandomGong()
        {
            var em = m_mapGongDefs.GetEnumerator();
            int r = World.RandomRange(1, m_mapGongDefs.Count + 1);
            for (int i = 0; i < r; i++)
            {
                em.MoveNext();
            }
            for (int i = 0; i < m_mapGongDefs.Count; i++)
            {
                if (em.Current.Value.Hide < 2)
                {
                    return em.Current.Key;
                }
                if (!em.MoveNext())
                {
                    em = m_mapGongDefs.GetEnumerator();
                    em.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Same random-start wraparound scan as RandomGong, but also skips gongs already in
        /// SchoolMgr.Instance.GongList. Returns null when every visible gong is already listed.
        /// </summary>
        public string RandomUnLockGong()
        {
            var em = m_mapGongDefs.GetEnumerator();
            int r = World.RandomRange(1, m_mapGongDefs.Count + 1);
            for (int i = 0; i < r; i++)
            {
                em.MoveNext();
            }
            for (int i = 0; i < m_mapGongDefs.Count; i++)
            {
                if (em.Current.Value.Hide < 2)
                {
                    if (!SchoolMgr.Instance.GongList.Contains(em.Current.Key))
                    {
                        return em.Current.Key;
                    }
                }
                if (!em.MoveNext())
                {
                    em = m_mapGongDefs.GetEnumerator();
                    em.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Adds every loaded magic key to the npc's practice data, in dictionary order.
        /// </summary>
        public void UnLockAllMagic(Npc npc)
        {
            foreach (var v in m_mapMagicDefs)
            {
                npc.PropertyMgr.Practice.AddMagic(v.Key);
            }
        }

        private void InitDan()
        {
            // Same null-or-reload guard as the other loaders; no language pass is run for dan
            // formulas here.
            if (sDanFormulaDefs == null || GameWatch.Instance.ReloadSettings)
            {
                sDanFormulaDefs = new Dictionary<string, DanFormulaDef>();
                KLog.Log(KLogLevel.Default, "Load DanFormulaDefs", new object[] { });
                ModsMgr.Instance.LoadXmlDefs<DanFormulaDefs>("Settings/Practice/DanFormula", OnDanFormulaDefsLoaded, "*.xml");
                KLog.Log(KLogLevel.Default, "Load DanFormulaDefs Count:" + sDanFormulaDefs.Count, new object[] { });
            }
        }
        public List<string> GetAllGongName()
        {
            List<string> names = new List<string>();
            names.AddRange(m_mapGongDefs.Keys);
            return names;
        }
        /// <summary>
        /// Lists exactly the gongs RandomGong can return: those with Hide below 2.
        /// </summary>
        public List<string> GetAllCanRandomGongName()
        {
            List<string> names = new List<string>();
            foreach (var v in m_mapGongDefs)
            {
                if (v.Value.Hide < 2)
                {
                    names.Add(v.Key);
                }
            }
            return names;
        }
        /// <summary>
        /// Unknown names log a warning and fall back to "Gong_LOST". On first access the def is
        /// merged over its parent, or over GongDef._Base when Parent is empty. The parent is
        /// fetched through this same method, so a chain is resolved root-first. The result is
        /// flagged _Init so later calls skip the merge.
        /// </summary>
        public GongDef GetGongDef(string name)
        {
            GongDef d = null;
            if (!m_mapGongDefs.TryGetValue(name,out d))
            {
                KLog.Warn("cant find gong "+name);
                return GetGongDef("Gong_LOST");
            }
            if (!d._Init)
            {
                GongDef baseD = GongDef._Base;
                if (!string.IsNullOrEmpty(d.Parent))
                {
                    baseD = GetGongDef(d.Parent);
                }
                d = GameUlt.InheritClass<GongDef>(d, baseD);
                d._Init = true;
            }
            return d;
        }

        /// <summary>
        /// Returns a random spell that has a Template, using the same random-start wraparound scan
        /// as RandomGong; null if no spell has one.
        /// </summary>
        public string RandomSpellName()
        {
            var em = s_mapSpellDefs.GetEnumerator();
            int r = World.RandomRange(1, s_mapSpellDefs.Count + 1);
            for (int i = 0; i < r; i++)
            {
                em.MoveNext();
            }
            for (int i = 0; i < s_mapSpellDefs.Count; i++)
            {
                var cur = em.Current;
                if (!string.IsNullOrEmpty(cur.Value.Template))
                {
                    return cur.Key;
                }
                if (!em.MoveNext())
                {
                    em = s_mapSpellDefs.GetEnumerator();
                    em.MoveNext();
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a spell paper item. otname chooses the tier: empty picks one of the three at
        /// random, the Lv2 and Lv3 paper names pick tiers 1 and 2, and anything else picks tier 0.
        /// A non-negative level overrides this choice and must be 0 to 2. With a spell name the
        /// item copies that spell's effects scaled by p; without one it rolls random labels from a
        /// table.
        /// </summary>
        public ItemThing RandomSpellItem(string otname, string name,float p,float fixp = -1,int level = -1,bool notemp = false,int rate=0)
        {
            string ot = string.Empty;
            if (string.IsNullOrEmpty(otname))
            {
                ot = ItemSpellNames[World.RandomRange(0, ItemSpellNames.Count)];
            }
            else if(otname== "Item_SpellPaperLv2")
            {
                ot = ItemSpellNames[1];
            }
            else if (otname == "Item_SpellPaperLv3")
            {
                ot = ItemSpellNames[2];
            }
            else
            {
                ot = ItemSpellNames[0];
            }
            if (level >= 0)
            {
                ot = ItemSpellNames[level];
            }
            var t = ItemRandomMachine.RandomItem(ot, null, 0, 12, -1, 1);

            // A positive rate replaces the generated item's Rate, and it also feeds the strength
            // multiplier below.
            t.Rate = rate > 0 ? rate : t.Rate;
            // Unnamed items take fixp (if positive) or a random 0.1–0.7 as quality, then fixp is
            // reset so it is recomputed as the effect multiplier. Named items use p as quality and
            // keep a caller-given fixp as the multiplier.
            if (string.IsNullOrEmpty(name))
            {
                t.SetQuality(fixp > 0 ? fixp : World.RandomRange(0.1f, 0.7f));
                fixp = -1;
            }
            else
            {
                t.SetQuality(p);
            }
            
            
            // Default multiplier from the rate: rate 2 gives 0.5 + 2 × 0.25 = 1.0.
            if (fixp==-1)
            {
                fixp = 0.5f + (rate>0?rate: t.Rate) * 0.25f;
            }
            if (!string.IsNullOrEmpty(name))
            {
                var sp = GetSpellDef(name);
                if (notemp)
                {
                    // Counterfeit copies keep 60% strength: with p = 0.8 and fixp = 1.0 each
                    // effect is scaled by 0.8, or by 0.48 when notemp is set.
                    fixp *= 0.6f;
                }
                foreach (var v in sp.Effects)
                {
                    t.AddEquiptData(v.Name, v.AddV * p*fixp, v.AddP * p * fixp);
                }
                t.SetName((notemp ? TFMgr.Get("伪造的") : string.Empty) + sp.DisplayName);
                t.SetDesc(sp.Desc + (notemp? TFMgr.Get("\n但似乎是伪造的，效果大打折扣。"):string.Empty));
            }
            else
            {
                if (m_RandomFuLable==null)
                {
                    m_RandomFuLable = KTabReader.Open("Settings/Practice/Spell/RandomLable.txt");
                }
                // Seeded with the integer part of p, so the same p always yields the same labels;
                // any p from 0 up to below 1 seeds 0.
                System.Random r = new System.Random((int)p);
                // One or two labels, since Next's upper bound is exclusive.
                int count = r.Next(1,3);
                for ( int i = 0; i < count; i++)
                {
                    // The label tier climbs from 1 to at most 4. Each step is taken when a roll of
                    // 0–99 exceeds 50, which is 49 chances in 100.
                    int lv = 1;
                    if (r.Next(0, 100)>50)
                    {
                        lv = 2;
                        if (r.Next(0, 100) > 50)
                        {
                            lv = 3;
                            if (r.Next(0, 100) > 50)
                            {
                                lv = 4;
                            }
                        }
                    }
                    // Rows 3 to Row − 1 are drawn. Column 1 holds the property name, column 2 a
                    // flag choosing the percentage argument, and column lv + 2 (3 to 6) the tier's
                    // base amount.
                    int row = r.Next(3, m_RandomFuLable.Row);
                    var v= m_RandomFuLable.GetValue<string>(row, 1);
                    var isp= m_RandomFuLable.GetValue<int>(row, 2) > 0;
                    var rp = m_RandomFuLable.GetValue<float>(row, lv + 2);
                    // Because count is at least 1, unnamed items always end at quality 0.5,
                    // overriding the quality set earlier.
                    t.SetQuality(0.5f);
                    // Rows with an empty name add nothing, so the item can end up with fewer
                    // labels than count.
                    if (string.IsNullOrEmpty(v)) continue;
                    if(isp)
                    {
                        // The amount is fixp × table value × a 70–129% roll: fixp 1.0, table value
                        // 10 and roll 100 give 10.
                        t.AddEquiptData(v, 0, fixp * rp * r.Next(70, 130) / 100f);
                    }
                    else
                    {
                        t.AddEquiptData(v, fixp * rp * r.Next(70, 130) / 100f,0);
                    }
                }
                t.SetDesc(TFMgr.Get("一张随意为之但充满想象力的符咒，不知道会有什么神奇的效果。"));
            }
            return t;

        }
        /// <summary>
        /// Same lazy Parent merge as GetGongDef; missing names log a warning and fall back to
        /// "Spell_SYSLOST".
        /// </summary>
        public SpellDef GetSpellDef(string name)
        {
            SpellDef d = null;
            if (!s_mapSpellDefs.TryGetValue(name, out d))
            {
                KLog.Warn("cant find spelldef:{0}",name);
                return GetSpellDef("Spell_SYSLOST");
            }
            if (!d._Init)
            {
                SpellDef baseD = SpellDef._Base;
                if (!string.IsNullOrEmpty(d.Parent))
                {
                    baseD = GetSpellDef(d.Parent);
                }
                d = GameUlt.InheritClass<SpellDef>(d, baseD);
                d._Init = true;
            }
            return d;
        }

        /// <summary>
        /// On first request, builds the 32-size sample from the texture at the spell's Template
        /// resource path and caches it on the def.
        /// </summary>
        public Texture2D GetSpellSimple(string name)
        {
            SpellDef d = GetSpellDef(name);
            if (d.Simple == null)
            {
                d.Simple = CompareTexture.GetSimple(Resources.Load<Texture2D>(d.Template), 32);
            }
            return d.Simple;
        }
        /// <summary>
        /// Unlike the gong and spell lookups, a missing magic logs an error and returns null, which
        /// GetMagicClass and NewMagicClass check for.
        /// </summary>
        public MagicDef GetMagicDef(string name)
        {
            MagicDef d = null;
            if (!m_mapMagicDefs.TryGetValue(name, out d))
            {
                KLog.Err("cant find magic:" + name);
                return null;
            }
            if (!d._Init)
            {
                MagicDef baseD = MagicDef._Base;
                if (!string.IsNullOrEmpty(d.Parent))
                {
                    baseD = GetMagicDef(d.Parent);
                }
                d = GameUlt.InheritClass<MagicDef>(d, baseD);
                d._Init = true;
            }
            return d;
        }

        
        /// <summary>
        /// Asserts that the name exists rather than falling back; otherwise uses the same lazy
        /// Parent merge.
        /// </summary>
        public DanFormulaDef GetDanFormulaDef(string name)
        {
            GException.G_Assert(sDanFormulaDefs.ContainsKey(name));

            DanFormulaDef d =  sDanFormulaDefs[name];
            if (!d._Init)
            {
                DanFormulaDef baseD = DanFormulaDef._Base;
                if (!string.IsNullOrEmpty(d.Parent))
                {
                    baseD = GetDanFormulaDef(d.Parent);
                }
                d = GameUlt.InheritClass<DanFormulaDef>(d, baseD);
                d._Init = true;
            }
            return d;
        }

        /// <summary>
        /// Reaction of the npc hit by a magic. Good gives TargetMood or "NiceThing1"; Bad and
        /// VeryBad give "TerribleThing1" plus 4 or 10 dissatisfaction. Favour toward the caster
        /// uses CastFavour when set, else "BeMagicBood" for Good and "BeMagicBad" for every other
        /// kind.
        /// </summary>
        public void AddMagicMood(MagicDef magic,Npc target,Npc caster)
        {
            if (magic.Kind == g_emMagicKind.Good)
            {
                string m = "NiceThing1";
                if (!string.IsNullOrEmpty(magic.TargetMood))
                {
                    m = magic.TargetMood;
                }
                target.AddMood(m, string.Empty);
            }
            if (magic.Kind == g_emMagicKind.Bad)
            {
                target.AddMood("TerribleThing1", string.Empty);
                target.AddDissatisfaction(4);
            }
            if (magic.Kind == g_emMagicKind.VeryBad)
            {
                target.AddMood("TerribleThing1", string.Empty);
                target.AddDissatisfaction(10);
            }
            if (!string.IsNullOrEmpty(magic.CastFavour))
            {
                target.PropertyMgr.RelationData.AddFavour(caster, magic.CastFavour);
            }
            else
            {
                if (magic.Kind == g_emMagicKind.Good)
                {
                    target.PropertyMgr.RelationData.AddFavour(caster, "BeMagicBood");
                }
                else
                {
                    target.PropertyMgr.RelationData.AddFavour(caster, "BeMagicBad");
                }
            }
        }

        /// <summary>
        /// Reaction of a bystander. The caster ignores their own magic. With no target npc, or a
        /// target not of the Wisdom race, only a generic mood is added, and a Good magic on a
        /// non-Wisdom target adds nothing. For Wisdom targets, the looker's closest relation to the
        /// target picks the mood and the base dissatisfaction.
        /// </summary>
        public void AddMagicLookMood( string magicname,Npc npc,Npc looker,Npc caster)
        {
            if (looker == caster) return;
            var magic = GetMagicDef(magicname);
            if (npc==null)
            {
                if (magic.Kind==g_emMagicKind.Good)
                {
                    looker.AddMood("NiceThing2_1", string.Empty);
                }
                else
                {
                    looker.AddMood("TerribleThing6", string.Empty);
                }
                return;
            }
            if (npc.Race.RaceType != g_emNpcRaceType.Wisdom)
            {
                if (magic.Kind != g_emMagicKind.Good)
                {
                    looker.AddMood("TerribleThing6", string.Empty);
                }
                return;
            }
            string n = null;
            var rr = looker.PropertyMgr.RelationData.GetMaxRelationLevel(npc, out n);
            string m = string.Empty;
            int addmd = 0;
            bool favour = false;
            // Base dissatisfaction per relation: family 4, fancy or lover 5, friend 3, anyone else
            // 1. Only friend or closer sets favour, which changes the looker's favour toward the
            // caster.
            switch (rr)
            {
                case g_emRelationLevel.Family2:
                case g_emRelationLevel.Family1:
                {
                        favour = true;
                        if (magic.Kind == g_emMagicKind.Good)
                        {
                            m = "NiceThing5";
                        }
                        else
                        {
                            m = "TerribleThing5";
                            addmd = 4;
                        }
                    }
                    break;
                case g_emRelationLevel.Fancy:
                case g_emRelationLevel.Lover:
                    favour =true;
                    if (magic.Kind == g_emMagicKind.Good)
                        {
                            m = "NiceThing4";
                        }
                        else
                        {
                            m = "TerribleThing4";
                            addmd = 5;
                        }
                        break;
                case g_emRelationLevel.Friend:
                    favour =true;
                    if (magic.Kind == g_emMagicKind.Good)
                        {
                            m = "NiceThing3";
                        }
                        else
                        {
                            m = "TerribleThing3";
                            addmd = 3;
                        }
                        break;
                default:
                    if (magic.Kind == g_emMagicKind.Good)
                    {
                        m = "NiceThing2";
                    }
                    else
                    {
                        m = "TerribleThing2";
                        addmd = 1;
                    }
                    break;
            }
            var name = npc.GetName();
            // When the looker has a relation to the target, the relation's title is prefixed to
            // the name shown in the mood and favour entries.
            if (!string.IsNullOrEmpty(n))
            {
                var rd = NpcMgr.Instance.GetRelationDef(n);
                name = rd.GetRelationName(looker, npc) + name;
            }
            if (magic.Kind== g_emMagicKind.Bad)
            {
                if (addmd>0)
                looker.AddDissatisfaction(addmd);
            }
            // VeryBad doubles the base, so a family member seeing a VeryBad magic gains 8. Kinds
            // other than Good, Bad and VeryBad give a bad mood but no dissatisfaction.
            if (magic.Kind == g_emMagicKind.VeryBad)
            {
                if (addmd > 0)
                    looker.AddDissatisfaction(addmd*2);
            }

            if (favour && caster!=null)
            {
                string dm = string.Empty;
                if (magic.Kind == g_emMagicKind.Good)
                {
                    dm = "MagicGood";
                }
                else
                {
                    dm = "MagicBad";
                }
                looker.PropertyMgr.RelationData.AddFavour(caster, dm, name);
            }
            looker.AddMood(m, name);
        }
        /// <summary>
        /// Keeps one shared MagicBase per ClassName, so magics with the same class get the instance
        /// initialised with whichever name was requested first.
        /// </summary>
        public MagicBase GetMagicClass(string name)
        {
            MagicDef md = GetMagicDef(name);
            if (md == null) return null;
            MagicBase ret = null;
            if (MagicClasses.TryGetValue(md.ClassName,out ret))
            {
                return ret;
            }
            ret = new MagicBase();
            ret.Init(name);
            MagicClasses.Add(md.ClassName, ret);
            return ret;
        }
        /// <summary>
        /// Returns a fresh, uncached instance on each call; Destroy does not release these.
        /// </summary>
        public MagicBase NewMagicClass(string name)
        {
            MagicDef md = GetMagicDef(name);
            if (md == null) return null;
            MagicBase ret = null;
            ret = new MagicBase();
            ret.Init(name);
            return ret;
        }

        /// <summary>
        /// Releases the cached magic objects and clears Instance; the static definition maps are
        /// kept for the next Init.
        /// </summary>
        public override void Destroy()
        {
            foreach (var v in MagicClasses)
            {
                v.Value.Destory();
            }
            MagicClasses.Clear();
            Instance = null;
        }
    }
}
