/*
 * Turns a player's difficulty selections into an event-driver definition. Label definitions are
 * loaded from XML into a static dictionary, where later mod entries replace earlier ones by name,
 * and each is resolved against its parent chain on first use. A DifficultyPack stores only the
 * chosen index for each label. GetSelectValue turns that index into a number by reading the
 * label's comma-separated value string. MakeDriver copies these numbers onto a fresh template
 * driver and then applies optional overrides for each event type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace XiaWorld
{
    public class DifficultyMgr : IManagerModule
    {
        static Dictionary<string, DifficultyLabelDef> defs = null;
        public static DifficultyMgr Instance = null;
        public DifficultyMgr()
        {
        }
        public override bool PreInit { get { return true; } }

        public override string Desc
        {
            get
            {
                return TFMgr.Get("难度管理器");
            }
        }
        public override void Init()
        {
            LoadDefs();
        }

        /// <summary>
        /// Every label read here must exist in the loaded definitions, because GetLabelDef asserts
        /// on unknown names.
        /// </summary>
        public EventDriverDef MakeDriver(DifficultyPack pack)
        {
            EventDriverDef driver = GameEventMgr.Instance.GetNewDriverDef("Template");

            driver.ThunderAddion = GetDifficultyValue("ThunderAddion", pack);
            driver.FightDifficultCoefficient = GetDifficultyValue("FightDifficultCoefficient", pack);


            driver.GrowAddp = GetDifficultyValue("LiveDifficulty", pack);
            // LiveDifficulty holds two comma-separated numbers. A value of "1.2,0.8" gives
            // GrowAddp 1.2 and DropAddp 0.8.
            driver.DropAddp = GetDifficultyValue("LiveDifficulty", pack, 1);
            driver.BaseMood = GetDifficultyValue("BaseMood", pack);



            driver.WorkAddp = GetDifficultyValue("WorkAddp", pack);
            driver.PracticeAddp = GetDifficultyValue("PracticeAddp", pack);
            driver.TreeExpAddtion = GetDifficultyValue("TreeExpAddtion", pack);

            driver.AverageTimePerEvent = GetDifficultyValue("AverageTimePerEvent", pack);
            driver.DoubleRate = GetDifficultyValue("DoubleRate", pack);
            driver.TripleRate = GetDifficultyValue("TripleRate", pack);
            driver.BlankWeight = GetDifficultyValue("BlankWeight", pack);

            driver.MapExploringAddp = GetDifficultyValue("MapExploringAddp", pack);
            //event检查
            foreach (EventDriverTypeData item in driver.Types)
            {
                // Overrides for each type are optional and use labels built from the type's name
                // plus a suffix such as "_ProtectTime". When a label is absent, the template's
                // value is kept.
                if (pack.HasLableSelect(item.Name + "_ProtectTime"))
                    item.ProtectTime = pack.GetSelectValue(item.Name + "_ProtectTime");
                if (pack.HasLableSelect(item.Name + "_IntervalMin"))
                    item.IntervalMin = pack.GetSelectValue(item.Name + "_IntervalMin");
                if (pack.HasLableSelect(item.Name + "_IntervalMax"))
                    item.IntervalMax = pack.GetSelectValue(item.Name + "_IntervalMax");
            }

            // Sorts event types by IntervalMax from largest to smallest.
            driver.Types.Sort((EventDriverTypeData d1, EventDriverTypeData d2) => { return d2.IntervalMax.CompareTo(d1.IntervalMax); });
            return driver;
        }

        public float GetDifficultyValue(string name, DifficultyPack pack, int index = 0)
        {
            return pack.GetSelectValue(name, index);
        }
        void LoadDefs()
        {
            Instance = this;
            // The dictionary is static, so it survives manager rebuilds. It is refilled only when
            // empty or when ReloadSettings is set.
            if (defs == null || GameWatch.Instance.ReloadSettings)
            {
                defs = new Dictionary<string, DifficultyLabelDef>();
                KLog.Log(KLogLevel.All, "Load DifficultyLabel");

                ModsMgr.Instance.LoadXmlDefs<DifficultyLabelDefs>("Settings/World/DufficultyLabel", (labels, flag) =>
                {
                    foreach (var item in labels.Labels)
                    {
                        // Definitions arrive in load order, so a later file with the same Name
                        // replaces the earlier entry.
                        if (!defs.ContainsKey(item.Name))
                        {
                            defs.Add(item.Name, item);

                        }
                        else
                        {
                            defs[item.Name] = item;
                        }
                    }
                });
                KLog.Log(KLogLevel.All, "Load DifficultyLabel Count:" + defs.Count);
            }
        }
        public DifficultyLabelDef GetLabelDef(string name)
        {
            GException.G_Assert(defs.ContainsKey(name), name);
            DifficultyLabelDef def = defs[name];
            if (!def._Init)
            {

                // An unresolved definition inherits from its Parent, which is itself resolved
                // recursively, or from the shared _Base when no Parent is given.
                DifficultyLabelDef pDef = DifficultyLabelDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                    pDef = GetLabelDef(def.Parent);
                def = GameUlt.InheritClass<DifficultyLabelDef>(def, pDef);
                def._Init = true;
            }
            return def;
        }

        public override void Destroy()
        {
            // The static definitions stay loaded after Destroy; only Instance is cleared.
            Instance = null;
        }

        public class DifficultyPack
        {

            public string Seed = null;
            public Dictionary<string, int> LabelSelect = new Dictionary<string, int>();
            /// <summary>
            /// Merges into the target: keys found only in the target are kept, and matching keys
            /// are overwritten.
            /// </summary>
            public void CopyTo(DifficultyPack p)
            {
                p.Seed = this.Seed;

                foreach (var item in LabelSelect)
                {
                    p.LabelSelect[item.Key] = item.Value;
                }
            }
            public void SetLabelSelect(string name, int s)
            {
                LabelSelect[name] = s;
            }
            public bool HasLableSelect(string name)
            {
                return LabelSelect.ContainsKey(name);
            }
            public int GetLabelSelect(string name)
            {
                // An unselected label reads as index 0.
                int tmp = 0;
                LabelSelect.TryGetValue(name, out tmp);
                return tmp;
            }
            public float GetSelectValue(string name, int index = 0)
            {
                var def = DifficultyMgr.Instance.GetLabelDef(name);
                // Takes the entry at the selected index from the label's Values, splits its text
                // on commas and parses the requested part with invariant culture. For example,
                // "0.5,2" at index 1 yields 2.
                string value = def.Values[GetLabelSelect(name)].Value;
                var values = value.Split(',');

                return float.Parse(values[index], System.Globalization.CultureInfo.InvariantCulture);
            }

        }
    }



}
