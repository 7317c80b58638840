/*
 * Models one stack of items on the map and the state that follows it through finding, stacking,
 * rotting, power-ups and conversion into other item kinds. New items start unfound and disabled.
 * FoundMe registers the item with the warehouse, and OnChangeCount then forwards later count
 * changes there. OnPutToGround decides once whether the item becomes a fengshui object. The
 * FengshuiItem getter generates the fengshui data lazily through MakeFengshuiItemData. Split moves
 * count and Ling into a new item and copies the fields that affect stacking, while OnStep applies
 * rot damage and OnDeath handles drops.
 */
using System;
using System.Collections.Generic;
using DORROTIX;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// Only members marked JsonProperty are saved because of the opt-in serialization, so
    /// InWhoseBag, InWhoseHand, EquipByWho, IsNormalWeapon, View, RotSpeed and Add2Warehouse are
    /// rebuilt at runtime and not saved.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemThing : Thing
    {
        /// <summary>
        /// False until FoundMe runs. It gates Actable, warehouse registration in OnPutToGround and
        /// count syncing in OnChangeCount.
        /// </summary>
        [JsonProperty]
        public bool BeFound { get; private set; }

        /// <summary>
        /// A countdown in seconds, set in OnInit as DaysToRotStart times DAY_SECOND and reduced by
        /// dt in OnStep. Rot damage starts only once it reaches zero or below.
        /// </summary>
        [JsonProperty]
        public float RotStartDay { get; private set; }

        /// <summary>
        /// AttackSpeed, LingShield and the two temperature fields are filled by OnInheritFromStuff
        /// from the equip definition plus the main material's bonuses.
        /// </summary>
        [JsonProperty]
        public float AttackSpeed { get; private set; }
        [JsonProperty]
        public float LingShield { get; private set; }

        [JsonProperty]
        public float TempMaxAdd { get; private set; }

        [JsonProperty]
        public float TempMinAdd { get; private set; }

        /// <summary>
        /// A non-null value makes the item a magic treasure (IsFaBao). It also switches the view
        /// template and texture in OnDraw and changes MaxLing.
        /// </summary>
        [JsonProperty]
        public FabaoData Fabao { get; private set; }

        /// <summary>
        /// When non-empty, ElementKind and GetDesc come from EsotericaMgr instead of the
        /// definition, and OnDeath removes the entry from EsotericaMgr.
        /// </summary>
        [JsonProperty]
        public string EsotericaID { get; private set; }

        /// <summary>
        /// Set by SetArtData. When true, GetEquptColor returns null so no material tint is applied.
        /// </summary>
        [JsonProperty]
        public bool SArt { get; private set; }
        
        /// <summary>
        /// OnPutToGround resets this to 0 each time the item lands.
        /// </summary>
        [JsonProperty]
        public int TaskFlag { get; set; }

        /// <summary>
        /// Set when a soul crystal raises Rate to 3 or more and shows the item ray. OnSelected
        /// clears it and hides the ray.
        /// </summary>
        [JsonProperty]
        public bool NeedClick { get; set; }

        /// <summary>
        /// Holds the ID of a building that OnDestroy removes together with this item.
        /// </summary>
        [JsonProperty]
        public int PackBuilding { get; set; }

        /// <summary>
        /// Created lazily by AddEquiptData, so it stays null on items that never received equip
        /// data.
        /// </summary>
        [JsonProperty]
        public List<ItemEquptData> EquptData;

        [JsonProperty]
        public int Bind2Npc;

        /// <summary>
        /// Raised by SoulCrystalYouPowerUp. Any positive value blocks stacking, and the value adds
        /// to the exponent of both soul crystal success chances.
        /// </summary>
        [JsonProperty]
        public int YouPower;

        /// <summary>
        /// Incremented by SoulCrystalLingPowerUp. Any positive value blocks stacking.
        /// </summary>
        [JsonProperty]
        public int LingPower;

        /// <summary>
        /// Generated fengshui data. It stays null until MakeFengshuiItemData or CopyFSItemData
        /// fills it, and while it is null FengshuiItem falls back to the definition's data.
        /// </summary>
        [JsonProperty]
        private FengshuiItemData m_cFengShuiItem;

        /// <summary>
        /// Only the value 1 counts as active. OnPickUp resets it to 0 outside loading.
        /// </summary>
        [JsonProperty]
        public int FengshuiActiveState;
        /// <summary>
        /// A positive value is the ID of the NPC carrying the item. MaxLing looks that NPC up, and
        /// OnStep skips rot for bagged items.
        /// </summary>
        public int InWhoseBag;

        public int InWhoseHand;

        public int EquipByWho;

        public bool IsNormalWeapon;

        //此物能否继续堆叠
        [JsonIgnore]
        public override bool CanStack
        {
            // Stacking is refused once the item carries either soul power or FSItemState is above
            // 0. This covers active, weakened and repair fengshui objects; states -2, -1 and 0
            // still defer to the base rule.
            get
            {
                return YouPower <= 0 &&
                    LingPower <= 0 &&
                    FSItemState <= 0 && 
                    base.CanStack;
            }
        }
        
        /// <summary>
        /// OnPutToGround resolves state 0 to 1 or -1. SoulCrystalYouPowerUp can promote -1 to 1,
        /// and MakeFengshuiItemData turns 3 into 2 while generating stronger data.
        /// </summary>
        [JsonProperty]
        //风水物件状态
        //-2:无风水效应
        //-1:不作为风水物
        //0:初始状态(尚未确定是否为风水物)
        //1:激活状态(风水物且可以起效)
        //2:失效状态(风水物自性削弱，不起效，可修复)
        //3:修复物件(-2->2随机，否则->1)
        public int FSItemState { get; set; }

        public bool FengshuiActive { get { return FengshuiActiveState == 1; } }

        /// <summary>
        /// The part of the stack not held by Lock. Split asserts that the requested count does not
        /// exceed it.
        /// </summary>
        public int FreeCount { get { return Lock.FreeCount; } }

        /// <summary>
        /// Created on the first OnDraw and cleared by OnClearDraw, so it is null whenever the item
        /// is not drawn and each caller checks it.
        /// </summary>
        public ItemView View { get; private set; }

        /// <summary>
        /// Recomputed on every OnStep. It stays 0 when the item is off the ground, bagged or has no
        /// rot data.
        /// </summary>
        public float RotSpeed { get; private set; }

        /// <summary>
        /// True once the item is registered with the warehouse. OnChangeCount only forwards count
        /// deltas while it is set.
        /// </summary>
        public bool Add2Warehouse { get; set; }

        //风水道具
        public FengshuiItemData FengshuiItem
        {
            // Generation happens only when the state is above 0 and the definition has no fengshui
            // data of its own. Otherwise the generated data, if present, wins over the
            // definition's; when neither exists the result is null.
            get
            {
                //尚未确定
                if (FSItemState > 0 && def.Item.Fengshui == null && m_cFengShuiItem == null)
                {
                    //生成风水属性
                    MakeFengshuiItemData();
                }
                //默认定义的提升，默认值不会为0
                return m_cFengShuiItem != null ? m_cFengShuiItem : def.Item.Fengshui;
            }
        }

        /// <summary>
        /// Used where no map or count is supplied, such as deserialization. Unlike the other
        /// constructor it sets nothing itself.
        /// </summary>
        public ItemThing() { }
        /// <summary>
        /// New items are unfound and ActDisable is true, which makes OnDraw show the ban icon. Both
        /// locks are sized to the starting count.
        /// </summary>
        public ItemThing(Map _map, int count = 1) : base(g_emThingType.Item, _map, g_emThingDir.Down)
        {
            BeFound = false;

            Count = count;

            ActDisable = true;

            Lock = new LockTool(Count, this);

            CMDLock = new LockTool(Count, this);
        }

        /// <summary>
        /// Follows the drawn sprite while a view exists, and falls back to the grid position Pos
        /// otherwise.
        /// </summary>
        public override Vector3 ViewPos
        {
            get
            {
                if (View != null)
                    return View.MainSpr.transform.position;

                return Pos;
            }
        }

        /// <summary>
        /// An unfound item is never actable, whatever the base class allows.
        /// </summary>
        public override bool Actable
        {
            get
            {
                return base.Actable && BeFound;
            }
        }

        public bool IsFaBao { get { return Fabao != null; } }

        public bool IsEsoterica { get { return !string.IsNullOrEmpty(EsotericaID); } }

        /// <summary>
        /// Builds the localized fengshui tooltip from FengshuiItem and expects that value to be
        /// non-null. The power word is picked from the absolute AddV through
        /// FengshuiItemPowerLevel. The element clause is left empty when the element is None or its
        /// power is 0, room kind 0 uses the generic room word, and location 0 adds nothing.
        /// </summary>
        public string GetFengshuiItemDesc()
        {
            FengshuiItemData _fs = FengshuiItem;
            string _node1 = GameDefine.FSItemPowerDesc[GameDefine.GetValueByMap(GameDefine.FengshuiItemPowerLevel, Mathf.Abs(_fs.AddV))];
            string _text = string.Format(TFMgr.Get("☯[size=10]此物{0}，有镇压风水之效。其性属{1}，{2}于{3}{4}{5}方能生效。[/size]\n"),
                _node1,
                GameDefine.Element2Txt[ElementKind],
                (_fs.ElementKind == g_emElementKind.None || _fs.ElementPower == 0f) ? string.Empty : string.Format(TFMgr.Get("须处{0}{1}之境地，"), GameDefine.GetValueByMap(GameDefine.mapElementPowerDesc, _fs.ElementPower), GameDefine.FSItemElementDesc[_fs.ElementKind]),
                GameDefine.FSItemRoomLevelDesc[_fs.RoomLevel],
                _fs.RoomKind == 0 ? TFMgr.Get("房间") : GameDefine.m_RoomKindData[_fs.RoomKind].Name,
                _fs.Localtion == 0 ? string.Empty : TFMgr.Get("且") + GameDefine.mapFSItemLocalDesc[_fs.Localtion]);
            // Each special ID is resolved through ThingMgr and listed by its description.
            if (_fs.Specials != null && _fs.Specials.Count > 0)
            {
                _text += TFMgr.Get("☯[size=10]因其性特异，故另有所需：[/size]\n");
                foreach (int _n in _fs.Specials)
                {
                    FengshuiItemSpecial _special = ThingMgr.Instance.GetFengshuiItemSpecial(_n);
                    _text += string.Format("[color=#FAF4C0][size=10]   ·[i]{0}[/i][/size][/color]\n", _special.Desc);
                }
            }
            // Modifier i is paired with scale i from the same data, and modifier IDs with no
            // definition are skipped silently.
            if (_fs.Modifiers != null && _fs.Modifiers.Count > 0)
            {
                _text += TFMgr.Get("☯[size=10]此物通灵，可泽被房间内角色：[/size]\n");
                for (int i = 0; i < _fs.Modifiers.Count; i++)
                {
                    string _modid = _fs.Modifiers[i];
                    ModifierDef _mdef = ModifierMgr.Instance.GetDef(_modid);
                    if (_mdef != null)
                    {
                        List<string> _sdesc = _mdef.GetSimpleDesc(_fs.GetModidierScale(i));
                        foreach (string _txt in _sdesc)
                            _text += string.Format("[color=#CCFA00][size=10]   ·[i]{0}[/i][/size][/color]\n", _txt);
                    }
                }
            }
            return _text;
        }

        /// <summary>
        /// Both items then refer to the same FengshuiItemData object, so a later change to it shows
        /// on both.
        /// </summary>
        public void CopyFSItemData(ItemThing oitem)
        {
            m_cFengShuiItem = oitem.m_cFengShuiItem;
            FSItemState = oitem.FSItemState;
        }

        /// <summary>
        /// Returns at once if data already exists, so the result is generated only once per item.
        /// The random generator is seeded from the item ID rather than a shared one. Each roll
        /// below consumes from that same generator in a fixed order.
        /// </summary>
        public void MakeFengshuiItemData()
        {
            //已经生成过了
            if (m_cFengShuiItem != null)
                return;
            //标识是清理后重新生成的
            bool _fix = false;
            // A repair object (state 3) is regenerated as weakened (2). The _fix flag then forces
            // rate 3 and skips the extra modifiers.
            if (FSItemState == 3)
            {
                FSItemState = 2;//生成为已削弱的
                _fix = true;
            }
            GRandom _rand = new GRandom((uint)ID);
            m_cFengShuiItem = new FengshuiItemData();
            //继承Directive
            m_cFengShuiItem = GameUlt.InheritClass(m_cFengShuiItem, FengshuiItemData._Base);
            // AddV scales with rate. For example, with Rate 5 it falls in 0.5 to 1.5, and with
            // _fix it falls in 0.3 to 0.9.
            int _rate = _fix ? 3 : Rate;
            //加值至少0.1，最大0.3
            m_cFengShuiItem.AddV = _rand.RandRange(0.1f * _rate, 0.3f * _rate);
            // For elemental items the two chained 500-per-mille rolls give about 50% the reverse
            // mapping, 25% the forward mapping and 25% the item's own element. ElementPower is
            // also scaled by rate: with Rate 5 it is 15 to 60 divided by 100, so 0.15 to 0.6.
            if (ElementKind == g_emElementKind.None)
                //另外处理
                m_cFengShuiItem.ElementKind = g_emElementKind.None;
            else
            {
                //相克五行
                if (_rand.RandomPermillage(500))
                    m_cFengShuiItem.ElementKind = (g_emElementKind)GameDefine.ReverseElementBornMap[(int)ElementKind];
                //相生五行
                else if (_rand.RandomPermillage(500))
                    m_cFengShuiItem.ElementKind = (g_emElementKind)GameDefine.ElementBornMap[(int)ElementKind];
                else
                    m_cFengShuiItem.ElementKind = ElementKind;
                //五行强度0.03-0.12
                m_cFengShuiItem.ElementPower = _rand.RandRange(3f * _rate, 12f * _rate) / 100f;
            }
            //房间等级：0-5级
            m_cFengShuiItem.RoomLevel = _rand.RandRange(0, 5);
            //房间类型:20%通用，通用2-7种RoomKind = 1->7
            if (_rand.RandomPermillage(200))
                m_cFengShuiItem.RoomKind = g_emRoomKind.None;
            else
                m_cFengShuiItem.RoomKind = (g_emRoomKind)(1 << _rand.RandRange(1, 7));
            //修复
            if (m_cFengShuiItem.RoomKind == g_emRoomKind.BaoRoom || m_cFengShuiItem.RoomKind == g_emRoomKind.DanRoom)
                m_cFengShuiItem.RoomLevel = Mathf.Max(2, m_cFengShuiItem.RoomLevel);
            //位置：20%无限制，其余为各向及本房间，非通用房间本房间50%几率，储藏房间无本房间
            if (_rand.RandomPermillage(200))
                m_cFengShuiItem.Localtion = g_emFengshuiItemLocal.None;
            else if (m_cFengShuiItem.RoomKind == g_emRoomKind.None || m_cFengShuiItem.RoomKind == g_emRoomKind.StorageRoom || _rand.RandomPermillage(500))
                m_cFengShuiItem.Localtion = (g_emFengshuiItemLocal)_rand.RandRange(1, 5);

            //本房间50%1~4随机
            else if (_rand.RandomPermillage(600))
            {
                // Encodes the room kind's bit index into the location value. For example, RoomKind
                // 1<<3 = 8 gives log2 3 and Localtion 103, and the else branch gives 203 for the
                // same room.
                float _fsc = Mathf.Log((int)m_cFengShuiItem.RoomKind, 2);
                m_cFengShuiItem.Localtion = (g_emFengshuiItemLocal)(int)(_fsc + 100f);
            }
            //本房间50%需求西北
            else
            {
                //同种房间
                //RoomID
                float _fsc = Mathf.Log((int)m_cFengShuiItem.RoomKind, 2);
                m_cFengShuiItem.Localtion = (g_emFengshuiItemLocal)(int)(_fsc + 200f);
            }
            //特殊加成
            int _speciallv = GameDefine.GetValueByMap(GameDefine.FengshuiItemPowerLevel, Mathf.Abs(m_cFengShuiItem.AddV));
            int _specialcount = _rand.RandRange(0, _speciallv + 1);
            if (_specialcount > 0)
            {
                //生成
                List<int> _specials = ThingMgr.Instance.RandomFengshuiItemSpecial(_rand, _specialcount, m_cFengShuiItem.RoomKind);
                foreach (int _id in _specials)
                {
                    if (_id > 0)
                    {
                        if (m_cFengShuiItem.Specials == null)
                            m_cFengShuiItem.Specials = new List<int>();
                        m_cFengShuiItem.Specials.Add(_id);
                        //增加AddV
                        FengshuiItemSpecial _spe = ThingMgr.Instance.GetFengshuiItemSpecial(_id);
                        m_cFengShuiItem.AddV += _spe.Addtion;
                    }
                }
            }
            //修复八成是普通的
            if (!_fix && _rand.RandomPermillage(200))
            {
                //额外modifier
                m_cFengShuiItem.Modifiers = new List<string>();
                m_cFengShuiItem.ModifierScale = new List<float>();
                int _modifiercount = _rand.RandRange(1, Mathf.FloorToInt(Rate / 9 + 1) + Mathf.FloorToInt(_specialcount / 2));
                for (int i = 0; i < _modifiercount; i++)
                {
                    //随机选取
                    m_cFengShuiItem.Modifiers.Add(ModifierMgr.Instance.RandomFSItemModifier());
                    // Each further 50% roll raises the scale, which gives 1 at 50%, 2 at 25%, 3 at
                    // 12.5% and 4 at 12.5%.
                    float _scale = 1f;
                    if(_rand.RandomPermillage(500))
                    {
                        _scale = 2f;
                        if(_rand.RandomPermillage(500))
                        {
                            _scale = 3f;
                            if(_rand.RandomPermillage(500))
                            {
                                _scale = 4f;
                            }
                        }
                    }
                    m_cFengShuiItem.ModifierScale.Add(_scale);
                }
                if (m_cFengShuiItem.Specials == null)
                    m_cFengShuiItem.Specials = new List<int>();
                // A fixed special ID is appended so that Specials is non-empty whenever modifiers
                // were rolled.
                m_cFengShuiItem.Specials.Add(20000);
            }
        }

        /// <summary>
        /// Writes the backing field directly. For esoterica items the ElementKind getter still
        /// returns the esoterica's element.
        /// </summary>
        public void SetElementKind(g_emElementKind kind)
        {
            m_mElementKind = kind;
        }

        /// <summary>
        /// Reattaches loaded magic treasure data to this owning item.
        /// </summary>
        protected override void OnAfterLoad(SaveLoad.SL_Thing data)
        {
            if (Fabao != null)
            {
                Fabao.LoadInit(this);
            }
        }

        /// <summary>
        /// Items not inside a storage space get a Carry command, but only outside loading.
        /// AddCommandIfNotExist keeps the command from being added twice.
        /// </summary>
        public void FixItem()
        {
            if (SpaceThing == null && !WorldMgr.Instance.IsLoading)
            {
                //给它个背的命令
                AddCommandIfNotExist("Carry");
            }
        }

        /// <summary>
        /// Esoterica items take their element from the esoterica registry, and all other items take
        /// it from the base class.
        /// </summary>
        public override g_emElementKind ElementKind
        {
            get
            {
                if (IsEsoterica)
                    return EsotericaMgr.Instance.GetEsoterica(EsotericaID).Element;
               
                return base.ElementKind;
            }
        }

        /// <summary>
        /// An item is edible if its food part has any effect or its elixir part has any effect. For
        /// food the four amounts are summed, so a negative entry can cancel a positive one.
        /// </summary>
        public bool EatAble()
        {
            if (def.Item.Food != null)
            {
                if (def.Item.Food.Nutrition + def.Item.Food.Water + def.Item.Food.PracticeNutrition + def.Item.Food.FunAddion > 0
                    || !string.IsNullOrEmpty(def.Item.Food.Modifier)
                    || (def.Item.Food.Moods != null && def.Item.Food.Moods.Count > 0)
                    || (def.Item.Food.Damages != null && def.Item.Food.Damages.Count > 0)
                    )
                    return true;
            }

            if (def.Item.Elixir != null)
            {
                if (def.Item.Elixir.Ling > 0 || def.Item.Elixir.ZhuJi > 0 || def.Item.Elixir.TreeExp > 0
                    || def.Item.Elixir.BodyType != 0
                    || def.Item.Elixir.Reborn > 0
                    || !string.IsNullOrEmpty(def.Item.Elixir.Script)
                    || !string.IsNullOrEmpty(def.Item.Elixir.Modifier)
                    || (def.Item.Elixir.RecoveryLable != null && def.Item.Elixir.RecoveryLable.Count > 0)
                    )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fails at Rate 12 or above. The success chance is (SOULCRYSTALYOU_BASE + badd) raised to
        /// Rate + YouPower, so each level lowers it; if the base plus badd were 0.9, Rate 5 and
        /// YouPower 1 give 0.9^6 ≈ 0.53. A positive irate replaces the computed chance.
        /// </summary>
        public bool SoulCrystalYouPowerUp(float badd = 0f, float irate = 0f, int v = 1)
        {
            //超级游魂最大12
            if (Rate >= 12)
                return false;
            //需要成功率
            float _r = Mathf.Pow(GameDefine.SOULCRYSTALYOU_BASE + badd, Rate + YouPower);
            if (irate > 0f)
                _r = irate;
            if (World.RandomRate(_r))
            {
                //可吃掉自己或有可使用数量
                ItemThing _item = null;
                // A single item upgrades itself. From a stack, one item is split off and dropped
                // at the same grid Key, so the rest of the stack stays stackable.
                if (Count == 1)
                {
                    _item = this;
                }
                else
                {
                    _item = Split(1);
                    map.DropItem(_item, Key);
                    FlyLineRender.Fly(Pos, _item.Pos, 0.2f);
                }
                //一次升1级
                v = Math.Min(v, 12 - _item.Rate);
                _item.YouPower += v;
                _item.Rate += v;
                //更新高亮
                if (_item.View != null && _item.Rate >= 3)
                {
                    _item.View.ShowItemRay(GameDefine.GetRateColor(_item.Rate));
                    _item.NeedClick = true;
                }
                // A non-fengshui item (state -1) at Rate 7 or more has a chance of 0.005 times
                // Rate to become an active fengshui object. At Rate 8 that chance is 4%.
                if (_item.FSItemState == -1 && _item.Rate >= 7 && World.RandomRate(0.005f * _item.Rate))
                {
                    _item.FSItemState = 1;
                }
                //提示音
                GameWatch.Instance.PlayUIAudio("Sound/ding");
                return true;
            }
            return false;
        }

        /// <summary>
        /// A capacity below -9999 marks items that cannot take Ling power. The success chance uses
        /// the same exponent as the You power-up but SOULCRYSTALLING_BASE, and a stack is split the
        /// same way.
        /// </summary>
        public bool SoulCrystalLingPowerUp(float badd = 0f)
        {
            //在游魂/不可通灵被判定为0容量，以此判断不可通灵
            if (Accommodate < -9999f)
                return false;
            //需要成功率
            if (World.RandomRate(Mathf.Pow(GameDefine.SOULCRYSTALLING_BASE + badd, Rate + YouPower)))
            {
                //可吃掉自己或有可使用数量
                ItemThing _item;
                if (Count == 1)
                {
                    //不可遗弃
                    _item = this;
                }
                else
                {
                    _item = Split(1);
                    map.DropItem(_item, Key);
                    FlyLineRender.Fly(Pos, _item.Pos, 0.2f);
                }
                //一次升1级
                _item.LingPower++;
                // A magic treasure gets MaxLing ×1.5, AttackPower ×1.3 and LingRecover ×1.2.
                // Flight, turn, tail and attack-rate values are forced to fixed numbers, and
                // knockback values become their absolute value ×1.1. Any other item instead gains
                // 5 in AccommodateAddv.
                if (_item.IsFaBao)
                {
                    //灵容
                    float _v1 = _item.Fabao.GetProperty(Fight.g_emFaBaoP.MaxLing);
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.MaxLing, _v1 * 1.5f);
                    //法力
                    float _v2 = _item.Fabao.GetProperty(Fight.g_emFaBaoP.AttackPower);
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.AttackPower, _v2 * 1.3f);
                    //通灵速率
                    float _v3 = _item.Fabao.GetProperty(Fight.g_emFaBaoP.LingRecover);
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.LingRecover, _v3 * 1.2f);
                    //飞行速度
                    if (_item.Fabao.GetProperty(Fight.g_emFaBaoP.FlySpeed) != 10.5)
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.FlySpeed, 10.5f);
                    //转向速度
                    if (_item.Fabao.GetProperty(Fight.g_emFaBaoP.RotSpeed) != 180)
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.RotSpeed, 180f);
                    //尾焰长度
                    if (_item.Fabao.GetProperty(Fight.g_emFaBaoP.TailLenght) != 10.5)
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.TailLenght, 10.5f);
                    //攻击概率
                    if (_item.Fabao.GetProperty(Fight.g_emFaBaoP.AttackRate) != 0.3)
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.AttackRate, 0.3f);
                    //击退加成
                    float _v4 = _item.Fabao.GetProperty(Fight.g_emFaBaoP.KnockBackAddition);
                    _v4 = Math.Abs(_v4);
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.KnockBackAddition, _v4 * 1.1f);
                    //击退抗性
                    float _v5 = _item.Fabao.GetProperty(Fight.g_emFaBaoP.KnockBackResistance);
                    _v5 = Math.Abs(_v5);
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.KnockBackResistance, _v5 * 1.1f);
                    //体积
                    _item.Fabao.SetProperty(Fight.g_emFaBaoP.Scale, 1.5f);
                }
                else//附魔值
                    _item.AccommodateAddv += 5f;
                //提示音
                GameWatch.Instance.PlayUIAudio("Sound/ding");
                return true;
            }
            return false;
        }

        public void AddEquiptData(string name, float addv, float addp)
        {
            if (EquptData == null)
                EquptData = new List<ItemEquptData>();
            EquptData.Add(new ItemEquptData() { name = name, addv = addv, addp = addp });
        }

        /// <summary>
        /// Count deltas are forwarded only for found items already registered with the warehouse,
        /// and never during loading.
        /// </summary>
        protected override void OnChangeCount(int add)
        {
            if (BeFound && !WorldMgr.Instance.IsLoading)
            {
                if (Add2Warehouse)
                {
                    map.World.Warehouse.ChangeItemCount(this, add);
                }
            }
        }

        /// <summary>
        /// Returns null when the definition keeps its model color or the item is art. Otherwise it
        /// uses the main material's color, or the definition color if there is no material.
        /// </summary>
        public Color? GetEquptColor()
        {
            if (def.KeepModelColor > 0)
                return null;

            if (!SArt)
            {
                if (StuffDef != null)
                    return StuffDef.Item.BeMaterial.ColorWhenBeMain;
                return def.Color;
            }
            return null;
        }

        /// <summary>
        /// Picking an item up always clears its fengshui activation outside loading. The view is
        /// told to play its pickup step.
        /// </summary>
        protected override void OnPickUp()
        {
            if(!WorldMgr.Instance.IsLoading)
                //失效
                FengshuiActiveState = 0;
            if (View != null)
            {
                View.PickUp();
            }
        }

        public void SetQuality(float q)
        {
            Quality = q;
        }

        /// <summary>
        /// Quality is fixed at 1. System esoterica get Rate 9 plus a value derived from the rolled
        /// level, and others get Rate 7 plus their level.
        /// </summary>
        public void InitEsoterica(EsotericaData e)
        {
            EsotericaID = e.Name;
            m_szName = e.DisplayName;
            m_mElementKind = e.Element;
            Quality = 1f;
            if (e.IsSys)
            {
                Rate = 9 + Mathf.CeilToInt(GameDefine.RandomGLevelFromGongLevel( e.GLevel) / 6);
            }
            else
                Rate = 7 + e.LvL;
        }

        //返回品质影响的数值修正
        public float GetQualityEquipValue()
        {

            if (IsArt)
                //极品超过10% 
                return 1.2f;

            //5级品质概率有影响
            //75分以下25% 以上5%
            return 1f - (1f - Quality) * 100f * 0.005f;
        }

        /// <summary>
        /// The source item's Ling, scaled by lingfix, adds rate levels through Ling2FabaoRate.
        /// Reaching 12 needs an extra RandomRate(godrate) roll or the rate is cut to 11. Name,
        /// model, element and material are taken from the source item.
        /// </summary>
        public void InitFabao(ItemThing oitem, g_emItemLable kind, float lingfix = 1, float Qualityadd = 0f, float godrate = 1f)
        {
            float _lingv = oitem.LingV * lingfix;
            int _rate = oitem.Rate + (int)GameDefine.GetValueByMap(GameDefine.Ling2FabaoRate, _lingv);

            //12级额外几率再升1级
            if (_rate >= 12 && !World.RandomRate(godrate))
                _rate = 11;

            InitFabao(_rate, oitem.def, oitem.StuffDef != null ? oitem.StuffDef.Name : null, oitem.GetName(), kind, Qualityadd, oitem.GetEquptMod(), oitem.ElementKind);
            SetMod(oitem.GetModPath());
            Fabao.OName = oitem.GetName();
        }

        /// <summary>
        /// Enabling goes through FoundMe and removes the icon. Disabling shows the ban icon, but
        /// only when a view exists.
        /// </summary>
        protected override void OnSetActable(bool b)
        {
            if (b)
            {
                FoundMe();
                if (View != null)
                {
                    View.RemoveIcon();
                }
            }
            else
            {
                if (View != null)
                {
                    View.SetIcon("res/Sprs/ui/icon_ban");
                }
            }
        }

        /// <summary>
        /// The material definition is looked up by name, and a missing name leaves it null. The
        /// non-empty check on mod only suppresses the fallback to the definition's equip model path
        /// here.
        /// </summary>
        public void InitFabao(int rate, ThingDef odef, string stuffname, string oname, g_emItemLable kind, float Qualityadd = 0f, string mod = null, g_emElementKind elementkind = g_emElementKind.None)
        {
            ThingDef _stuff = null;
            if (!string.IsNullOrEmpty(stuffname))
            {
                _stuff = ThingMgr.Instance.GetDef(g_emThingType.Item, stuffname);
            }
            InheritDataFromMade(_stuff, 1, 0f, null, Qualityadd);
            m_mElementKind = elementkind;
            Rate = rate;
            Fabao = new FabaoData();
            Fabao.Init(this, odef, stuffname, kind);
            //走原数据
            if (string.IsNullOrEmpty(mod) && odef.Item != null && odef.Item.Equip != null)
                SetEquptMod(odef.Item.Equip.ModPath);
        }

        /// <summary>
        /// Equip stats start from the definition. A main material adds attack speed only when the
        /// base is positive, and scales the shield and temperature bonuses by
        /// PropertyScaleFromStuff. The material's special name or its prefix plus the thing name
        /// replaces the name, and a material element overrides the definition's. Art data is rolled
        /// only outside loading and when makeart is true.
        /// </summary>
        protected override void OnInheritFromStuff(ThingDef stuff, int stuffcount, List<ItemGroup> costitem, bool makeart = true)
        {
            m_mElementKind = def.ElementKind;
            if (def.Item.Equip != null)
            {
                AttackSpeed = def.Item.Equip.AttackSpeed;
                LingShield = def.Item.Equip.ArmorLingShield;


                TempMaxAdd = def.Item.Equip.TemperatureMaxAdd;

                TempMinAdd = def.Item.Equip.TemperatureMinAdd;

                if (stuff != null && stuff.Item.BeMaterial != null)
                {
                    if (AttackSpeed > 0)
                    {
                        AttackSpeed += stuff.Item.BeMaterial.AttackSpeedWhenBeMain;
                    }

                    LingShield += stuff.Item.BeMaterial.LingShieldWhenBeMain * def.Item.Equip.PropertyScaleFromStuff;

                    TempMaxAdd += stuff.Item.BeMaterial.TemperatureMaxAddWhenBeMain * def.Item.Equip.PropertyScaleFromStuff;

                    TempMinAdd += stuff.Item.BeMaterial.TemperatureMinAddWhenBeMain * def.Item.Equip.PropertyScaleFromStuff;
                }
            }

            if (stuff != null)
            {
                m_szName = ThingMgr.Instance.GetSpecialRandomName(def, stuff);
                if (m_szName == null && stuff.Item.BeMaterial != null)
                    m_szName = stuff.Item.BeMaterial.NamePrefix + def.ThingName;
                if (stuff.ElementKind != g_emElementKind.None)
                    m_mElementKind = stuff.ElementKind;
            }

            if (!WorldMgr.Instance.IsLoading && IsArt && makeart)
            {
                ArtItemDef.ArtItemData aa = ThingMgr.Instance.RandomArtData(def.Name);
                SetArtData(aa);
            }
        }

        /// <summary>
        /// Without NewItem the item is renamed in place. With NewItem it is picked up, changed to
        /// the new definition, re-inherited with makeart false so no second art roll happens, and
        /// put back at its old Key if that Key was positive. Both paths add half the material's
        /// Rate and set SArt.
        /// </summary>
        public void SetArtData(ArtItemDef.ArtItemData artdata)
        {
            if (artdata != null)
            {
                if (string.IsNullOrEmpty(artdata.NewItem))
                {
                    if (StuffDef != null)
                    {
                        Rate += StuffDef.Rate / 2;
                    }
                    SetName(artdata.Name);

                    SetDesc(artdata.Desc);

                    SetEquptMod(artdata.Mod);
                    if (!IsArt)
                        //非神器85%起
                        Quality = World.RandomRange(0.9f, 1f);
                }
                else
                {
                    int _key = Key;
                    PickUp();
                    ThingDef _odef = ThingMgr.Instance.GetDef(g_emThingType.Item, artdata.NewItem);
                    ChangeDef(_odef);
                    OnInheritFromStuff(StuffDef, 0, null, false);
                    SetName(null);
                    SetName(artdata.Name);

                    SetDesc(artdata.Desc);

                    SetEquptMod(artdata.Mod);
                    if (StuffDef != null)
                    {
                        Rate += StuffDef.Rate / 2;
                    }
                    if (_key > 0)
                        SetPostion(_key, false, true, true);
                }
                SArt = true;
            }
        }

        /// <summary>
        /// Food and Other items may use a special description tied to their current name before
        /// falling back to the base description.
        /// </summary>
        public override string GetDesc()
        {
            if (IsEsoterica)
                return EsotericaMgr.Instance.GetEsoterica(EsotericaID).Desc;
            if (def.Item.Lable == g_emItemLable.Food || def.Item.Lable == g_emItemLable.Other)
            {
                string _desc = ThingMgr.Instance.GetSpecialNameDesc(GetName());
                if (!string.IsNullOrEmpty(_desc))
                    return _desc;
            }

            return base.GetDesc();
        }

        /// <summary>
        /// Does nothing if the item is already found. BeFound is set before SetActable so that, if
        /// SetActable leads to OnSetActable, the nested FoundMe call returns at once. The item is
        /// added to the warehouse only once, guarded by Add2Warehouse.
        /// </summary>
        public void FoundMe()
        {
            if (BeFound)
                return;

            BeFound = true;
            SetActable(true);

            if (!Add2Warehouse)
            {
                map.World.Warehouse.AddItem(this);
                Add2Warehouse = true;
            }
            //移除消息
            if (!MessageMgr.UseOldMessage)
                MessageMgr.Instance.RemoveMessage(13, new List<Thing>() { this });
        }

        /// <summary>
        /// Rot only runs on the ground and outside bags. Heat above TempMin or Ling below LingMax
        /// pushes _modv up, and _modv ≤ 0, a temperature at or below min(0, TempMin) or Ling at or
        /// above max(500, LingMax) count as stopped. For example, RotSpeed 1, TempMin 0,
        /// temperature 20, LingMax 100 and Ling 50 give _modv 20 and a loss of 1.2 HP per second.
        /// </summary>
        protected override void OnStep(float dt)
        {
            if (!AtG)
                return;
            //在背包中
            if (InWhoseBag > 0)
                return;
            RotSpeed = 0f;
            RotData _rotdata = def.Item.Rot;

            if (_rotdata == null)
                return;

            if (_rotdata.RotSpeed == 0)
                return;

            float _tem = map.GetTemperature(Key);
            float _ling = map.GetLing(Key);

            bool _isstoped = false;

            //温/饱/乾/潮控制腐烂，休眠
            float _tem0 = _tem - _rotdata.TempMin;

            float _ling0 = (_rotdata.LingMax - _ling) * .1f;

            float _modv = Math.Max(_tem0, _ling0);

            if (_modv <= 0)
                _isstoped = true;

            if (_tem <= Mathf.Min(0, def.Item.Rot.TempMin))
                _isstoped = true;
            if (_ling >= Mathf.Max(500, def.Item.Rot.LingMax))
                _isstoped = true;

            if (RotStartDay > 0)
                RotStartDay -= dt;
            if (RotStartDay <= 0 && Lock.LockCount == 0)
            {
                float _rotv = _rotdata.RotSpeed * (1f + _modv * 0.01f);
                // A stopped item still loses 0.001 per second, and locked items do not rot at all.
                if (_isstoped)
                {
                    RotSpeed = 0.001f;
                }
                else
                {
                    RotSpeed = Mathf.Max(_rotv, 0.001f);
                }
                AddHealth(-RotSpeed * dt, g_emDamageSource.Rot);
            }
        }

        public override void OnSelected(bool select = true)
        {
            if (View != null)
            {
                if (NeedClick)
                {
                    NeedClick = false;
                    View.HideItemRay();
                }
            }
            base.OnSelected(select);
        }

        /// <summary>
        /// The grid key is read before removal so drops land where the item was. Rot death spawns
        /// the definition's DestroyThing with this definition as its source, or adds 0.2 fertility.
        /// Fire death may spawn a flame item by chance.
        /// </summary>
        protected override void OnDeath(g_emDamageSource source)
        {
            int _key = Key;
            ThingMgr.Instance.RemoveThing(this, false);
            if (source == g_emDamageSource.Rot)
            {
                //走掉落物
                RotData _rot = def.Item.Rot;
                if (!string.IsNullOrEmpty(_rot.DestroyThing))
                {
                    List<ItemThing> _olist = map.DropOriginalItems(_rot.DestroyThing, 1, _key);
                    if (_olist != null)
                    {
                        foreach (ItemThing _o in _olist)
                        {
                            //设置掉落来源
                            _o.StuffDef = def;
                        }
                    }
                }
                else
                    map.AddFertilityAddtion(_key, .2f);
            }
            if (!string.IsNullOrEmpty(EsotericaID))
                EsotericaMgr.Instance.RemoveEsoterica(EsotericaID);
            if (source == g_emDamageSource.Fire)
                if (def.Flammability != null && !string.IsNullOrEmpty(def.Flammability.FlameSpawnThingDef))
                    if (World.RandomRate(def.Flammability.FlameSpawnChance))
                    {
                        ItemThing _item = ItemRandomMachine.RandomItem(def.Flammability.FlameSpawnThingDef, null);
                        if (_item != null)
                            map.DropItem(_item, _key, true, false, false, false, 0f, false);
                    }
        }

        /// <summary>
        /// An item placed outside a space joins a storage space on the same grid. A found but
        /// unregistered item is added to the warehouse.
        /// </summary>
        protected override void OnPutToGround()
        {
            //玩家操作
            if (SpaceThing == null)
            {
                SpaceThing _space = this.map.Things.GetThingAtGrid(Key, g_emThingType.Space) as SpaceThing;
                if (_space != null)
                {
                    //是存储空间
                    if (_space.ParentArea.def.IsStorage > 0)
                        _space.PutInThing(this);
                }
            }

            if (BeFound && !Add2Warehouse)
            {
                world.Warehouse.AddItem(this);
                Add2Warehouse = true;
            }

            TaskFlag = 0;
            //初始状态就开始检测
            if (FSItemState == 0)
            {
                if (def.Item.Fengshui != null)
                    //已确定物为风水物，直接启用
                    FSItemState = 1;
                else
                {
                    //尚未确定物是否为风水物
                    //生成风水道具，5级->2.5%每级>5级： 1 + 0.5%每级
                    float _rate = 0.005f * Rate + (IsArt ? 0.05f : 0f);
                    if (def.Item.NotFengshuiItem == 0 && World.RandomRate(_rate))
                    {
                        //成为风水物件
                        //堆叠物给一个成为风水物件
                        if (Count > 1 && FreeCount > 0)
                        {
                            FSItemState = -1;
                            ItemThing _thing = Split(1);
                            if (_thing != null)
                            {
                                _thing.FSItemState = 1;
                                map.DropItem(_thing, Key, true, true, true, true, 0f, false);
                            }
                        }
                        //单个物件成为风水物
                        else if (Count == 1)
                            FSItemState = 1;
                        //有堆叠且无空闲，更改为非风水物
                        else
                            FSItemState = -1;
                    }
                    else
                    {
                        FSItemState = -1;
                    }
                }
            }
        }

        /// <summary>
        /// A definition LingMax takes priority. A magic treasure has capacity only while in a bag,
        /// boosted by the carrier's bonus when that carrier is found as an Npc; on the ground it
        /// has 0.
        /// </summary>
        public override float MaxLing
        {
            get
            {
                if (def.LingMax > 0f)
                    return def.LingMax;
                if (IsFaBao)
                {
                    if (InWhoseBag > 0)
                    {
                        Npc _npc = ThingMgr.Instance.FindThingByID(InWhoseBag) as Npc;
                        if (_npc != null)
                            return Fabao.GetProperty(Fight.g_emFaBaoP.MaxLing) * (1f + Fabao.GetNpcPropertyFinalValue(_npc, "NpcFight_FabaoMaxLingAddP"));
                        return Fabao.GetProperty(Fight.g_emFaBaoP.MaxLing);
                    }
                    else
                        return 0;
                }

                return base.MaxLing;
            }
        }

        /// <summary>
        /// Items in an egg step show hatch progress, clamped to 0 to 100 percent.
        /// </summary>
        public override string GetNameSuffix()
        {
            ThingStep.EggBirthStep _step = GetStep<ThingStep.EggBirthStep>();
            if (_step == null)
                return base.GetNameSuffix();
            return string.Format(TFMgr.Get("孵化进度：{0:N0}%"), Mathf.Clamp01(_step.RunPregnentTime / _step.PregnentTime) * 100f);
        }

        /// <summary>
        /// Requires count ≤ FreeCount. Taking all free items from an unlocked stack picks this item
        /// up and returns it. Otherwise a new item copies the fields that affect stacking and takes
        /// a proportional share of Ling: LingV 90, Count 3 and count 1 move 30. A found source
        /// makes the new item found, and a pending Carry is reduced by count.
        /// </summary>
        public ItemThing Split(int count, bool changecmd = true)
        {
            GException.G_Assert(count <= FreeCount);
            if (count == FreeCount && Lock.LockCount == 0)
            {
                PickUp();
                return this;
            }
            ItemThing _item = ThingMgr.Instance.AddItemThing(0, def.Name, map, count, false);

            _item.m_szName = m_szName;
            _item.Rate = Rate;
            _item.m_fFlammability = m_fFlammability;
            _item.m_nBeauty = m_nBeauty;
            _item.m_nMaxHp = m_nMaxHp;
            _item.StuffDef = StuffDef;
            _item.AddLing(LingV * count / Count);
            _item.Hp = Hp;
            _item.FSItemState = FSItemState;
            AddLing(-LingV * count / Count);
            ChangeCount(Count - count, false);
            //找到
            if (BeFound)
                //必帖
                _item.FoundMe();

            if (changecmd && IsValid && AtG)
            {
                CommandCarry _carry = CheckCommandSingle("Carry", false) as CommandCarry;
                if (_carry != null)
                {
                    _carry.AddCount(-count);
                }
            }
            return _item;
        }

        /// <summary>
        /// Sets the rot delay and, for fresh items outside loading, applies definition stats with
        /// no material. A tag named after the item label is always set.
        /// </summary>
        public override void OnInit(ThingDef def, bool load = false)
        {
            RotData _rot = def.Item.Rot;
            if (_rot != null)
            {
                RotStartDay = _rot.DaysToRotStart * GameDefine.DAY_SECOND;
            }
            if (WorldMgr.Instance != null)
                if (!WorldMgr.Instance.IsLoading && !load)
                {
                    OnInheritFromStuff(null, 0, null);
                }
            TagData.SetTag("_Lable" + def.Item.Lable.ToString(), 1);
        }

        /// <summary>
        /// The view is created only on the first draw. A magic treasure uses its own template and
        /// the texture of its original item. The position is updated on every call.
        /// </summary>
        public override void OnDraw(bool frist)
        {
            if (frist)
            {
                View = ResourceLoader.Inst.NewGameObject(IsFaBao ? "Item/ItemFabaoTemplate" : "Item/ItemTemplate").GetComponent<ItemView>();
                string _texpath = def.TexPath;
                if (IsFaBao)
                {
                    ThingDef _stuff = ThingMgr.Instance.GetDef(g_emThingType.Item, Fabao.Oitem);
                    _texpath = _stuff.GetTexPath(-1);
                }
                
                View.Init(this);
                View.InitItem(this, _texpath);
                //默认锁定
                if (ActDisable)
                    View.SetIcon("res/Sprs/ui/icon_ban");
            }
            View.transform.position = Pos;
        }

        /// <summary>
        /// Releases the view and clears the reference so later null checks treat the item as not
        /// drawn.
        /// </summary>
        public override void OnClearDraw()
        {
            if (View != null)
            {
                View.Leave();
                View = null;
            }
        }

        /// <summary>
        /// Removes any packed building by ID, clears the link, then drops the count to 0.
        /// </summary>
        protected override void OnDestroy()
        {
            if (PackBuilding > 0)
            {
                BuildingThing _b = ThingMgr.Instance.FindThingByID(PackBuilding) as BuildingThing;
                if (_b != null)
                {
                    ThingMgr.Instance.RemoveThing(_b);
                }
                PackBuilding = 0;
            }
            ChangeCount(0, true);
        }

        /// <summary>
        /// Adds the remaining rot delay to the base debug text.
        /// </summary>
        public override string GetDebugLog()
        {
            return base.GetDebugLog()
                + string.Format("\nRotStart:{0}", RotStartDay);
        }
    }
}
