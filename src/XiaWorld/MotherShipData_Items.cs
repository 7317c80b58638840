/*
 * Defines the item-specific blocks of a thing definition. ItemData groups the nested item data,
 * and EquipData holds weapon and armor stats. FengshuiItemData holds placement requirements, and
 * its CheckActive decides whether a placed item currently meets all of them. FengshuiItemData also
 * carries short JsonProperty keys, so the same fields can be filled from XML by name or from JSON
 * by key. Numeric fields keep their minimum value when absent, and each _Base instance supplies
 * defaults.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace XiaWorld
{
    public class ItemData
    {      
        [XmlAttribute()]
        public g_emItemKind Kind;       //物品种类

        [XmlAttribute()]
        public g_emItemLable Lable;     //物品标签

        public ItemDataBeMaterial BeMaterial;

        public ThingBeMadeData BeMade;

        public RotData Rot;

        public FoodData Food;

        public DrugData Drug;

        public ElixirData Elixir;

        public EquipData Equip;

        public FengshuiItemData Fengshui;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<string> PhysicalLables;

        public int NotRandom = int.MinValue;    //不参与随机生成

        public float FuelMultiplier = float.MinValue;   //燃料倍数

        public int IsWater = int.MinValue;      //水类

        public string FabaoSuffix;              //法宝后缀

        public int NotFengshuiItem = int.MinValue;

        public string LingPlantName;            //法灵植物名

        /// <summary>
        /// FabaoSuffix is looked up through TFMgr only once, when the static _Base is initialized.
        /// </summary>
        public static ItemData _Base = new ItemData
        {
            NotRandom = 0,
            FabaoSuffix = TFMgr.Get("法宝"),
            FuelMultiplier = 1f,
            IsWater = 0,
            NotFengshuiItem = 0
        };
    }

    public class FengshuiItemData
    {
        [JsonProperty("EK")]
        public g_emElementKind ElementKind;     //要求元素

        [JsonProperty("RK")]
        public g_emRoomKind RoomKind;           //要求房间

        [JsonProperty("L")]
        public g_emFengshuiItemLocal Localtion; //摆放型器物 要求摆放位置

        [JsonProperty("RF")]
        public g_emFengshuiRank RoomFengshui;   //房间品质要求

        [JsonProperty("S")]
        [XmlArrayItem("li")]
        public System.Collections.Generic.List<int> Specials;   //特殊类型

        [JsonProperty("MD")]
        [XmlArrayItem("li")]
        public System.Collections.Generic.List<string> Modifiers; //效果特效

        /// <summary>
        /// XML ignores this field, so the list can only come from JSON, under the key MS.
        /// </summary>
        [JsonProperty("MS")]
        [XmlIgnore]
        public System.Collections.Generic.List<float> ModifierScale;   //效果特效数值表现倍数

        public float AddV = float.MinValue;             //附加价值

        [JsonProperty("EP")]
        public float ElementPower = float.MinValue;     //元素要求

        [JsonProperty("RL")]
        public int RoomLevel = int.MinValue;            //房间尺寸等级要求

        public static FengshuiItemData _Base = new FengshuiItemData
        {
            AddV = 0f,
            ElementPower = 0f,
            RoomLevel = 0
        };

        /// <summary>
        /// Returns 1 when the list is missing or the index is at or past its end. With scales [2,
        /// 0.5], index 1 gives 0.5 and index 2 gives 1. The index must be zero or more.
        /// </summary>
        public float GetModidierScale(int index)
        {
            if (ModifierScale == null || ModifierScale.Count <= index)
                return 1f;

            return ModifierScale[index];
        }

        //摆放型切换状态
        public bool CheckActive(ItemThing item,System.Collections.Generic.Dictionary<g_emRoomKind, System.Collections.Generic.List<int>> RoomKindKeys)
        {
            // Each check below returns false at the first unmet requirement, so the method returns
            // true only when every check passes. RoomKindKeys maps a room kind to a list of grid
            // keys and is used by the location codes from 100 up. This first gate needs item.AtG
            // to be true and the item to be inside a room whose FengShui is nonzero.
            if (!item.AtG || item.AtRoom == null || item.AtRoom.FengShui == 0)
                return false;

            // RoomFengshui and RoomKind are checked only when they are nonzero, and RoomFengshui
            // must match exactly. RoomKind is also skipped when the room's own kind is 0.
            // Otherwise it passes when the two share any bit: a requirement of 0b0110 and a room
            // of 0b0100 give 0b0100, which is greater than 0.
            AreaRoom room = item.AtRoom;

            //检查房间评价要求
            if (RoomFengshui != 0 && RoomFengshui != room.FengShui)
                return false;

            //检查特定房间类型要求
            if (RoomKind != 0 && room.RoomKind != 0 && (int)(room.RoomKind & RoomKind) <= 0)
                return false;

            //检查房间等级要求
            if(RoomLevel > 0)
            {
                // The room's grid count is mapped through the FSItemRoomLevel table, and the
                // resulting level must equal RoomLevel exactly, not merely reach it.
                if (GameDefine.GetValueByMap(GameDefine.FSItemRoomLevel, room.m_lisGrids.Count) != RoomLevel)
                    return false;
            }

            //检查元素属性要求
            if(ElementKind != 0)
            {
                // The power of the required element at the item's grid must be at least
                // ElementPower.
                if (item.map.GetElementPower(item.Key, ElementKind) < ElementPower)
                    return false;
            }

            //检查各种几何方位要求
            if(Localtion != 0)
            {
                // Codes below 100 describe the surroundings. Codes 100 to 106 require a nearby
                // room of kind 1 << (code − 100). The remaining codes below 207 keep rooms of kind
                // 1 << (code − 200) away. Codes of 207 and up pass this step.
                if((int)Localtion < 100)
                {
                    if (Localtion == g_emFengshuiItemLocal.BesideDoor)
                    {
                        bool hasDoor = false;
                        // BesideDoor needs a door building on any grid that GetAroundGrid returns
                        // within distance 1.
                        foreach(var k in GridMgr.Inst.GetAroundGrid(item.Key, 1, false))
                        {
                            Thing d = item.map.Things.GetThingAtGrid(k, g_emThingType.Building);
                            if(d != null && d.def.Building.IsDoor > 0)
                            {
                                hasDoor = true;
                                break;
                            }
                        }
                        if (!hasDoor)
                            return false;
                    }
                    else
                    {
                        // Counts room-forming buildings and plants on the four neighbouring grids,
                        // so a grid holding both adds 2. Corner needs exactly 2, CornerThree
                        // exactly 3, StickingWall at least 1 and DontStickingWall none. Other
                        // codes below 100 pass.
                        int DDCount = 0;
                        foreach(var k in GridMgr.Inst.GetFourWay(item.Key))
                        {
                            Thing d = item.map.Things.GetThingAtGrid(k, g_emThingType.Building);
                            if (d != null && d.def.Building.CanMakeRoom > 0)
                                ++DDCount;

                            d = item.map.Things.GetThingAtGrid(k, g_emThingType.Plant);
                            if (d != null && d.def.Plant.CanMakeRoom > 0)
                                ++DDCount;
                        }

                        switch (Localtion)
                        {
                            case g_emFengshuiItemLocal.Corner:
                                if (DDCount != 2)
                                    return false;
                                break;
                            case g_emFengshuiItemLocal.CornerThree:
                                if (DDCount != 3)
                                    return false;
                                break;
                            case g_emFengshuiItemLocal.StickingWall:
                                if (DDCount <= 0)
                                    return false;
                                break;
                            case g_emFengshuiItemLocal.DontStickingWall:
                                if (DDCount > 0)
                                    return false;
                                break;
                        }
                    }
                }
                else if((int)Localtion < 107)
                {
                    // For example, code 103 gives 1 << 3 = 8. The item passes only when that room
                    // kind has an entry and one of its surrounding grids is in the entry's key
                    // list.
                    g_emRoomKind rk = (g_emRoomKind)(1 << ((int)Localtion - 100));
                    System.Collections.Generic.List<int> sp;
                    if (!RoomKindKeys.TryGetValue(rk, out sp))
                        return false;

                    bool hasad = false;
                    foreach(var k in GridMgr.Inst.GetAroundGrid(item.Key, 1, false))
                    {
                        if(sp.Contains(k))
                        {
                            hasad = true;
                            break;
                        }
                    }
                    if (!hasad)
                        return false;
                }
                else if((int)Localtion < 207)
                {
                    g_emRoomKind rk = (g_emRoomKind)(1 << ((int)Localtion - 200));
                    System.Collections.Generic.List<int> sp;
                    if (RoomKindKeys.TryGetValue(rk, out sp))
                    {
                        foreach (var k in sp)
                        {
                            // Any grid of that room kind within a squared distance below 32 (about
                            // 5.66 grids) fails the item. When the dictionary has no entry for the
                            // kind, this check passes.
                            if (GridMgr.Inst.sqrDistance(k, item.Key) < 32)
                                return false;
                        }
                    }
                }
            }

            //检查特殊类型设定
            if(Specials != null)
            {
                // Every listed special ID must pass FengshuiItemSpecialCheck against the object
                // that ThingMgr returns for that ID.
                foreach (int sid in Specials)
                {
                    if (!FengshuiItemSpecialCheck.Check(item, ThingMgr.Instance.GetFengshuiItemSpecial(sid)))
                        return false;
                }
            }

            return true;
        }
    }

    public class EquipData
    {
        [XmlArrayItem("li")]
        public System.Collections.Generic.List<NpcDamagePackUnit> AtkDamage;//(人物状态-普通攻击的伤害)

        public string AttackSkill;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<ItemEquptData> EquptData;

        public string ToolModifier;

        public string Modifier;

        public g_emWeaponKind WeaponKind;   //武器种类

        public float AttackSpeed = float.MinValue;//(武器-攻速)

        public float AttackRange = float.MinValue;//(武器-攻击范围)

        public float Damage = float.MinValue;       //(武器-伤害)

        public float ArmorLingShield = float.MinValue;//(装备-防护罩值（加上去的防护盾数值）)

        public float TemperatureMaxAdd = float.MinValue;//(装备-加温度上限（提升的生存温度上限）)

        public float TemperatureMinAdd = float.MinValue;//(装备-加温度下限（提升的生存温度下限）)

        public string ModPath;

        public string NpcMod;

        public int ModelID = int.MinValue;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<AtkAniData> AtkAnis;//附加攻击动作(动作名,打击点)

        public float PropertyScaleFromStuff = float.MinValue;   //材料加成比例

        /// <summary>
        /// One extra attack animation entry, with Name, HitPoint and Bip read from attributes of a
        /// single element.
        /// </summary>
        public class AtkAniData
        {
            [XmlAttribute()]
            public string Name;
            [XmlAttribute()]
            public int HitPoint;
            [XmlAttribute()]
            public string Bip;
        }

        /// <summary>
        /// Defaults are NormalAttack as the attack skill, an attack range of 1.5, and zero for
        /// damage, speed and bonuses. Lists and strings other than AttackSkill stay null here.
        /// </summary>
        public static EquipData _Base = new EquipData
        {
            AttackSkill = "NormalAttack",
            PropertyScaleFromStuff = 0f,
            TemperatureMaxAdd = 0f,
            TemperatureMinAdd = 0f,
            ArmorLingShield = 0f,
            Damage = 0f,
            AttackSpeed = 0f,
            AttackRange = 1.5f,
            ModelID = 0
        };
    }
}
