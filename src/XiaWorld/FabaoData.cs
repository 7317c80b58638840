/*
 * Holds the saved stats of a fabao item and the IDs of the battle fabaos it currently has in play.
 * Init rolls the stat table PS once. It starts from a base table chosen by kind, stacks effects
 * from the stuff's, the item's and the element's physical labels, then scales by rate, quality,
 * art and a random roll. After deserialization LoadInit must run to restore Owner and to rebuild
 * the modifier totals from PSModifierName. GetProperty reads stats back with a god-count bonus on
 * attack power, and GetNpcPropertyFinalValue merges the modifier totals with an Npc's own property
 * data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{

    /// <summary>
    /// Only members marked JsonProperty are saved; Owner, dicProperty, the modifier def and the
    /// cached item def are rebuilt or looked up again after load.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FabaoData
    {
        /// <summary>
        /// Holds FabaoMgr IDs of the battle fabaos made from this item; AfterLoad removes IDs whose
        /// owner is gone, and null and empty both count as not fighting.
        /// </summary>
        [JsonProperty]
        public List<int> FightIDs;
        /// <summary>
        /// Saved name of PSModifierDef; LoadInit looks the def up again by this name.
        /// </summary>
        [JsonProperty]
        public string PSModifierName;
        /// <summary>
        /// Stats keyed by the int value of g_emFaBaoP, filled by Init and overwritten by
        /// SetProperty.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, float> PS = new Dictionary<int, float>();
        /// <summary>
        /// Per-name totals summed over the modifier def's properties; null when no def or no
        /// property list is set.
        /// </summary>
        private Dictionary<string, ModifierPropertyData> dicProperty;
        ModifierDef _psmodifierdef;
        public FabaoData()
        {
        }
        [JsonProperty]
        public g_emItemLable Kind { get; private set; }
        [JsonProperty]
        public string Oitem { get; private set; }
        public bool IsFighting
        {
            get
            {
                return FightIDs != null && FightIDs.Count > 0;
            }
        }
        [JsonProperty]
        public int TrailID { get; private set; }
        [JsonProperty]
        public string OName { get; set; }
        [JsonProperty]
        public int GodCount { get; private set; }
        public ItemThing Owner { get; private set; }
        /// <summary>
        /// Setting a def records its name for saving and adds every property entry into
        /// dicProperty. Existing totals are added to, not reset, so two entries with the same name
        /// sum (AddP 0.1 and 0.2 give 0.3), and assigning again adds onto what is there; assigning
        /// null clears the totals.
        /// </summary>
        public ModifierDef PSModifierDef
        {
            get { return _psmodifierdef; }
            set
            {
                _psmodifierdef = value;
                PSModifierName = value == null ? null : value.Name;
                if (_psmodifierdef == null || _psmodifierdef.Properties == null)
                {
                    dicProperty = null;
                    return;
                }
                if (dicProperty == null)
                {
                    dicProperty = new Dictionary<string, ModifierPropertyData>();
                }

                foreach (var item in _psmodifierdef.Properties)
                {
                    var key = item.Name;
                    ModifierPropertyData data = null;
                    if (!dicProperty.ContainsKey(key))
                    {
                        data = new ModifierPropertyData()
                        {
                            Name = key,
                            AddP = 0,
                            AddV = 0,
                            BAddP = 0,
                            BAddV = 0,
                        };
                        dicProperty[key] = data;
                    }
                    else
                    {
                        data = dicProperty[key];
                    }
                    data.AddP += item.AddP;
                    data.AddV += item.AddV;
                    data.BAddP += item.BAddP;
                    data.BAddV += item.BAddV;
                }
            }
        }


        /// <summary>
        /// Returns the summed entry for name, or null when no def is set or it lists no such
        /// property.
        /// </summary>
        public ModifierPropertyData GetOwnerProperty(string name)
        {
            ModifierPropertyData data = null;
            if (dicProperty != null)
            {
                dicProperty.TryGetValue(name, out data);
            }
            return data;
        }

        /// <summary>
        /// Creates the list on first use and ignores an id already present, so each battle fabao is
        /// listed once.
        /// </summary>
        public void AddFightID(int id)
        {
            if (FightIDs == null)
            {
                FightIDs = new List<int>();
            }
            if (FightIDs.Contains(id))
            {
                return;
            }
            FightIDs.Add(id);
        }
        /// <summary>
        /// Does nothing when no ID was ever added or the id is absent.
        /// </summary>
        public void RemoveFightID(int id)
        {
            if (FightIDs == null) { return; }
            FightIDs.Remove(id);
        }
        /// <summary>
        /// Gives one of four results: 0 without an Npc; the Npc's own value when the modifier has
        /// nothing for name; a PropertyMgr computation from the modifier totals alone when the Npc
        /// has no data for name; otherwise the data's ow value if set, else a computation with the
        /// Npc's add and base values added to the modifier's.
        /// </summary>
        public float GetNpcPropertyFinalValue(Npc OwnerNpc, string name)
        {
            if (OwnerNpc == null) { return 0; }

            var data = GetOwnerProperty(name);
            if (data == null)
            {
                //没有添加属性 直接获取
                return OwnerNpc.GetProperty(name);
            }

            var etvalue = OwnerNpc.PropertyMgr.GetGetPropertyData(name);
            if(etvalue == null)
            {
                //没有这个属性 独立计算
                return PropertyMgr.Instance.GetProperty(name, OwnerNpc,data.AddV,data.AddP,data.BAddV, data.BAddP);
            }else if (etvalue.ow != null && etvalue.ow != null)
            {
                // A set ow value overrides both the modifier totals and the Npc's own additions.
                return etvalue.ow.Value;
            }
            
            //叠加计算
            return PropertyMgr.Instance.GetProperty(name, OwnerNpc, data.AddV + etvalue.addv, data.AddP + etvalue.addp, data.BAddV + etvalue.basev, data.BAddP + etvalue.basep);
        }
        ThingDef _oitemdegf;
        /// <summary>
        /// Looked up on first read and cached; stays null when Oitem is empty, and a null lookup is
        /// tried again on the next read.
        /// </summary>
        public ThingDef OitemDef
        {
            get
            {
                if (_oitemdegf == null && !string.IsNullOrEmpty(Oitem))
                {
                    _oitemdegf = ThingMgr.Instance.GetDef(g_emThingType.Item, Oitem);
                }
                return _oitemdegf;
            }
        }
        /// <summary>
        /// Run after loading a save: it sets Owner, which the stat code reads, and reassigns
        /// PSModifierDef so that dicProperty is rebuilt.
        /// </summary>
        public void LoadInit(ItemThing it)
        {
            Owner = it;
            if (PSModifierName != null)
            {
                PSModifierDef = ModifierMgr.Instance.GetDef(PSModifierName);
            }
        }
        /// <summary>
        /// Also reports the new total to the achievement check on every call.
        /// </summary>
        public void AddGodCount(int c = 1)
        {
            GodCount += c;
            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.FabaoGod, GodCount);

        }
        /// <summary>
        /// One percent per god count: 5 gives 1.05, and zero or negative counts give 1.
        /// </summary>
        public float GetGodAddtion()
        {
            if (GodCount <= 0)
            {
                return 1;
            }
            return 1 + GodCount * 0.01f;
        }
        /// <summary>
        /// Computes a stat from the fight base table whatever Kind is. It applies the same floors
        /// and scaling as Init, but no label effects, no random roll and no attack-power floor of
        /// 1.
        /// </summary>
        public float GetBaseValue(g_emFaBaoP p)
        {
            // Rate 10 gives 0.5 + 1.5 = 2.0; Rate 12 gives 0.5 + 1.8 + 0.75 = 3.05, a jump at 12.
            float valuerate = 0.5f + 0.15f * Owner.Rate;
            if (Owner.Rate >= 12)
            {
                valuerate += 0.75f;
            }
            float qualityrate = 0.5f + Owner.GetQuality() * 0.5f;
            float artrate = Owner.IsArt ? 1.2f : 1;
            var BaseP = FightDefine.FightFaBaoBaseP;
            var v = BaseP[p];
            switch (p)
            {
                // These five stats ignore rate, quality and art; four of them have a lower bound.
                case g_emFaBaoP.Scale:// same
                    return Mathf.Max(v, 0.4f);
                case g_emFaBaoP.AttackRate:// same
                    return Mathf.Max(v, 0.2f);
                case g_emFaBaoP.RotSpeed:// same
                    return Mathf.Max(v, 80);
                case g_emFaBaoP.MoveSpeed:// same
                    return Mathf.Max(v, 10);
                case g_emFaBaoP.TailLenght:// same
                    return v;
                case g_emFaBaoP.MaxRotAngle:
                case g_emFaBaoP.AccRange:
                case g_emFaBaoP.MaxSpeed:
                case g_emFaBaoP.AccTime:
                case g_emFaBaoP.GroupRadius:
                case g_emFaBaoP.Height:
                case g_emFaBaoP.Weight:
                case g_emFaBaoP.GDHurt:
                case g_emFaBaoP.JFSpeed:
                case g_emFaBaoP.HeightMaxA:
                case g_emFaBaoP.HeightV0:
                case g_emFaBaoP.VHeight:
                case g_emFaBaoP.AttackPower:
                // Every other stat is scaled by the product of the three rates, floored at 0.4.
                // For example, Rate 10, quality 1 and no art give 2.0 * 1.0 * 1 = 2.0, doubling
                // the base.
                default:
                    return v * Mathf.Max(0.4f, valuerate * qualityrate * artrate);
            }
        }

        /// <summary>
        /// Adds each effect of the named label into adddata under its kind. Index 0 sums the
        /// fraction that Init multiplies by, index 1 the flat amount it adds. A label not found, or
        /// one with no effects, adds nothing.
        /// </summary>
        private void Init_ParsePhysicalLabel(Dictionary<int, float[]> adddata, string lablename)
        {
            var lable = ThingMgr.Instance.GetPhysicalLable(lablename);
            if (lable != null && lable.Effects != null)
            {
                foreach (var item in lable.Effects)
                {
                    if (!adddata.ContainsKey((int)item.Kind))
                    {
                        adddata[(int)item.Kind] = new float[2];
                    }
                    var value = adddata[(int)item.Kind];
                    value[0] += item.Addp;
                    value[1] += item.Addv;

                }
            }
        }

        /// <summary>
        /// Rolls a new fabao's stats. Owner's rate, quality, art and element are read here, so they
        /// must already be set.
        /// </summary>
        public void Init(ItemThing it, ThingDef oitemdef, string oStuffname, g_emItemLable kind)
        {
            // oitemdef must not be null, since its Name is read first.
            Oitem = oitemdef.Name;
            Owner = it;
            Kind = kind;
            Dictionary<g_emFaBaoP, float> BaseP = null;
            switch (kind)
            {
                case g_emItemLable.FightFabao:
                    BaseP = FightDefine.FightFaBaoBaseP;
                    break;
                case g_emItemLable.TreasureFabao:
                    BaseP = FightDefine.TreasureFabaoBaseP;
                    break;
            }
            // Only FightFabao and TreasureFabao select a base table; any other kind leaves BaseP
            // null at this point.
            GException.G_Assert(BaseP != null, null);
            var adddata = new Dictionary<int, float[]>();
            // Effects stack from the stuff item, the source item and the element into one table,
            // so the same kind from several sources adds up.
            if (!string.IsNullOrEmpty(oStuffname))
            {
                var stufflabledef = ThingMgr.Instance.GetDef(g_emThingType.Item, oStuffname);
                if (stufflabledef.Item.PhysicalLables != null)
                {
                    foreach (var item in stufflabledef.Item.PhysicalLables)
                    {
                        Init_ParsePhysicalLabel(adddata, item);
                    }
                }
            }

            if (oitemdef.Item.PhysicalLables != null)
            {
                foreach (var item in oitemdef.Item.PhysicalLables)
                {
                    Init_ParsePhysicalLabel(adddata, item);
                }
            }

            // Exactly one element label is applied; any element other than the five listed uses
            // the None label.
            switch (it.ElementKind)
            {
                case g_emElementKind.Jin:
                    Init_ParsePhysicalLabel(adddata, "PhysicalLables_Jin");
                    break;
                case g_emElementKind.Mu:
                    Init_ParsePhysicalLabel(adddata, "PhysicalLables_Mu");
                    break;
                case g_emElementKind.Shui:
                    Init_ParsePhysicalLabel(adddata, "PhysicalLables_Shui");
                    break;
                case g_emElementKind.Huo:
                    Init_ParsePhysicalLabel(adddata, "PhysicalLables_Huo");
                    break;
                case g_emElementKind.Tu:
                    Init_ParsePhysicalLabel(adddata, "PhysicalLables_Tu");
                    break;
                default:
                    Init_ParsePhysicalLabel(adddata, "PhysicalLables_None");
                    break;
            }

            // Same rate factors as GetBaseValue, worked there.
            float valuerate = 0.5f + 0.15f * Owner.Rate;
            if (Owner.Rate >= 12)
            {
                valuerate += 0.75f;
            }
            float qualityrate = 0.5f + Owner.GetQuality() * 0.5f;
            float artrate = Owner.IsArt ? 1.2f : 1;
            foreach (var item in BaseP)
            {
                var pvalue = item.Value;//基本属性节
                if (adddata.ContainsKey((int)item.Key))
                {
                    // Labels act before the roll: base 10 with effects [0.2, 3] becomes 10 * 1.2 +
                    // 3 = 15.
                    pvalue = pvalue * (1 + adddata[(int)item.Key][0]) + adddata[(int)item.Key][1];
                }
                // Each stat gets its own roll from World.RandomRange(0.75f, 1.15f), so items made
                // from the same inputs differ.
                pvalue *= World.RandomRange(0.75f, 1.15f);
                switch (item.Key)
                {
                    case g_emFaBaoP.Scale:// same
                        PS[(int)item.Key] = Mathf.Max(pvalue, 0.4f);
                        break;
                    case g_emFaBaoP.AttackRate:// same
                        PS[(int)item.Key] = Mathf.Max(pvalue, 0.2f);
                        break;
                    case g_emFaBaoP.RotSpeed:// same
                        PS[(int)item.Key] = Mathf.Max(pvalue, 80);
                        break;
                    case g_emFaBaoP.MoveSpeed:// same
                        PS[(int)item.Key] = Mathf.Max(pvalue, 10);
                        break;
                    case g_emFaBaoP.TailLenght:// same
                        PS[(int)item.Key] = pvalue;
                        break;
                    case g_emFaBaoP.MaxRotAngle:
                    case g_emFaBaoP.AccRange:
                    case g_emFaBaoP.MaxSpeed:
                    case g_emFaBaoP.AccTime:
                    case g_emFaBaoP.GroupRadius:
                    case g_emFaBaoP.Height:
                    case g_emFaBaoP.Weight:
                    case g_emFaBaoP.GDHurt:
                    case g_emFaBaoP.JFSpeed:
                    case g_emFaBaoP.HeightMaxA:
                    case g_emFaBaoP.HeightV0:
                    case g_emFaBaoP.VHeight:
                    case g_emFaBaoP.AttackPower:
                    default:
                        PS[(int)item.Key] = pvalue * Mathf.Max(0.4f, valuerate * qualityrate * artrate);
                        break;
                }
                // After scaling, attack power is also floored at 1.
                if (item.Key == g_emFaBaoP.AttackPower)
                {
                    PS[(int)item.Key] = Mathf.Max(1, PS[(int)item.Key]);
                }
            }
            // Treasure fabaos also add one or two random equip properties to the owning item.
            if (kind == g_emItemLable.TreasureFabao)
            {
                //添加属性
                int count = 1;
                // Chance is quality / 3 + valuerate - 1; quality 1 at Rate 10 gives about 0.33 +
                // 2.0 - 1 = 1.33.
                if (World.RandomRate(this.Owner.GetQuality() / 3.0f + valuerate - 1.0f))
                {
                    //品质附加
                    count = 2;
                }
                for (int i = 0; i < count; i++)
                {
                    //有几率双属性
                    var pname = PropertyMgr.Instance.RandomProperty(i == 0 ? oitemdef.Name.GetHashCode() : 0);
                    // Quality 1, no art and Rate 10 give (0.01 + 0.1) * 2.0 = 0.22 before the 0.7
                    // to 1.3 roll.
                    Owner.AddEquiptData(pname, 0, (0.01f + this.Owner.GetQuality() * 0.1f) * artrate * valuerate * World.RandomRange(0.7f, 1.3f));
                }
            }
            if (kind == g_emItemLable.FightFabao)
            {
                MakeTrailID();
            }
        }

        /// <summary>
        /// Below rate 8, or with no element, the ID comes from RandomRange(6, 9), replaced with
        /// chance 0.8 by the element value minus 1 when there is an element. From rate 8 with an
        /// element it is a tens digit from RandomRange(1, 5) plus the element value, so element 3
        /// with a roll of 2 gives 23.
        /// </summary>
        private void MakeTrailID()
        {
            if (Owner.Rate < 8 || Owner.ElementKind == g_emElementKind.None)
            {
                TrailID = World.RandomRange(6, 9);
                if (Owner.ElementKind != g_emElementKind.None && World.RandomRate(.8f))
                {
                    TrailID = (int)Owner.ElementKind - 1;
                }
            }
            else if (Owner.ElementKind != g_emElementKind.None)
            {
                TrailID = World.RandomRange(1, 5) * 10 + (int)Owner.ElementKind;
            }
        }

        /// <summary>
        /// Missing stats read as 0. Only attack power gets the god bonus, so a stored 10 with 5
        /// gods reads 10.5.
        /// </summary>
        public float GetProperty(g_emFaBaoP p)
        {
            float r = 0;
            PS.TryGetValue((int)p, out r);
            if (p == g_emFaBaoP.AttackPower)
            {
                r *= GetGodAddtion();
            }
            return r;
        }

        /// <summary>
        /// Stores v as is; GetProperty still applies the god bonus to attack power when it is read.
        /// </summary>
        public void SetProperty(g_emFaBaoP p, float v)
        {
            PS[(int)p] = v;
        }
    }
}
