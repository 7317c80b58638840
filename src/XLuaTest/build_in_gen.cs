/*
 * Declares the types that xLua and the game code share. Delegates and an interface marked
 * [CSharpCallLua] let C# call Lua functions and tables. Cdecl delegate types line up with the Lua
 * C API callback shape, and LuaThreadStatus and LuaTypes hold the status and type codes that the
 * native side returns. The XiaWorld enumerations are plain integer codes. Many of them bracket
 * groups of members between marker members (_Begin/_End, _COUNT, Count), give one value two names,
 * or, when marked [Flags], combine power-of-two bits.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine.UI;
using Object = UnityEngine.Object;
using XLua;

namespace XLuaTest
{
    /// <summary>
    /// [CSharpCallLua] makes xLua generate a bridge, so a Lua function can be converted to this
    /// delegate and then called from C# with any System.Array, whatever its element type.
    /// </summary>
    [CSharpCallLua] public delegate void ArrayAccess(System.Array arr);

    /// <summary>
    /// A Lua table can be cast to this interface through the generated bridge. Calling exchange on
    /// the C# side then calls the table's function of the same name with the array.
    /// </summary>
    [CSharpCallLua]
    public interface IExchanger
    {
        void exchange(System.Array arr);
    }

    /// <summary>
    /// IntParam and the four delegates below it each take one value and return a value of the same
    /// type. The bridge converts the argument going into Lua and the result coming back out.
    /// </summary>
    [CSharpCallLua] public delegate int IntParam(int p);

    [CSharpCallLua] public delegate MyEnum EnumParam(MyEnum p);

    [CSharpCallLua] public delegate UnityEngine.Vector3 Vector3Param(UnityEngine.Vector3 p);

    [CSharpCallLua] public delegate decimal DecimalParam(decimal p);

    [CSharpCallLua] public delegate MyStruct CustomValueTypeParam(MyStruct p);
}

namespace XLua {
    /// <summary>
    /// Exposes the object a wrapper holds through Target, so code that meets the wrapper can reach
    /// the wrapped value.
    /// </summary>
    public interface RawObject
    {
        object Target { get; }
    }
}
namespace XLua.TemplateEngine {
/// <summary>
/// Token kinds for the template engine. With no explicit values, Code is 0, Eval is 1 and Text is
/// 2, so inserting a member would renumber the ones after it.
/// </summary>
public enum TokenType
{
    Code,
    Eval,
    Text
}
}
namespace XLua {
    /// <summary>
    /// Status codes for running or resuming a Lua thread. LUA_OK through LUA_ERRERR are fixed
    /// numbers that the native side returns and that are compared against these members, so they
    /// must not be renumbered.
    /// </summary>
    public enum LuaThreadStatus
    {
        /// <summary>
        /// Negative, so it sits below every native status code and cannot be mistaken for any of
        /// them.
        /// </summary>
        LUA_RESUME_ERROR = -1,
        
        LUA_OK = 0,
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRERR = 5
    }
    /// <summary>
    /// Members are written out of numeric order, but each carries its explicit Lua C API type code
    /// (nil 0, boolean 1, light userdata 2, number 3, string 4, table 5, function 6, userdata 7,
    /// thread 8). Only these values matter when comparing with lua_type results.
    /// </summary>
    public enum LuaTypes
    {
        /// <summary>
        /// The Lua C API reports this code for a stack index that holds no value, as distinct from
        /// a slot holding nil (0).
        /// </summary>
        LUA_TNONE = -1,
        
        LUA_TNIL = 0,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TBOOLEAN = 1,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
        LUA_TLIGHTUSERDATA = 2
    }
}
namespace XLuaTest {
    /// <summary>
    /// GenFlag.No asks xLua to expose the enum to Lua without generating wrapper code for it. E1 is
    /// 0 and E2 is 1.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)] public enum MyEnum { E1, E2 }//define an enum
}

namespace XLua.LuaDLL
{
    #region Help Types

    /// <summary>
    /// Marked Cdecl so that a function pointer marshaled from this delegate can be called by native
    /// code that uses the C calling convention. It takes the state pointer, a function index and a
    /// stack top, and returns an int.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int CSharpWrapperCaller(IntPtr L, int funcidx, int top);
    
    #endregion

    #region Lua Basic
    /// <summary>
    /// Matches the Lua C function shape: it takes the lua_State pointer and returns how many
    /// results it pushed on the Lua stack. Cdecl keeps the marshaled pointer callable from C.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(IntPtr L);
    #endregion
}
namespace XLua {
    /// <summary>
    /// Converts the Lua value at stack index idx of state L into a C# object. It also receives a
    /// target object as a third argument and returns the result.
    /// </summary>
    public delegate object ObjectCast(System.IntPtr L,int idx,object target);
	/// <summary>
	/// Answers whether the Lua value at stack index idx of state L passes this check, without
	/// converting it.
	/// </summary>
	public delegate bool ObjectCheck(System.IntPtr L,int idx);
    /// <summary>
    /// [Flags] values for xLua's GCOptimize. Default (0) sets no bit, and PackAsTable (1) is the
    /// only bit, so combining the two gives PackAsTable.
    /// </summary>
    [System.Flags]
    public enum OptimizeFlag
    {
	    Default=0,
	    PackAsTable=1,
    }
}

namespace XLuaTest {                                                                      
    /// <summary>
    /// A one-byte struct that GCOptimize with Default marks for xLua's value-type optimization. It
    /// is also exposed to Lua without generated code.
    /// </summary>
    [GCOptimize(OptimizeFlag.Default)]
    [LuaCallCSharp(GenFlag.No)]
    public struct Pedding { 
        public byte c;
    }
}

namespace XiaWorld
{
    /// <summary>
    /// Event codes numbered 0 to 24 without gaps. None (0) is also the value of an unset field.
    /// </summary>
    public enum BuryingPointType
    {
        None = 0,
        SchoolCreate = 1,
        SchoolSuffix = 2,
        SchoolDie = 3,
        SchoolPrestige = 4,
        KillVIP = 5,
        Up2Disciple = 6,
        MakeGold = 7,
        Thunder = 8,
        BrokenNeck = 9,
        God = 10,
        GodCount = 11,
        Refining = 12,
        Dan = 13,
        Fu = 14,
        CloseDoor = 15,
        Magic = 16,
        Explore = 17,
        Eat = 18,
        Die = 19,
        Kill = 20,
        Esoterica = 21,
        Damge = 22,
        GameMode = 23,
        GodHit = 24,
    }
}

namespace XiaWorld
{
    /// <summary>
    /// The implementer receives both the new value and oldvalue of flag nFlag on a Thing, so it can
    /// react to the change itself and not only to the result.
    /// </summary>
    internal interface IHandleFlag
    {
        void HandleFlag(Thing thing, int nFlag, int value, int oldvalue);
    }
}

namespace XiaWorld
{
    /// <summary>
    /// Exposes an integer ID for each unit that the lock logic handles.
    /// </summary>
    public interface ILockUnit
    {
        int ID { get; }
    }
}
namespace XiaWorld
{
    /// <summary>
    /// Kinds below 1000 are single achievements. Kinds strictly between _CountBegin (1000) and
    /// _CountEnd (2000) are counters, so a range test on those two markers separates them. For
    /// example, Kill_Count is 1006, which lies inside.
    /// </summary>
    public enum g_emAchievementCountKind
    {
        None = 0,
        MakeItem = 1,
        GoldDan = 2,
        SelectGong = 3,
        God = 4,
        SchoolScore = 5,
        SchoolRank = 6,
        GameSchoolOwn = 7,
        GameSchoolDiscipleOwn = 8,
        WeatherEnd = 9,
        DSkillLevel = 10,
        YearChange = 11,
        UseMagic = 12,
        PartBroken = 13,
        SchoolFengshui = 14,
        RoomFengshui = 15,
        GroundGod = 16,
        FabaoGod = 17,
        /// <summary>
        /// A marker, not a kind. Its value, 1000, is also the value of the ClosedDoor alias below,
        /// which differs from ClosedDoor_Count (1016).
        /// </summary>
        _CountBegin = 1000,
        God_Count = 1001,
        Explore_Count = 1002,
        Dan_Count = 1003,
        Refining_Count = 1004,
        Fu_Count = 1005,
        Kill_Count = 1006,
        KillDisciple_Count = 1007,
        SeachSoul_Count = 1008,
        Food_Count = 1009,
        ArtItem_Count = 1010,
        Persuade_Count = 1011,
        Esoterica_Count = 1012,
        Die_Count = 1013,
        DiscipleDie_Count = 1014,
        RobBody_Count = 1015,
        ClosedDoor_Count = 1016,
        RobAge_Count = 1017,
        RefiningSoul_Count = 1018,
        Ghost_Count = 1019,
        RefiningBody_Count = 1020,
        Sacrifice_Count = 1021,
        Parasitic_Count = 1022,
        SchoolFabao_Count = 1023,
        FindPlace_Count = 1024,
        _CountEnd = 2000,
        /// <summary>The bounds of the counted kinds under the names the achievement window reads.</summary>
        ClosedDoor = _CountBegin,
        Complex = _CountEnd,
    }
    public enum g_emAudioGroup
    {
        None = 0,
        Under = 1,
        Under2 = 2,
        BGM = 3,
    }
    public enum g_emBackstoryGrades
    {
        Childhood = 0,
        Adult = 1,
        Event = 2,
    }
    public enum g_emBehaviourKind
    {
        None = 0,
        Need = 1,
        Magic = 2,
        Work = 3,
        Free = 4,
    }
    /// <summary>
    /// Count (17) is one past the last kind, Clean (16), so it can size an array indexed by these
    /// values.
    /// </summary>
    public enum g_emBehaviourWorkKind
    {
        None = 0,
        OutFire = 1,
        Treat = 2,
        Care = 3,
        Rest = 4,
        Xiulian = 5,
        Cooking = 6,
        Hunting = 7,
        Build = 8,
        Plant = 9,
        Mine = 10,
        Cutoff = 11,
        Smithing = 12,
        Sew = 13,
        Handwork = 14,
        Carry = 15,
        Clean = 16,
        Count = 17,
    }
    public enum g_emBiomePlaceType
    {
        None = 0,
        Cluster = 1,
        Random = 2,
        Replace = 3,
        RandomReplace = 4,
    }
    public enum g_emBodyPartKind
    {
        Virtual = 0,
        Bone = 1,
        Organ = 2,
        Flesh = 3,
        Meridian = 4,
        /// <summary>
        /// None has no explicit value, so it takes the next one after Any, 6.
        /// </summary>
        Any = 5,
        /// <summary>No part (Wnd_TipPopPanel leaves it out of a drug's parts).</summary>
        None,
    }
    /// <summary>
    /// Sing, Cast and CastEnd run 0 to 2 in order, and None sits below them at -1.
    /// </summary>
    internal enum emSkillState
    {
        Sing = 0,
        Cast = 1,
        CastEnd = 2,
        /// <summary>
        /// Not begun: the cast does nothing until the singing begins.
        /// </summary>
        None = -1,
    }
    public enum g_emBuildingPermission
    {
        All = 0,
        JustRoom = 1,
        Worker = 2,
        Disciple = 3,
    }
    /// <summary>
    /// From WaitMove (0) to Destroied (8) the values rise in declaration order, so code can compare
    /// states with &lt; and &gt;. The aliases below rely on that order.
    /// </summary>
    public enum g_emBuildingState
    {
        WaitMove = 0,
        WaitMoveHere = 1,
        WaitMats = 2,
        WaitingMats = 3,
        WaitBuild = 4,
        Building = 5,
        Working = 6,
        Stoped = 7,
        Destroied = 8,
        /// <summary>
        /// Standing without having been built (placed whole): counts as built, past Working.
        /// </summary>
        None = 9,
        /// <summary>
        /// Below every state: a building in any state is past Invalid (the magic target test) and
        /// past TooLittle (a roof's building below).
        /// </summary>
        Invalid = -1,
        /// <summary>
        /// TooLittle and Invalid are both -1, so they cannot be told apart at run time. A switch
        /// that lists both as case labels does not compile.
        /// </summary>
        TooLittle = -1,
        /// <summary>
        /// Marks of a plan the player confirmed or cancelled before any building began; a
        /// dismantle order removes such a plan outright.
        /// </summary>
        Confirm = -2,
        /// <summary>
        /// Confirm (-2) and Cancel (-3) lie below Invalid, so a test that a state is past Invalid
        /// is false for them.
        /// </summary>
        Cancel = -3,
        /// <summary>The first state that still needs building (WaitMats): up to Working a building is unfinished.</summary>
        NeedBuild = WaitMats,
    }
    public enum g_emColliderKind
    {
        None = 0,
        Slow = 1,
        Across = 2,
        ThrowOver = 3,
        NoPass = 4,
    }
    public enum g_emCommandKind
    {
        None = 0,
        Work = 1,
        Need = 2,
    }
    /// <summary>
    /// Element damage sits strictly between _MagicDamageBegin (1) and _MagicDamageEnd (1000). Jin
    /// through Tu here are each one more than the member of the same name in g_emElementKind, for
    /// example Huo 5 here and Huo 4 there.
    /// </summary>
    public enum g_emDamageLable
    {
        None = 0,
        _MagicDamageBegin = 1,
        Jin = 2,
        Mu = 3,
        Shui = 4,
        Huo = 5,
        Tu = 6,
        Ling = 7,
        _MagicDamageEnd = 1000,
        Poison = 1001,
        OldScar = 1002,
        Soul = 1003,
        Special = 1004,
        Dfood = 1005,
        /// <summary>
        /// LOST has no explicit value, so it takes 1006, the value after Dfood.
        /// </summary>
        LOST,
    }
    public enum g_emDamageSource
    {
        None = 0,
        Rot = 1,
        Attack = 2,
        Fix = 3,
        Fire = 4,
        Work = 5,
        Thunder = 6,
    }
    /// <summary>
    /// The five elements run 1 to 5 and Chaos is 6. Other enums below place their element members
    /// at fixed offsets from these numbers.
    /// </summary>
    public enum g_emElementKind
    {
        None = 0,
        Jin = 1,
        Mu = 2,
        Shui = 3,
        Huo = 4,
        Tu = 5,
        Chaos = 6,
    }
    public enum g_emElementRelation
    {
        None = 0,
        Same = 1,
        Born = 2,
        Contrary = 3,
    }
    /// <summary>
    /// Slots come in groups, each bracketed by marker members: extra attack fabao slots 81–85
    /// between 80 and 86, and Fu slots 101–106 between 100 and 107.
    /// </summary>
    public enum g_emEquipType
    {
        None = 0,
        Weapon = 1,
        AtkFabao = 2,
        Hat = 3,
        Clothes = 4,
        Trousers = 5,
        Esoterica = 6,
        _ExtraAtkFabaoBegin = 80,
        AtkFabao2 = 81,
        AtkFabao3 = 82,
        AtkFabao4 = 83,
        AtkFabao5 = 84,
        AtkFabao6 = 85,
        _ExtraAtkFabaoEnd = 86,
        _FuBegin = 100,
        Fu1 = 101,
        Fu2 = 102,
        Fu3 = 103,
        Fu4 = 104,
        Fu5 = 105,
        Fu6 = 106,
        _FuEnd = 107,
        /// <summary>
        /// _ToolBegin (1000) and _ToolEnd (1007) bracket only Tool1 to Tool6 (1001–1006).
        /// </summary>
        _ToolBegin = 1000,
        Tool1 = 1001,
        Tool2 = 1002,
        Tool3 = 1003,
        Tool4 = 1004,
        Tool5 = 1005,
        Tool6 = 1006,
        _ToolEnd = 1007,
        /// <summary>
        /// Tool7 to Tool10 (1008–1011) lie above _ToolEnd, so a range test on _ToolBegin and
        /// _ToolEnd leaves them out. Cnt (1012) covers them.
        /// </summary>
        Tool7 = 1008,
        Tool8 = 1009,
        Tool9 = 1010,
        Tool10 = 1011,
        /// <summary>
        /// One past the last slot (Tool10): a loop over every slot stops here.
        /// </summary>
        Cnt = 1012,
        Count = Cnt,
    }
    public enum g_emEsotericaType
    {
        None = 0,
        Fabao = 1,
        Skill = 2,
        Barrier = 3,
        Dan = 4,
        Refining = 5,
        Gong = 6,
        Art = 7,
    }
    public enum g_emEsotericaUnitKind
    {
        None = 0,
        Property = 1,
        SkillExp = 2,
        Flag = 3,
        FiveBase = 4,
        FightSkill = 5,
        Dan = 6,
        Spell = 7,
    }
    public enum g_emEvent
    {
        None = 0,
        TestEvent = 1,
        NpcPutDown = 2,
        FristMeet = 3,
        ModifierMood = 4,
        ModifierFavour = 5,
        SelectNpc = 6,
        DayChange = 7,
        NpcSleepBeDisturbed = 8,
        NpcHealthChanged = 9,
        NpcDeath = 10,
        ThingUpdate = 11,
        AreaUpdate = 12,
        BagUpdate = 13,
        ThingUpdateGridKey = 14,
        ModifierEvent = 15,
        NpcPropertyChange = 16,
        NpcPracticeChange = 17,
        UpdateMainMenuThingInfo = 18,
        UpdateFrame = 19,
        EquipUpdate = 20,
        SpreadChange = 21,
        UpdateNpcView = 22,
        UpdateNpcWeapon = 23,
        FightBodyBeHit = 24,
        UpdateSchool = 25,
        GameSpeedChange = 26,
        SecretUpdate = 27,
        PlaceUpdate = 28,
        NpcBeKick = 29,
        NpcDefection = 30,
        IndividualEnter = 31,
        IndividualLeave = 32,
        IndividualApply = 33,
        IndividualUpdate = 34,
        BagBegUpdate = 35,
        WeatherUpdate = 36,
        WarehouseItemChange = 37,
        BuildingAddTask = 38,
        AddMsg = 39,
        ShowNpcInfoUI = 40,
        NpcSlotChanged = 41,
        EsotericaChanged = 42,
        UpdateThingHUD = 43,
        HotKey = 44,
        TaskUpdate = 45,
        NpcGod = 46,
        WillFightBodyBeHit = 47,
        UpdateUIBntLine = 48,
        MagicCast = 49,
        SkillCast = 50,
        LearnEsoterica = 51,
        NpcEnterArea = 52,
        NpcLeaveArea = 53,
        FightDriverEvent = 54,
        SelectItem = 55,
        SelectBuilding = 56,
        SelectArea = 57,
        SelectPlant = 58,
    }
    public enum g_emExploreKind
    {
        None = 0,
        Free = 1,
        Join = 2,
        Story = 3,
        GoodFight = 4,
        BadFight = 5,
        Visit = 6,
        Treasure = 7,
        Find = 8,
        City = 9,
        HighFind = 10,
        Secret = 11,
        Visit_Old = 12,
        Story_Cold = 13,
        Find_Cold = 14,
        HighFind_Cold = 15,
        Secret_Cold = 16,
        HighFind_SpPlace = 17,
        Story_XiuLian_Jin = 18,
        Story_XiuLian_Mu = 19,
        Story_XiuLian_Shui = 20,
        Story_XiuLian_Huo = 21,
        Story_XiuLian_Tu = 22,
        HighFind_Jin = 23,
        HighFind_Mu = 24,
        HighFind_Shui = 25,
        HighFind_Huo = 26,
        HighFind_Tu = 27,
        Story_QiSha = 28,
        Story_MuBai = 29,
        Story_JianZhong = 30,
        Story_YiJieLieFeng = 31,
        Story_TianJi = 32,
        BaoZang_DengXian = 33,
        BaoZang_FeiLei = 34,
        BaoZang_YuJingTan = 35,
        BaoZang_XieDiLing = 36,
        BaoZang_TaoHuaZhang = 37,
        BaoZang_ChiLianYuan = 38,
        BaoZang_LiHenHai = 39,
        BaoZang_YuLun = 40,
        BaoZang_XuanKong = 41,
        BaoZang_QingLianShan = 42,
        LingWu_DanXia = 43,
        LingWu_JiuHua1 = 44,
        LingWu_JiuHua2 = 45,
        LingWu_LongHu = 46,
        Story_LingZhiGet = 47,
        Story_LingZhiBeg = 48,
    }
    public enum g_emFeatureType
    {
        Normal = 0,
        Backstory = 1,
    }
    /// <summary>
    /// Plain placement rules run up to _NORMAL_END_ (6). Rules for being beside a room run 101–106,
    /// and rules for not being beside one run 201–206, each between its own markers. A room's two
    /// rules differ by exactly 100, for example BesideKitchen 106 and DnotBesideKitchen 206.
    /// </summary>
    public enum g_emFengshuiItemLocal
    {
        None = 0,
        Corner = 1,
        CornerThree = 2,
        StickingWall = 3,
        DontStickingWall = 4,
        BesideDoor = 5,
        _NORMAL_END_ = 6,
        _BESIDE_ROOM_BEGIN_ = 100,
        BesideBedRoom = 101,
        BesideAncestorRoom = 102,
        BesideWorkRoom = 103,
        BesideBaoRoom = 104,
        BesideDanRoom = 105,
        BesideKitchen = 106,
        _BESIDE_ROOM_END_ = 107,
        _DONTBESIDE_ROOM_BEGIN_ = 200,
        DnotBesideBedRoom = 201,
        DnotBesideAncestorRoom = 202,
        DnotBesideWorkRoom = 203,
        DnotBesideBaoRoom = 204,
        DnotBesideDanRoom = 205,
        DnotBesideKitchen = 206,
        _DONTBESIDE_ROOM_END_ = 207,
        _COUNT = 208,
    }
    /// <summary>
    /// Lower numbers are better ranks: Best is 1 and Worst is 6.
    /// </summary>
    public enum g_emFengshuiRank
    {
        None = 0,
        Best = 1,
        VeryGood = 2,
        Good = 3,
        Bad = 4,
        VeryBad = 5,
        Worst = 6,
        /// <summary>The middle rank, Good: the ranks from it down add to a soul crystal's power-up by their step past it.</summary>
        Normal = Good,
    }
    public enum g_emFightDriverEvent
    {
        None = 0,
        WeatherRemove = 1,
        WeatherAdd = 2,
        CastSkill = 3,
        ModifierAdd = 4,
        ModifierRemove = 5,
        BodyPartBroken = 6,
        Death = 7,
        WeatherShowAdd = 8,
        ChangeStage = 9,
        Message = 10,
    }
    public enum g_emFunLookSkyType
    {
        None = 0,
        Room = 1,
        SunRise = 2,
        SunDown = 3,
        Moon = 4,
        Star = 5,
        Cloud = 6,
        Sky = 7,
        Rain = 8,
        Snow = 9,
        ReadBook = 10,
        Dance = 11,
    }
    public enum g_emFunProduceType
    {
        None = 0,
        Music = 1,
        Painting = 2,
        Chess = 3,
        Poem = 4,
    }
    public enum g_emGameEventKind
    {
        None = 0,
        General = 1,
        Dangerous = 2,
        Serious = 3,
    }
    public enum g_emGameMode
    {
        Normal = 0,
        HardCore = 1,
        Challenge = 2,
        Build = 3,
        Custom = 4,
    }
    public enum g_emGongBottleNeckType
    {
        None = 0,
        Chance = 1,
        Explore = 2,
        Work = 3,
        Gold = 4,
        Thunder = 5,
        God = 6,
        Die = 7,
    }
    public enum g_emGongJieNan
    {
        None = 0,
        Shenyu = 1,
        Zhenkong = 2,
        Huangu = 3,
    }
    public enum g_emGongStageLevel
    {
        None = 0,
        Qi = 1,
        Dan1 = 2,
        Dan2 = 3,
        God = 4,
        God2 = 5,
        /// <summary>The rank a master needs to take in apprentices: the golden core, Dan2 (金丹期).</summary>
        GuanFu = Dan2,
    }
    /// <summary>
    /// Null (0) means no direction. The four straight directions run clockwise from Up (1) to Left
    /// (4), and the diagonals take 5 to 8.
    /// </summary>
    public enum g_emGridDir
    {
        Null = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        Left = 4,
        LeftUp = 5,
        LeftDown = 6,
        RightUp = 7,
        RightDown = 8,
    }
    public enum g_emHarvestTag
    {
        None = 0,
        SquatCollection = 1,
        StandCollection = 2,
        Harvest = 3,
        Cut = 4,
        Dig = 5,
        Slaughter = 6,
        Open = 7,
    }
    /// <summary>
    /// Pain through Feeling run 1 to 6 in the same order as the function members of
    /// g_emNpcBasePropertyType.
    /// </summary>
    public enum g_emHealthFunction
    {
        None = 0,
        Pain = 1,
        Consciousness = 2,
        Meridian = 3,
        Movement = 4,
        Operation = 5,
        Feeling = 6,
    }
    public enum g_emIndividualCommandTargetType
    {
        Pos = 0,
        WalkAble = 1,
        Npc = 2,
        Item = 3,
        Building = 4,
    }
    /// <summary>
    /// Ordinary commands take 1 to 23. Magic commands lie strictly between _MAGICBEGIN (1000) and
    /// _MAGIC_END (1022), so the range test is 1001 to 1021.
    /// </summary>
    public enum g_emIndividualCommandType
    {
        None = 0,
        BrokenNeck = 1,
        EatItem = 2,
        EquipItem = 3,
        Attack = 4,
        CastSkill = 5,
        RefiningFabao = 6,
        Teach = 7,
        RefiningDan = 8,
        Bury = 9,
        MoveNpc = 10,
        PaintCharm = 11,
        ItemShelf = 12,
        ItemShelfFabo = 13,
        BrokenGodNeck = 14,
        MulAttack = 15,
        JiangDao = 16,
        Guanding = 17,
        KaiGuang = 18,
        CuiTi = 19,
        ShelfMove = 20,
        YunYang = 21,
        MoveTo = 22,
        MulMoveTo = 23,
        _MAGICBEGIN = 1000,
        RobBodyLow = 1001,
        RobBodyHigh = 1002,
        NpcWithSelf = 1003,
        Npc = 1004,
        NormalNpc = 1005,
        NormalNpcRace = 1006,
        NormalRaceSexNpc = 1007,
        Plant = 1008,
        DieStay = 1009,
        CloseDoor = 1010,
        AbsorbLing = 1011,
        AbsorbLing_Live = 1012,
        AbsorbLing_Body = 1013,
        AbsorbLing_Thing = 1014,
        AbsorbLing_Item = 1015,
        BuildPuppet = 1016,
        MakePuppet = 1017,
        MakeSoulCrystal = 1018,
        SoulCrystalYouPowerUp = 1019,
        SoulCrystalLingPowerUp = 1020,
        RebornSelf = 1021,
        _MAGIC_END = 1022,
    }
    public enum g_emItemKind
    {
        None = 0,
        Material = 1,
        Equipment = 2,
        Consumable = 3,
        Practice = 4,
        Count = 5,
    }
    public enum g_emItemLable
    {
        None = 0,
        Wood = 1,
        WoodBlock = 2,
        Rock = 3,
        RockBlock = 4,
        Metal = 5,
        Plant = 6,
        PlantProduct = 7,
        Ingredient = 8,
        Meat = 9,
        Leather = 10,
        Cloth = 11,
        Bone = 12,
        Weapon = 13,
        FightFabao = 14,
        TreasureFabao = 15,
        Hat = 16,
        Clothes = 17,
        Trousers = 18,
        Food = 19,
        Drug = 20,
        Dan = 21,
        Spell = 22,
        Tool = 23,
        MetalBlock = 24,
        Esoterica = 25,
        LeftoverMaterial = 26,
        SpellPaper = 27,
        LingStone = 28,
        Garbage = 29,
        SoulCrystal = 30,
        Other = 100,
    }
    public enum g_emJobCondition
    {
        None = 0,
        Ongoing = 1,
        Succeeded = 2,
        Interrupt = 3,
        Errored = 4,
    }
    /// <summary>
    /// Succeeded (2) and Interrupt (3) carry the same numbers as in g_emJobCondition, so a cast
    /// between the two enums keeps those two outcomes.
    /// </summary>
    public enum g_emJobToilState
    {
        Pause = 0,
        Runing = 1,
        Succeeded = 2,
        Interrupt = 3,
    }
    public enum g_emMagicKind
    {
        None = 0,
        Good = 1,
        Bad = 2,
        VeryBad = 3,
    }
    /// <summary>
    /// [Flags] with one bit per member, starting at 2, so value 1 is no target. Targets combine
    /// with |; for example, Npc | Building is 192, and each bit is tested on its own.
    /// </summary>
    [System.Flags]
    public enum g_emMagicTarget
    {
        None = 0,
        Point = 2,
        NoBuilding = 4,
        InLight = 8,
        PlayerThing = 16,
        Item = 32,
        Npc = 64,
        Building = 128,
        Plant = 256,
        Walkable = 512,
        PathFind = 1024,
        NoItem = 2048,
        NoPlant = 4096,
    }
    /// <summary>
    /// Jin through Chaos (7–12) are each six more than the member of the same name in
    /// g_emElementKind.
    /// </summary>
    public enum g_emMapEffectKind
    {
        Light = 0,
        Tempture = 1,
        Ling = 2,
        LingAddion = 3,
        Fertility = 4,
        Beauty = 5,
        MoveLock = 6,
        Jin = 7,
        Mu = 8,
        Shui = 9,
        Huo = 10,
        Tu = 11,
        Chaos = 12,
        KTD = 13,
    }
    /// <summary>
    /// JinAddP through TuAddP (6–10) are each five more than the element of the same name in
    /// g_emElementKind.
    /// </summary>
    public enum g_emMapProperty
    {
        None = 0,
        IntensityOfFire = 1,
        LightAddP = 2,
        TempAddV = 3,
        FertilityAddP = 4,
        LingAddtionAddV = 5,
        JinAddP = 6,
        MuAddP = 7,
        ShuiAddP = 8,
        HuoAddP = 9,
        TuAddP = 10,
        LoveRate = 11,
        /// <summary>
        /// The Broken members run in element order from None: each is twelve more than the
        /// g_emElementKind value, so NoneBroken is 12 and ChaosBroken is 18.
        /// </summary>
        NoneBroken = 12,
        JinBroken = 13,
        MuBroken = 14,
        ShuiBroken = 15,
        HuoBroken = 16,
        TuBroken = 17,
        ChaosBroken = 18,
        EnvironmentDiseaseAddP = 19,
        AnimalPregnantRate = 20,
        CloseFireRain = 21,
    }
    public enum g_emModifierType
    {
        Normal = 0,
        New = 1,
        /// <summary>
        /// A buff: without IsAdditional a person holds one of each def.
        /// </summary>
        Buff = 2,
    }
    public enum g_emMouseOnMap
    {
        OnMapClick = 0,
        OnMapDragBegin = 1,
        OnMapDraging = 2,
        OnMapDragEnd = 3,
    }
    public enum g_emNeedType
    {
        None = 0,
        Food = 1,
        Water = 2,
        Rest = 3,
        Fun = 4,
        Practice = 5,
        MindState = 6,
        Demons = 7,
    }
    public enum g_emNpcAniIdleKind
    {
        None = 0,
        Water = 1,
        Fight = 2,
        RH_Fight = 3,
        DB_Fight = 4,
        BOW_FIGHT = 5,
    }
    public enum g_emNpcAniKind
    {
        Idle = 0,
        Move = 1,
    }
    /// <summary>
    /// Base attributes take 0 to 4, and Count (12) is one past Feeling, so it sizes an array over
    /// every member.
    /// </summary>
    public enum g_emNpcBasePropertyType
    {
        Perception = 0,
        Physique = 1,
        Charisma = 2,
        Intelligence = 3,
        Luck = 4,
        /// <summary>
        /// A marker at 5. Each function member here equals _FUNCTIONBEGIN plus the
        /// g_emHealthFunction value of the same name: Pain is 5 + 1 = 6, Feeling is 5 + 6 = 11.
        /// </summary>
        _FUNCTIONBEGIN = 5,
        Pain = 6,
        Consciousness = 7,
        Meridian = 8,
        Movement = 9,
        Operation = 10,
        Feeling = 11,
        Count = 12,
    }
    public enum g_emNpcBodyType
    {
        None = 0,
        Normal = 1,
        Strong = 2,
        Big = 3,
    }
    public enum g_emNpcCamp
    {
        None = 0,
        Player = 1,
        Friend = 2,
        Enemy = 3,
    }
    public enum g_emNpcCarryKind
    {
        None = 0,
        Thing = 1,
        Npc = 2,
        Water = 3,
        Explore = 4,
        BodyPuppet = 5,
    }
    /// <summary>
    /// [Flags] with bits from 2 up, so one NPC can be, for example, Downed and Dying at once (10).
    /// Normal is 0, so HasFlag(Normal) is true for every value.
    /// </summary>
    [System.Flags]
    public enum g_emNpcHealthState
    {
        Normal = 0,
        Downed = 2,
        Coma = 4,
        Dying = 8,
        Demon = 16,
        /// <summary>In good health: none of the other states, as Normal.</summary>
        Good = Normal,
    }
    /// <summary>
    /// _LIKE (8) and _LOVE (12) are markers that split the kinds into three numeric bands: 1–7,
    /// 9–11 and 13–14.
    /// </summary>
    public enum g_emNpcInteractiveKind
    {
        None = 0,
        SayHello = 1,
        Talk = 2,
        DeepTalk = 3,
        Neglect = 4,
        Quarrel = 5,
        Insult = 6,
        Fight = 7,
        _LIKE = 8,
        Declaration = 9,
        Amuse = 10,
        BeDeclaration = 11,
        _LOVE = 12,
        Intimacy = 13,
        Tenderness = 14,
    }
    /// <summary>
    /// Explicit values run 0 to 5, then NpcHuman2 is set to 8.
    /// </summary>
    public enum g_emNpcRaceType
    {
        Animal = 0,
        Monster = 1,
        Wisdom = 2,
        Puppet = 3,
        Special = 4,
        Boss = 5,
        /// <summary>
        /// None and YSZR have no explicit values, so they take 6 and 7 after Boss (5).
        /// </summary>
        None,
        YSZR,
        NpcHuman2 = 8,
    }
    public enum g_emNpcRank
    {
        Normal = 0,
        Worker = 1,
        Disciple = 2,
        Joiner = 3,
        /// <summary>
        /// No rank given (a story event's default): the same value as Normal, which unset fields
        /// hold, read as "any rank".
        /// </summary>
        None = 0,
    }
    /// <summary>
    /// Richer labels have higher numbers. SmallPoor is only a second name for Poor (1).
    /// </summary>
    public enum g_emNpcRichLable
    {
        Poorest = 0,
        Poor = 1,
        Normal = 2,
        Rich = 3,
        Richest = 4,
        SmallPoor = Poor,
    }
    public enum g_emNpcSex
    {
        None = 0,
        Male = 1,
        Female = 2,
    }
    /// <summary>
    /// Skills run 1 to 15, and _Count (16) is one past the last.
    /// </summary>
    public enum g_emNpcSkillType
    {
        None = 0,
        Fight = 1,
        Qi = 2,
        SocialContact = 3,
        Medicine = 4,
        Cooking = 5,
        Building = 6,
        Farming = 7,
        Mining = 8,
        Art = 9,
        Manual = 10,
        DouFa = 11,
        DanQi = 12,
        Fabao = 13,
        FightSkill = 14,
        Barrier = 15,
        /// <summary>
        /// Drug (15) equals Barrier, so converting 15 to a string may give either name.
        /// </summary>
        _Count = 16,
        /// <summary>The last skill, as the bound of a loop from Fight that covers every skill.</summary>
        Drug = _Count - 1,
    }
    /// <summary>
    /// Not [Flags]: each member is a separate index. Boolean flags take 1 to 60 below _FLAGEND
    /// (10000). Members from 10001 to 10018 lie past that marker, and _Other (100000) sits above
    /// them all.
    /// </summary>
    public enum g_emNpcSpecailFlag
    {
        None = 0,
        FLAG_NOMAGIC = 1,
        FLAG_FIGHTHIDE = 2,
        FLAG_LEFTHANDED = 3,
        FLAG_LAME = 4,
        FLAG_OPPOSITESEXANI_M = 5,
        FLAG_OPPOSITESEXANI_F = 6,
        FLAG_HAVEUMBRELLA = 7,
        FLAG_CANNOT_UNEQUPT = 8,
        FLAG_DISSATISFACTION = 9,
        FLAG_BASEPRACTICE = 10,
        FLAG_NEGATIVETIME = 11,
        FLAG_NONEED = 12,
        FLAG_MAGICDAMAGE = 13,
        FLAG_NOCOMMUNICATE = 14,
        FLAG_NOMOOD = 15,
        FLAG_MAGIC = 16,
        FLAG_NOTNEGATIVE = 17,
        FLAG_ISVISTOR = 18,
        FLAG_Healing_Damage = 19,
        FLAG_Healing_Physique = 20,
        FLAG_Healing_Intelligence = 21,
        FLAG_Healing_Charisma = 22,
        FLAG_Healing_Perception = 23,
        FLAG_AbsorbGong_5 = 24,
        FLAG_AbsorbGong_6 = 25,
        FLAG_AbsorbGong_9 = 26,
        FLAG_SACRIFICIAL = 27,
        FLAG_NOLING = 28,
        FLAG_TREATSLEEP = 29,
        FLAG_RUNAWAY = 30,
        FLAG_FLYGAWALY = 31,
        FLAG_PRACTICEDIE = 32,
        FLAG_SeachSoul = 33,
        FLAG_MAGICING = 34,
        FLAG_NoDemon = 35,
        FLAG_ANIMAL_LEAVEMAP = 36,
        FLAG_FREEPATH = 37,
        FLAG_PRACTIVING = 38,
        FLAG_THUNDERING = 39,
        FLAG_ISFREE = 40,
        FLAG_NOFIGHT = 41,
        FLAG_DROPSOULCRYSTAL = 42,
        FLAG_ISTEACHER = 43,
        FLAG_BEPICK = 44,
        FLAG_NOTRUNAWAY = 45,
        FLAG_FLAG = 46,
        FLAG_NOSLEEP = 47,
        FLAG_NYFOLLOW = 48,
        FLAG_CANTSELECT = 49,
        FLAG_GLODTITLE = 50,
        FLAG_EXPLORESTAY = 51,
        FLAG_CANTEXPLORESTAY = 52,
        FALG_LINGXIZHOU = 53,
        FLAG_WUYINKESHEN = 54,
        FLAG_CANTBEMAGIC = 55,
        FLAG_NOENTERSKILL = 56,
        FLAG_GODMODE = 57,
        FLGH_NOTEATPRACTICEFOOD = 58,
        FLAG_CANTSCAN = 59,
        FLAG_ZHUSHI_CUITI = 60,
        _FLAGEND = 10000,
        SkillSing = 10001,
        OutFireCount = 10002,
        CarryKind = 10003,
        HelperType = 10004,
        WaitHelping = 10005,
        LostHand = 10006,
        LostEye = 10007,
        WaitReceive = 10008,
        MapExploring = 10009,
        WorkBroken = 10010,
        BrokenNeck = 10011,
        WaitDefection = 10012,
        NpcBindPuppet = 10013,
        PuppetBindNpc = 10014,
        TeachFlag = 10015,
        PuppetFrom = 10016,
        NoFog_Wait4Use = 10017,
        NeedSarifice = 10018,
        _Other = 100000,
    }
    public enum g_emNpcTitleType
    {
        Normal = 0,
        Tang = 1,
        TangMaster = 2,
    }
    public enum g_emPathEndMode
    {
        None = 0,
        OnPos = 1,
        Touch = 2,
        TouchOnly = 3,
        AroundTouchOnly = 4,
        Immediately = 5,
    }
    public enum g_emPlantKind
    {
        None = 0,
        HighPlant = 1,
        LowPlant = 2,
        Mine = 3,
        Object = 4,
    }
    /// <summary>
    /// Tiny has no explicit value, so it takes 7 after FireDie (6), and Seed_4th is set to 8.
    /// </summary>
    public enum g_emPlantState
    {
        Hide = 0,
        Growing = 1,
        Riping = 2,
        Riped = 3,
        Wither = 4,
        HarvestedDie = 5,
        FireDie = 6,
        Tiny,
        Seed_4th = 8,
    }
    /// <summary>
    /// [Flags] with bits from 2 up, so one withering plant can carry several reasons at once. For
    /// example, Temp | Fertility is 10.
    /// </summary>
    [System.Flags]
    public enum g_emPlantWitherReason
    {
        None = 0,
        Temp = 2,
        Ling = 4,
        Fertility = 8,
        Sesson = 16,
        Element = 32,
        LingLack = 64,
    }
    public enum g_emPracticeBehaviourKind
    {
        None = 0,
        Practice = 1,
        Quiet = 2,
        Skill = 3,
    }
    public enum g_emPracticeResourceType
    {
        None = 0,
        Ling = 1,
        Experience = 2,
        Understand = 3,
        Stage = 4,
        Age = 5,
    }
    /// <summary>
    /// Positive ranks take 1 to 4, negative ranks take -1 to -4, and None (0) sits between them.
    /// The members are declared out of numeric order.
    /// </summary>
    public enum g_emPrestigeRank
    {
        None = 0,
        Rank13 = 4,
        Rank12 = 3,
        Rank11 = 2,
        Rank0 = 1,
        Rank01 = -1,
        Rank21 = -2,
        Rank22 = -3,
        Rank23 = -4,
    }
    public enum g_emProduceKind
    {
        None = 0,
        Cooking = 1,
        Smithing = 2,
        Handwork = 3,
        Sew = 4,
        StoneWork = 5,
        DrugProduct = 6,
        CutWood = 7,
        RefiningDan = 8,
        Sacrifice = 9,
    }
    public enum g_emRelationLevel
    {
        None = 0,
        School = 1,
        Practice2 = 2,
        Practice1 = 3,
        Family2 = 4,
        Friend = 5,
        Fancy = 6,
        Lover = 7,
        Enemy = 8,
        Family1 = 9,
    }
    public enum g_emReplayDataType
    {
        MouseOnMap = 0,
        ChangeMode = 1,
        BuildingProduce = 2,
        ThingBnt = 3,
        NpcJob = 4,
        SchoolPlan = 5,
        PlantArea = 6,
        StorageArea = 7,
        NpcRandom = 8,
    }
    /// <summary>
    /// [Flags] with one bit per kind from 2 up, so a single room value can hold several kinds. For
    /// example, BedRoom | Kitchen is 66.
    /// </summary>
    [System.Flags]
    public enum g_emRoomKind
    {
        None = 0,
        BedRoom = 2,
        AncestorRoom = 4,
        WorkRoom = 8,
        BaoRoom = 16,
        DanRoom = 32,
        Kitchen = 64,
        StorageRoom = 128,
    }
    public enum g_emSchoolData
    {
        NumWorker = 0,
        NumDisciple = 1,
        NumDie = 2,
        KillNormal = 3,
        KillDisciple = 4,
        Help = 5,
        Explore = 6,
        FoundPlace = 7,
        FoundEsoterica = 8,
        Fabao = 9,
        Danyao = 10,
        Fu = 11,
        Magic = 12,
        WaitReceive = 13,
        WaitAccept = 14,
    }
    public enum g_emSchoolLevel
    {
        None = 0,
        Zhai = 1,
        Pai = 2,
        Dong = 3,
    }
    /// <summary>
    /// None is 0, and the seasons run Spring (1) to Winter (4).
    /// </summary>
    public enum g_emSeason
    {
        None = 0,
        Spring = 1,
        Summer = 2,
        Autumn = 3,
        Winter = 4,
    }
    public enum g_emSelectMode
    {
        None = 0,
        Single = 1,
        Line = 2,
        Straight = 3,
        Rect = 4,
        Ellipse = 5,
        /// <summary>
        /// Self has no explicit value, so it takes 6 after Ellipse (5).
        /// </summary>
        Self,
        /// <summary>One thing at a time: the same mode as Single, under the name the selection code compares with.</summary>
        One = Single,
    }
    public enum g_emSelectThingSort
    {
        None = 0,
        Npc = 1,
        Item = 2,
        Building = 3,
        Plant = 4,
        StorageSpace = 5,
        PlantSpace = 6,
        RoomSpace = 7,
        TangSpace = 8,
        VBuilding = 9,
        BreedingSpace = 10,
        /// <summary>
        /// One past BreedingSpace (10), so it sizes an array over every sort.
        /// </summary>
        Count = 11,
    }
}
