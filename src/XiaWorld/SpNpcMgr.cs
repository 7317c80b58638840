/*
 * Keeps a queue of powerful hostile human NPCs waiting to be summoned, plus the keyed special drop
 * tables they use. AddSpNpc and SpNpcEscape append a SpNpcInfo. CallSpNpc later turns an entry
 * into a live enemy, either by building a new Npc from the stored names, title and rolled
 * modifiers or by restoring the Npc whose ID was saved at escape, and then removes the entry. Save
 * and Load carry the queue and the one-off drop state. SpDrop looks drops up by key in definitions
 * that Init loads from Settings/Npc/SpDrop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using XiaWorld.Fight;
using UnityEngine;
namespace XiaWorld
{
    public class SpNpcMgr : IManagerModule
    {
        /// <summary>
        /// Pending entries, indexed by CallSpNpc, which removes each entry it spawns. Null until
        /// the first AddSpNpc, or a Load that carries data.
        /// </summary>
        public List<SpNpcInfo> m_SpNpcInfo;
        /// <summary>
        /// State for drop keys whose definition has OneOff &gt; 0. SpDrop creates it lazily, and it
        /// is saved with the game so it persists across loads.
        /// </summary>
        private Dictionary<string, OneOffDrop> m_dicOneOffDrop;
        private Dictionary<string, SpDropDef> m_SpDropDef;
        public SpNpcMgr() { }
        public static SpNpcMgr Instance { get; private set; }
        public override string Desc
        {
            get
            {
                return TFMgr.Get("大能出世");
            }
        }
        public override void Destroy()
        {
            Instance = null;
        }
        public override void Init()
        {
            Instance = this;
            InitSpDrop();
        }
        /// <summary>
        /// Loads once per instance unless a settings reload is requested. A later definition with
        /// the same Key replaces an earlier one, and the language pass then runs over the merged
        /// table.
        /// </summary>
        private void InitSpDrop()
        {
            if (m_SpDropDef != null && !GameWatch.Instance.ReloadSettings)
                return;
            m_SpDropDef = new Dictionary<string, SpDropDef>();
            ModsMgr.Instance.LoadXmlDefs<SpDropDefs>("Settings/Npc/SpDrop", delegate (SpDropDefs defs, string flag)
            {
                foreach (SpDropDef i in defs.SpDrops)
                {
                    m_SpDropDef[i.Key] = i;
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/SpDrop", m_SpDropDef);
        }
        public override void Save(SaveLoad.SL_GAME data)
        {
            base.Save(data);
            data.SpNpc = new SaveLoad.SL_SpNpc()
            {
                SpNpcInfo = this.m_SpNpcInfo,
                Drops = this.m_dicOneOffDrop
            };
        }
        /// <summary>
        /// When there is no SpNpc data, the current queue and drop state are left as they are
        /// rather than cleared.
        /// </summary>
        public override IEnumerator Load(SaveLoad.SL_GAME data)
        {
            if (data.SpNpc != null)
            {
                m_SpNpcInfo = data.SpNpc.SpNpcInfo;
                m_dicOneOffDrop = data.SpNpc.Drops;
            }
            return base.Load(data);
        }
        /// <summary>
        /// Queues an unspawned entry (NpcID 0) with a random sex, name, title and four rolled
        /// modifiers. With no arguments DropKeys becomes an empty list; an explicit null leaves it
        /// unset.
        /// </summary>
        public SpNpcInfo AddSpNpc(params string[] dropKey)
        {
            if (m_SpNpcInfo == null)
                m_SpNpcInfo = new List<SpNpcInfo>();
            // Even odds for either sex; the title call receives 1 for male and 2 for female.
            g_emNpcSex Sex = World.RandomRate(0.5f) ? g_emNpcSex.Male : g_emNpcSex.Female;
            string PName = NpcMgr.Instance.GetRandomPrefixName("Human", Sex);
            string SName = NpcMgr.Instance.GetRandomSuffixName("Human", Sex);
            SpNpcInfo info = new SpNpcInfo()
            {
                PName = PName,
                SName = SName,
                Sex = Sex,
                NpcID = 0,
                Title = NpcMgr.Instance.RandomTitle("DaNengPrefix", "DaNengSuffix", 1, Sex == g_emNpcSex.Male ? 1 : 2),
            };
            if (dropKey != null)
            {
                info.DropKeys = new List<string>(dropKey);
            }
            CreateRandomModifierInfo(info);
            m_SpNpcInfo.Add(info);
            return info;
        }
        /// <summary>
        /// Leather materials; _EquipSpNpc picks one per call and uses it for both clothes and
        /// trousers.
        /// </summary>
        private static string[] clothesStuff = new string[]
        {
            "Item_YaoLeather1",
            "Item_LuShuLeather",
            "Item_FeiLeather",
        };
        private static string[] modifiers = new string[]
        {
           "Modifier_SpNpc_Ling",
           "Modifier_SpNpc_Shield",
           "Modifier_SpNpc_FabaoAtk",
           "Modifier_SpNpc_FabaoLing",
           "Modifier_SpNpc_FabaoSpeed",
           "Modifier_SpNpc_FabaoDisp",
           "Modifier_SpNpc_FabaoNum",
           "Modifier_SpNpc_FightSkillAtk",
           "Modifier_SpNpc_FightSkillCD"
        };
        /// <summary>
        /// Applies the modifiers by position, so Modifiers and ModifierScales must match in length.
        /// It also keeps the same lists on the Npc so an escape can carry them back.
        /// </summary>
        private void AddRandomModifiers(Npc spNpc, SpNpcInfo info)
        {
            if (info.Modifiers == null)
                return;
            int num = info.Modifiers.Count;
            for (int i = 0; i < num; i++)
            {
                spNpc.AddModifier(info.Modifiers[i], info.ModifierScales[i]);
            }
            spNpc.DNModifiers = info.Modifiers;
            spNpc.DNModifierScales = info.ModifierScales;
        }
        private int[] jumpmap;
        /// <summary>
        /// Picks four distinct modifiers from the nine by a partial Fisher-Yates shuffle. Each draw
        /// takes a slot from the unused prefix of jumpmap and swaps it to the tail, which the next,
        /// one-shorter range no longer reaches. The first pick gets a scale of 3.00-5.00, the rest
        /// 1.00-2.00, each multiplied by the current fight difficulty.
        /// </summary>
        private void CreateRandomModifierInfo(SpNpcInfo info)
        {
            info.Modifiers = new List<string>();
            info.ModifierScales = new List<float>();
            int num = modifiers.Length;
            if (jumpmap == null)
            {
                jumpmap = new int[modifiers.Length];
            }
            // Reset to identity on each call so an earlier shuffle does not carry over.
            for (int i = 0; i < num; i++)
            {
                jumpmap[i] = i;
            }
            for (int i = 0; i < 4; i++)
            {
                // Example with 9 entries: rnd 2 picks index 2 and swaps slots 2 and 8. The next
                // draw covers 0-7, where rnd 2 now yields index 8.
                int rnd = World.RandomRange(0, num - i);
                int index = jumpmap[rnd];
                string item = modifiers[index];
                // The integer draw becomes two decimals below: 420 gives 4.2, and a coefficient of
                // 1.5 stores 6.3.
                float scale = i == 0 ? World.RandomRange(300, 501) : World.RandomRange(100, 201);
                scale /= 100f;
                info.Modifiers.Add(item);
                info.ModifierScales.Add(scale * GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient);
                int temp = jumpmap[rnd];
                jumpmap[rnd] = jumpmap[num - i - 1];
                jumpmap[num - i - 1] = temp;
            }
        }
        /// <summary>
        /// Escape path: reuses the Npc's own lists so a recalled Npc keeps what it rolled.
        /// </summary>
        private void CreateRandomModifierInfo(Npc spNpc, SpNpcInfo info)
        {
            info.Modifiers = spNpc.DNModifiers;
            info.ModifierScales = spNpc.DNModifierScales;
        }
        /// <summary>
        /// Null things and unknown keys are ignored. One-off definitions route the drop through the
        /// saved per-key OneOffDrop; other definitions drop straight onto the current map at
        /// thing.Key with the same arguments.
        /// </summary>
        public void SpDrop(string spKey, Thing thing)
        {
            if (thing == null)
                return;
            if (!m_SpDropDef.ContainsKey(spKey))
                return;
            var def = m_SpDropDef[spKey];
            if (def.OneOff > 0)
            {
                if (m_dicOneOffDrop == null)
                    m_dicOneOffDrop = new Dictionary<string, OneOffDrop>();
                OneOffDrop dropData = null;
                // The first drop for a key stores a new state object, which later drops with that
                // key share.
                if (!m_dicOneOffDrop.TryGetValue(spKey, out dropData))
                {
                    dropData = new OneOffDrop();
                    m_dicOneOffDrop[spKey] = dropData;
                }
                dropData.Drop(m_SpDropDef[spKey].Drops, thing, thing.Key, 1f, false, true, 0f, def.DropMode, false, false);
            }
            else
            {
                World.Instance.map.DropItems(def.Drops, thing, thing.Key, 1f, false, true, 0f, def.DropMode, false, false);
            }

        }
        /// <summary>
        /// Picks one of four map-edge directions and walks grids around an edge key through
        /// DoAroundKey with 50. Because maxIterations starts at 1, the callback stops at the first
        /// walkable grid. A result of 0 counts as not found and falls back to a random life-area
        /// grid.
        /// </summary>
        private int GetAvailableKey()
        {
            int key = 0;
            Map map = World.Instance.map;
            int startKey = map.GetRandomSideKey((g_emThingDir)World.RandomRange(1, 5));
            var lisNpc = map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            int centerKey = lisNpc.Count > 0 ? lisNpc[0].Key : map.GetRandomInLifeArea();
            int maxIterations = 1;
            GridMgr.Inst.DoAroundKey(startKey, 50, delegate (int m, int k)
            {
                if (map.CheckGridWalkAble(k))
                {
                    key = k;
                    maxIterations--;
                }
                return maxIterations > 0;
            });
            if (key == 0)
            {
                key = map.GetRandomInLifeArea();
            }
            return key;
        }
        /// <summary>
        /// Fills missing clothes and trousers from one random leather and replaces the default
        /// weapon. The Richest table's level bounds are overwritten with 11, so only its first two
        /// values, the quality range, take effect.
        /// </summary>
        private void _EquipSpNpc(Npc npc)
        {
            var qualityTable = GameDefine.mapNpcMakeRichData[g_emNpcRichLable.Richest];
            int minLevel = (int)qualityTable[2];
            int maxLevel = (int)qualityTable[3];
            maxLevel = 11;
            minLevel = 11;
            var stuff = clothesStuff[World.RandomRange(0, clothesStuff.Length)];
            ItemThing c;
            if (npc.GetEquip(g_emEquipType.Clothes) == null)
            {
                c = ItemRandomMachine.RandomItem(g_emItemLable.Clothes, minLevel, maxLevel, World.RandomRange(qualityTable[0], qualityTable[1]), npc.world.Weather.GetSeason(), stuff);
                npc.EquipItem(c, g_emEquipType.None);
            }
            if (npc.GetEquip(g_emEquipType.Trousers) == null)
            {
                c = ItemRandomMachine.RandomItem(g_emItemLable.Trousers, minLevel, maxLevel, World.RandomRange(qualityTable[0], qualityTable[1]), npc.world.Weather.GetSeason(), stuff);
                npc.EquipItem(c, g_emEquipType.None);
            }
            if (npc.GetEquip(g_emEquipType.Weapon) == npc.Equip.NormalWeapon)
            {
                c = ItemRandomMachine.RandomItem(g_emItemLable.Weapon, minLevel, maxLevel, World.RandomRange(qualityTable[0], qualityTable[1]), g_emSeason.None, null);
                npc.EquipItem(c, g_emEquipType.None);
            }

            // At least one fabao is kept. Fabaos are added from the current count up to this
            // value: with 1 equipped and a value of 3, two are added, each filled to max ling. A
            // null roll adds nothing for that pass.
            float FabaoNum = Mathf.Max(1f, npc.GetProperty("NpcFight_FabaoNum"));
            int CurFabaoCount = npc.Equip == null ? 0 : npc.Equip.AtkFabaoCount;
            for (int i = CurFabaoCount; i < FabaoNum; i++)
            {
                ItemThing fabao = ItemRandomMachine.RandomItem(g_emItemLable.FightFabao, 12, 12, 0f, g_emSeason.None, null);
                if (fabao != null)
                {
                    npc.EquipItem(fabao);
                    fabao.AddLing(fabao.MaxLing);
                }
            }
        }
        /// <summary>
        /// Returns null for an out-of-range index. The entry is removed only after the Npc is
        /// placed, so later entries shift down by one.
        /// </summary>
        private Npc _CreateSpNpc(int index)
        {
            if (index < 0 || m_SpNpcInfo == null || index >= m_SpNpcInfo.Count)
                return null;
            Map map = World.Instance.map;
            SpNpcInfo info = m_SpNpcInfo[index];
            Npc npc = NpcRandomMechine.RandomNpc("Human", info.Sex, 0,
                null,
                info.PName, info.SName, false, 0);
            npc.PropertyMgr.Practice.Up2Disciple("Gong_DaNeng", 12);
            npc.PropertyMgr.Practice.MakeGold(World.RandomRange(250000, 750000));
            npc.PropertyMgr.Practice.RefushAfterBeRobBody();
            if (info.DropKeys != null)
                npc.OneOffDrops = info.DropKeys;
            npc.bDaNeng = true;
            // Adds two to five random fight skills, each with a generated display name.
            for (int i = World.RandomRange(2, 6); i > 0; i--)
            {
                int colorLev = 12;
                FightSkillDef d = FightMgr.Instance.SkillTemplate.RandomNewDef(colorLev);
                d.DisplayName = EsotericaMgr.Instance.RandomName(d.Element, colorLev, (g_emEsotericaType)(World.RandomRange(0, 8)), EsotericaMgr.Instance.GetFightSkillMidName(d), g_emEsotericaUnitKind.FightSkill);
                npc.FightBody.AddSkill(d.Name, false);
            }

            // The base and rolled modifiers go on before _EquipSpNpc, which reads
            // NpcFight_FabaoNum from the Npc at that point.
            npc.AddModifier("Modifier_SpNpc_BasePropertie");
            npc.AddModifier("Modifier_SpNpc_BaseFightPropertie",
                GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient);
            AddRandomModifiers(npc, info);
            _EquipSpNpc(npc);
            for (int i = 0; i < 3; i++)
            {
                npc.EquipItem(PracticeMgr.Instance.RandomSpellItem(null, PracticeMgr.Instance.RandomSpellName(), 1f, -1f, 2, false, 12));
            }
            npc.AddLing(npc.MaxLing);
            int key = GetAvailableKey();
            NpcMgr.Instance.AddNpc(npc, 0, map, g_emFightCamp.Enemy);
            // Attack timing: 0.1 initial wait, a 99999 attack time, and a 30 wait after a reset.
            npc.FightBody.AutoNext = true;
            npc.FightBody.IsAttacker = true;
            npc.FightBody.AttackWait = 0.1f;
            npc.FightBody.AttackTime = 99999f;
            npc.FightBody.ResetAttackWait = 30f;
            npc.FightBody.ResetAttackTime = 99999f;
            npc.BornGrid = 0;
            npc.EnemyType = g_emEnemyType.Attacker;
            npc.TargetMode = (int)g_emFightTargetMode.First;
            npc.SetPostion(key, false);
            npc.AddTitle(info.Title, 0, g_emNpcTitleType.Normal, 4);
            m_SpNpcInfo.RemoveAt(index);
            return npc;
        }
        /// <summary>
        /// Restores a recalled Npc: it clears damage, refills its own ling and that of each
        /// equipped attack fabao, revives removed parts, shortens its attack wait and tops up gear.
        /// </summary>
        private void _RegainNpc(Npc npc)
        {
            npc.PropertyMgr.BodyData.RemoveAllDamange();
            npc.AddLing(npc.MaxLing);
            foreach (var eq in GameDefine.AtkFabaoEquipTypes)
            {
                var eqItem = npc.GetEquip(eq);
                if (eqItem == null) continue;
                eqItem.AddLing(eqItem.MaxLing);
            }
            var partList = npc.PropertyMgr.BodyData.RemovedParts;
            // Candidates are gathered before any RevivePart call. Parts whose parent is also
            // removed are skipped, as are meridians, so only the outermost removed parts are
            // revived directly.
            List<NpcBodyData.NpcBodyPart> toRevive = new List<NpcBodyData.NpcBodyPart>();
            foreach (var part in partList)
            {
                if ((part.Parent != null && partList.Contains(part.Parent)) ||
                    part.def.Kind == g_emBodyPartKind.Meridian)
                {
                    continue;
                }

                toRevive.Add(part);
            }
            foreach (var part in toRevive)
            {
                npc.PropertyMgr.BodyData.RevivePart(part);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, npc);
            npc.FightBody.AttackWait = 0.01f;
            _EquipSpNpc(npc);
        }
        /// <summary>
        /// Entries with an NpcID come from SpNpcEscape; they bring back that Npc at a fresh edge
        /// grid with a comeback modifier scaled 0.8-1.2. Other entries spawn a new Npc. A message
        /// naming the Npc is posted either way.
        /// </summary>
        public Npc CallSpNpc(int index)
        {
            if (index < 0 || m_SpNpcInfo == null || index >= m_SpNpcInfo.Count)
                return null;
            SpNpcInfo info = m_SpNpcInfo[index];
            Npc npc = null;
            if (info.NpcID > 0)
            {
                npc = ThingMgr.Instance.FindThingByID(info.NpcID) as Npc;
                _RegainNpc(npc);
                npc.SetPostion(GetAvailableKey(), true);
                npc.AddModifier("Modifier_SpNpc_Comeback", World.RandomRange(0.8f, 1.2f));
                m_SpNpcInfo.RemoveAt(index);
            }
            else
            {
                npc = _CreateSpNpc(index);
            }
            MessageMgr.Instance.AddMessage(g_emMessage.Nick_p, new List<Thing>() { npc });
            return npc;
        }
        /// <summary>
        /// FindIndex returns -1 when no entry matches, and the index overload turns that into null.
        /// </summary>
        public Npc CallSpNpc(string name)
        {
            if (m_SpNpcInfo == null)
                return null;
            int index = m_SpNpcInfo.FindIndex(delegate (SpNpcInfo info) { return info.Name == name; });
            return CallSpNpc(index);
        }
        /// <summary>
        /// Makes a queue entry that keeps the Npc's ID, its modifiers and any non-empty one-off
        /// drop keys, then calls PickUp; CallSpNpc later finds the Npc by that ID.
        /// </summary>
        public void SpNpcEscape(Npc npc)
        {
            var info = new SpNpcInfo();
            if (npc.OneOffDrops != null && npc.OneOffDrops.Count > 0)
            {
                info.DropKeys = npc.OneOffDrops;
            }
            info.NpcID = npc.ID;
            CreateRandomModifierInfo(npc, info);
            npc.PickUp();
            m_SpNpcInfo.Add(info);
        }
    }
}
