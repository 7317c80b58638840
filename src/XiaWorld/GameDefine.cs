/*
 * Holds the game's shared tuning constants, lookup tables and small helper methods in one static
 * class. Display text is fetched through TFMgr.Get inside static field initializers, so each
 * string is read once, when the class is first touched, and kept for the rest of the run. Many
 * float-keyed tables are threshold ladders read by GetValueByMap, which returns the value of the
 * first entry whose key is not above the input, so their entries are written from the highest key
 * down. The helpers turn enums, bit flags and numbers into text, colors and icon paths; roll
 * weighted random damage onto NPCs; fill template tokens; and test sight lines, bed and room
 * sharing, and element relations. TempDesc and TempFixedDec carry state from one call to the next,
 * and each has its own method that clears it.
 */
namespace XiaWorld {
    using System;
    using System.Collections.Generic;
    using CreativeSpore.SuperTilemapEditor;
    using UnityEngine;



    

    // 游戏常量定义和静态方法库
    public static class GameDefine
    {
        /// <summary>
        /// Plain record for one room kind, filled only through the m_RoomKindData initializer. Dir
        /// is the facing and Desc is the text shown for that same facing, so the two must be
        /// changed together.
        /// </summary>
        public struct RoomKindData
        {
            public string Name;
            /// <summary>
            /// Facing as a g_emThingDir; Dir2TileFlag is the helper here that turns such a value
            /// into tile flags.
            /// </summary>
            public g_emThingDir Dir;
            public string Desc;
        }


        #region 常量

        //最低更新版本
        public const float Mod_Valid = 0.95f;
        //前台逻辑帧数
        public const int GAME_FPS = 30;
        //前台逻辑帧间隔
        public const float GAME_DT = 1.0f / GAME_FPS;
        //一天多少秒
        public const float DAY_SECOND = 600;
        //一小时多少秒
        public const float HOUR_SECOND = 25f;
        //一分钟多少秒
        public const float MINUTE_SECOND = 25f / 60.0f;
        //积雪达到
        public const float MAX_SONW_NEED = 1200;
        // 灵气退潮时间
        public const float FOGBACK_SECOND = HOUR_SECOND * 24 * 3f;
        public const int LEAD_EXPERIENCEPOINT = 5;

        // 点击增加npc热度地位
        public const int NPCHOTPOINT_CLICK = 5;
        // 镜头看到加一
        public const int NPCHOTPOINT_LOOK = 1;

        /// <summary>
        /// Shared text buffer. AddTempDescLine appends a line and "\n", and ClearTempDesc sets it
        /// back to null. String concatenation treats null as empty, so the first append after a
        /// clear yields just that line and its newline.
        /// </summary>
        public static string TempDesc;
        /// <summary>
        /// Holds the same 0.95 as Mod_Valid.
        /// </summary>
        public const float SAVEFILE_VNEED = 0.95f;
        public const int MAX_WALKABLE_COST = 100;

        #region Save
        //最大自动存档文件个数
        public const int AUTOSAVE_COUNT = 5;
        /// <summary>
        /// HOUR_SECOND 25 × 12 × 3 = 900 seconds, which is 1.5 in-game days at DAY_SECOND 600. It
        /// has the same value as HARD_AUTOSAVE_TIME, but only this one follows HOUR_SECOND if that
        /// constant is retuned.
        /// </summary>
        public const float AUTOSAVE_TIME = HOUR_SECOND * 12 * 3f;
        /// <summary>
        /// A literal 900, equal to what AUTOSAVE_TIME works out to today, but fixed in seconds
        /// rather than derived from HOUR_SECOND.
        /// </summary>
        public const float HARD_AUTOSAVE_TIME = 900f;
        #endregion

        /// <summary>
        /// Three map sizes, smallest first; any index into this array must be 0 to 2.
        /// </summary>
        public static int[] MAPSIZES = new int[] { 96, 128, 192 };

        #region Skill
        public const int OLD_SCHOOLID = 1000000;
        /// <summary>
        /// Base skill level cap. GetSkillDesc shows the cap as skill.Addv2 + 20, and
        /// GetSkillLevelDes starts its highest band at 16.
        /// </summary>
        public const int MAX_SKILLLEVEL = 20;
        public const float MOOD_RANDOM_INTERVAL = 60f;
        public const float NPC_FEELING_INTERVAL = 5f;
        public const float NPC_FEELING_RADIUS = 4F;
        // 上限最大100个
        public const int NPC_MEMERY_COUNT = 100;
        public const float NPC_LAYBEAD_HEALTH = 0.6f;
        public const float GOD_PRACTIVE_COUNTDONW = 0.9f;
        public const float FIGHTSKILL_HITCLOUD = 1f;
        public const float BODYBROKEN_DAMAGE2ROOT = 0.5f;

        // 正常工作状态的工作时间
        public const float NORMALWORK_VALUE = 24f;
        // 灵韵更新时间
        public const float LINGDATA_UPDATE = 16;
        // 尸体clean时间
        public const float NPC_CORPSETIME = 300f;
        // 尸体消失时间
        public const float NPC_BODYDESTROYTIME = 1800f;
        // 视野内停留页面的时间
        public const float MAPEXPLORSSTAYTIME = 120f;
        public const int DefectionDissatisfactionCount = 10;
        public const float JOB_CARRYWATER_COUNT = 60f;
        public const float NPC_STOPCHECK_TIME = 3f;
        public const float SNOW_TEMPLATE = 1f;
        public const float SNOW_AUTO_TEMPLATE = -40f;

        #region Practive
        // 阵法强化cost折点
        public const int PRACTICE_ZHENFA_MAXCAST = 15;
        // 一次修炼动作的最短工作时间
        public const float PRACTICE_WORK_MINTIME = 60;

        // 满炼精期修习1秒的经验
        public const float PRACTICE_REFINING_BASEEXP = 1000;
        // 满功法修习1秒的经验
        public const float PRACTICE_SKILL_BASEEXP = 9600;
        // 筑基的消耗
        public const float PRACTICE_ZHUJI_COST = 25000;
        // 筑基的进度
        public const float PRACTICE_ZHUJI_BASESPEED = 0.4f;

        // 灵气增加的速度
        public const float PRACTICE_GOLD_ADDLINGMAX_F = 0.015f;
        // 灵气圈攻击力增加的灵韵系数
        public const float PRACTICE_PRACTICEVALUE_ADDLINGMAX_F = 0.05f;
        // 灵气圈每多一格，灵气大小增加的值
        public const float ACCUMULATIVELING_BASE = 500f;

        // 领悟cost
        public const float PRACTICE_UNDERSTAND_COST = 500f;
        // 炼精化气的基础值
        public const float PRACTICE_PRACTICECOST = 0.005f;
        // 炼精化气的基础进度
        public const float PRACTICE_BASESPEED = 0.4f;
        // 领悟的基础经验
        public const float PRACTICE_UNDERSTAND_BASERATE = 0.03f;

        // 同功法时，领悟值进度率
        public const float PRACTICE_MASTER_SAMEGONGSPEED = 1.5f;
        // 不同功法时，领悟值进度率
        public const float PRACTICE_MASTER_SPEED = 1.2f;
        // 吸收灵气的半径
        public const int PRACTICE_ABSORLING_RADIOUS = 1;
        // 吸收灵气的速度
        public const float PRACTICE_ABSORLING_TIME = 50f;
        #endregion

        #endregion

        #region NPC BasePropty 

        #region Shared
        // =====================
        public const string BODYPART_RIGHTHAND = "RightMetacarpal";
        public const string BODYPART_LEFTTHAND = "LeftMetacarpal";
        public const string BODYPART_RIGHTHANDARM = "RightRadiusAndUlna";
        public const string BODYPART_LEFTTHANDARM = "LeftRadiusAndUlna";
        public const string BODYPART_LEFTFOOT = "LeftTibia";
        public const string BODYPART_RIGHTFOOT = "RightTibia";
        public const string BODYPART_GENITALS = "Genitals";
        public const string BODYPART_LEFTEYE = "LeftEye";
        public const string BODYPART_RIGHTEYE = "RightEye";
        public const string BODYPART_FACE = "Face";

        // 信息事件参悟同功法的npc
        public const int EVENTID_NEWMASTER = 10003;
        // 信息事件参悟没有指点人
        public const int EVENTID_NOMASTER = 10004;
        // 信息事件新入门
        public const int EVENTID_JOINER = 10005;
        /// <summary>
        /// The event ids in this group (10003 to 10005 and 10017) do not overlap the ids
        /// UnLockLevel2Event hands out (10000 to 10002 and 10007 to 10009).
        /// </summary>
        public const int EVENTID_ENEMY = 10017;

        #endregion
        #endregion
        #endregion

        #region Kingdom
        /// <summary>
        /// Six values indexed 0 to 5. The last two are both 10000, so indices 4 and 5 give the same
        /// amount.
        /// </summary>
        public static float[] TREEEXP_KILL = new float[] { 500, 2000, 3500, 6000, 10000, 10000 };
        public const float MSG_KEEP_TIME = 120f;
        public const float NEEDFLY_DISTANCE = 15f;
        #endregion

        #region 寿元
        public const float TREEEXP_BASEPRACTIVE = 1f;
        public const float TREEEXP_GETFUN = 0.4f;
        public const float TREEEXP_PRACTICESKILL = 3f;
        public const float TREEEXP_DAN_N = 50f;
        public const float TREEEXP_FABAO_N = 10f;
        public const float TREEEXP_FU_N = 50f;

        #endregion

        #region 门派
        /// <summary>
        /// Indexed by the numeric value of g_emSchoolLevel through GetSchoolMaxNpc, so those values
        /// must stay within 0 to 3. SchoolMaxDNpc holds the same four numbers, but it is a separate
        /// array and can be tuned on its own.
        /// </summary>
        public static int[] SchoolMaxNpc = new int[] { 12, 12, 24, 36 };
        public static int[] SchoolMaxDNpc = new int[] { 12, 12, 24, 36 };

        #endregion

        #region 自动炼魂
        public static float SOULCRYSTALYOU_BASE = 0.9f;
        public static float SOULCRYSTALLING_BASE = 0.9f;
        /// <summary>
        /// Skill names for disciples, indexed by the numeric value of g_emNpcSkillType through
        /// GetSkillName. Index 0 is empty and there are 16 entries, so skill type numbers must stay
        /// within 0 to 15. This array differs from skilltxt only at indices 4 and 10.
        /// </summary>
        private static readonly string[] skilltxtDisciple = new string[] { string.Empty, TFMgr.Get("战斗"), TFMgr.Get("气感"), TFMgr.Get("处世"), TFMgr.Get("炼丹"),
																															TFMgr.Get("烹饪"),TFMgr.Get("版筑"),TFMgr.Get("农耕"),TFMgr.Get("金石"),TFMgr.Get("雅艺"),
																															TFMgr.Get("炼器"),TFMgr.Get("斗法"),TFMgr.Get("丹器"),TFMgr.Get("御器"),TFMgr.Get("术法"),
																															TFMgr.Get("护体"),};
        /// <summary>
        /// Skill names for non-disciples, with the same 16-slot layout as skilltxtDisciple.
        /// GetBackStoryLogicDesc always reads this array, whatever the NPC's rank.
        /// </summary>
        private static readonly string[] skilltxt = new string[] { string.Empty, TFMgr.Get("战斗"), TFMgr.Get("气感"), TFMgr.Get("处世"), TFMgr.Get("歧黄"),
																															TFMgr.Get("烹饪"),TFMgr.Get("版筑"),TFMgr.Get("农耕"),TFMgr.Get("金石"),TFMgr.Get("雅艺"),
																															TFMgr.Get("巧匠"),TFMgr.Get("斗法"),TFMgr.Get("丹器"),TFMgr.Get("御器"),TFMgr.Get("术法"),
																															TFMgr.Get("护体"),};
        /// <summary>
        /// Season names with an empty slot 0, so a season number from 1 to 4 indexes the array
        /// directly.
        /// </summary>
        public static readonly string[] sessontxt = new string[] { string.Empty, TFMgr.Get("春"), TFMgr.Get("夏"), TFMgr.Get("秋"), TFMgr.Get("冬") };

        // 表名，姓，名
        public static readonly List<string[]> NewbeeNpcs = new List<string[]>() {
        new string[]{"2",TFMgr.Get("秋"),TFMgr.Get("思")},
        new string[]{"1",TFMgr.Get("长孙"),TFMgr.Get("山")},
        new string[]{"1",TFMgr.Get("闻人"),TFMgr.Get("玉")},
        new string[]{"2",TFMgr.Get("隋"),TFMgr.Get("文烟")},
        };
        /// <summary>
        /// Base property names, indexed by the numeric value of g_emNpcBasePropertyType through
        /// GetBasePropertyName. There are 12 entries, and index 5 is an empty string between the
        /// first five names and the last six. The separate BasePDesc list has only six entries.
        /// </summary>
        private static readonly string[] functiontxt = new string[] {TFMgr.Get("神识"),TFMgr.Get("根骨"),TFMgr.Get("魅力"),TFMgr.Get("悟性"),
																			TFMgr.Get("机缘"),string.Empty,
                                                                      TFMgr.Get("痛感"),TFMgr.Get("意识"),TFMgr.Get("经脉"),TFMgr.Get("移动"),TFMgr.Get("身手"),TFMgr.Get("感知")             };

        /// <summary>
        /// Disciple icon paths with the same 16-slot indexing as skilltxtDisciple. Slots 0 and 5 to
        /// 8 are empty strings, so GetSkillIcon returns an empty path for those skill types.
        /// </summary>
        private static readonly string[] skilliconDisciple = new string[] { string.Empty,"res/Sprs/ui/xrui_bg20","res/Sprs/ui/xrui_bg21","res/Sprs/ui/xrui_bg34","res/Sprs/ui/xrui_bg40",
																															string.Empty,string.Empty,string.Empty,string.Empty,
																															"res/Sprs/ui/xrui_bg35","res/Sprs/ui/xrui_bg39",
																															"res/Sprs/ui/xrui_bg41","res/Sprs/ui/xrui_bg23",
																															"res/Sprs/ui/xrui_bg36","res/Sprs/ui/xrui_bg37","res/Sprs/ui/xrui_bg38"};
        /// <summary>
        /// Non-disciple icon paths, where only slot 0 is empty. Slots 1, 2 and 11 to 15 hold the
        /// same paths as the disciple array.
        /// </summary>
        private static readonly string[] skillicon = new string[] { string.Empty,"res/Sprs/ui/xrui_bg20","res/Sprs/ui/xrui_bg21","res/Sprs/ui/xrui_bg15","res/Sprs/ui/xrui_bg14",
																															"res/Sprs/ui/xrui_bg16","res/Sprs/ui/xrui_bg18","res/Sprs/ui/xrui_bg19",
																															"res/Sprs/ui/xrui_bg13","res/Sprs/ui/xrui_bg17",
																															"res/Sprs/ui/xrui_bg12","res/Sprs/ui/xrui_bg41","res/Sprs/ui/xrui_bg23",
																															"res/Sprs/ui/xrui_bg36","res/Sprs/ui/xrui_bg37","res/Sprs/ui/xrui_bg38" };

        /// <summary>
        /// Disciple skill descriptions read by GetSkillDesc(type, disciple). The 16 entries follow
        /// skilltxtDisciple's order and differ from skillDesc only at indices 4 and 10, the same
        /// slots where the two name arrays differ.
        /// </summary>
        private static readonly string[] skillDescDisciple =
            new string[] {string.Empty, TFMgr.Get("影响战斗能力。"), TFMgr.Get("影响角色灵气最大值。"), TFMgr.Get("影响角色之间互动事件发生的概率，招募角色的概率等。"),
                      TFMgr.Get("影响炼丹时的速度，炼丹时的产量，炼丹时的成功率。"),TFMgr.Get("影响烹饪速度，烹饪成功率等。"),
                      TFMgr.Get("影响建筑速度，建筑受伤时的概率等。"),TFMgr.Get("影响种植作物速度，收获作物产量等。"), TFMgr.Get("影响采掘速度，采掘产量等。"),
                      TFMgr.Get("影响制作物品品质等。"),TFMgr.Get("影响炼器时的速度，炼器产品的质量，炼器成功率以及炼器品阶加成。"),TFMgr.Get("影响进入内门时，御物，术法，护体的初始等级。"),
                      TFMgr.Get("影响岐黄，巧匠技巧，在进入内门时转化为炼丹，炼器的比例。"),TFMgr.Get("影响角色驾驭法宝的能力。"),
                      TFMgr.Get("影响角色施展咒法的能力。"),TFMgr.Get("影响角色灵气抵挡伤害的能力。"),};
        /// <summary>
        /// Non-disciple descriptions, in the same order as skilltxt.
        /// </summary>
        private static readonly string[] skillDesc =
            new string[] {string.Empty, TFMgr.Get("影响战斗能力。"), TFMgr.Get("影响角色灵气最大值。"), TFMgr.Get("影响角色之间互动事件发生的概率，招募角色的概率等。"),
                      TFMgr.Get("影响制药速度，治疗外门伤的疗效等"),TFMgr.Get("影响烹饪速度，烹饪成功率等。"),
                      TFMgr.Get("影响建筑速度，建筑受伤时的概率等。"),TFMgr.Get("影响种植作物速度，收获作物产量等。"), TFMgr.Get("影响采掘速度，采掘产量等。"),
                      TFMgr.Get("影响制作物品品质等。"),TFMgr.Get("影响制作物品速度，制作物品品质等。"),TFMgr.Get("影响进入内门时，御物，术法，护体的初始等级。"),
                      TFMgr.Get("影响岐黄，巧匠技巧，在进入内门时转化为炼丹，炼器的比例。"),TFMgr.Get("影响角色驾驭法宝的能力。"),
                      TFMgr.Get("影响角色施展咒法的能力。"),TFMgr.Get("影响角色灵气抵挡伤害的能力。"),};
        #endregion

        #region Color
        public static Color FireColor = new Color(0.24f, 0.24f, 0.24f, 1f);

        /// <summary>
        /// Five element colors followed by one for the no-element slot. GetElementColor reads index
        /// (kind number − 1), so kinds numbered 1 to 6 are in range. The None kind never reaches
        /// this array because it returns black first.
        /// </summary>
        private static readonly Color[] ElementColors = new Color[] {  GameUlt.HtmlString2Color("#FFCC00FF")/*金*/,
                                                                        GameUlt.HtmlString2Color("#006600FF")/*木*/ ,
                                                                        GameUlt.HtmlString2Color("#0099FFFF")/*水*/,
                                                                        GameUlt.HtmlString2Color("#CC0000FF")/*火*/,
                                                                        GameUlt.HtmlString2Color("#666600FF")/*土*/,
                                                                        GameUlt.HtmlString2Color("#FFFFFFFF")};     //无

        /// <summary>
        /// Seven colors, with white at index 0.
        /// </summary>
        public static readonly Color[] FengshuiColors = new Color[] { GameUlt.HtmlString2Color("#FFFFFFFF"),
                                                                    GameUlt.HtmlString2Color("#009900FF"),
                                                                    GameUlt.HtmlString2Color("#1AA100FF"),
                                                                    GameUlt.HtmlString2Color("#9AFF9AFF"),
                                                                    GameUlt.HtmlString2Color("#FFF92BFF"),
                                                                    GameUlt.HtmlString2Color("#FF8211FF"),
                                                                    GameUlt.HtmlString2Color("#FF0000FF") };

        /// <summary>
        /// Five colors read by GetRateColor at index rate / 3 using integer division, so rates 0 to
        /// 14 are in range; for example, rate 7 gives index 2. The thresholds of Rate2Txt (0, 3, 6,
        /// 9, 12) fall on the same boundaries.
        /// </summary>
        public static Color[] RateColors = new Color[] { Color.white,
                                            GameUlt.HtmlString2Color("#00c400"),
                                            GameUlt.HtmlString2Color("#0099cc"),
                                            new Color(0.785f,0,1),
                                            GameUlt.HtmlString2Color("#FF8B00")};
        #endregion

        #region UI
        /// <summary>
        /// Help text for each work kind. Every value starts with the same colored header and then
        /// lists tasks separated by newlines. Xiulian has a name in workBehaviourtxt but no entry
        /// here, so looking it up with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<g_emBehaviourWorkKind, string> workBehaviourDesc = new Dictionary<g_emBehaviourWorkKind, string>()
        {
            {g_emBehaviourWorkKind.Build,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n移除地板\n拆除建筑\n修理建筑\n移动和安装建筑\n建造建筑\n搬运建筑原料")},
            {g_emBehaviourWorkKind.Care,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n搬人上床\n照顾病人")},
            {g_emBehaviourWorkKind.Carry,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n祭祀\n搬人上床\n搬运燃料\n埋葬\n搬运角色\n挑水\n搬运物品\n搬运生产原料\n打扫地面")},
            {g_emBehaviourWorkKind.Clean,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n扫地")},
            {g_emBehaviourWorkKind.Cooking,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n烹饪\n搬运烹饪原料")},
            {g_emBehaviourWorkKind.Cutoff,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n劈柴\n搬运劈柴原料\n砍伐树木\n割除植物")},
            {g_emBehaviourWorkKind.Handwork,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n切石\n搬运切石原料\n手工制造\n搬运手工原料")},
            {g_emBehaviourWorkKind.Hunting,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n屠宰\n狩猎\n探索")},
            {g_emBehaviourWorkKind.Mine,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n开采矿石")},
            {g_emBehaviourWorkKind.OutFire,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n灭火")},
            {g_emBehaviourWorkKind.Plant,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n收获植物\n种植植物")},
            {g_emBehaviourWorkKind.Rest,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n上床休养")},
            {g_emBehaviourWorkKind.Sew,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n制作衣物\n搬运衣物原材料")},
            {g_emBehaviourWorkKind.Smithing,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n锻造物品\n搬运锻造原料")},
            {g_emBehaviourWorkKind.Treat,TFMgr.Get("[color=#9e6404]相关工作：[/color]\n治疗普通疾病\n制药")}
        };

        /// <summary>
        /// Three power texts, lowest first. FengshuiItemPowerLevel returns 0 to 2, the same index
        /// range.
        /// </summary>
        public static readonly string[] FSItemPowerDesc = new string[]
        {
        TFMgr.Get("略有灵韵"),
        TFMgr.Get("灵韵天生"),
        TFMgr.Get("灵韵澎湃")
        };

        /// <summary>
        /// Six size words used in item text: index 0 is the any-size word, and 1 to 5 run from
        /// smallest to largest. FSItemRoomLevel produces levels 0 to 5, matching these indices.
        /// </summary>
        public static readonly string[] FSItemRoomLevelDesc = new string[]
        {
            TFMgr.Get("任意大小的"),
        TFMgr.Get("极小的"), TFMgr.Get("狭小的"), TFMgr.Get("大小适中的"),TFMgr.Get("宽大的"),TFMgr.Get("极大的")
        };

        /// <summary>
        /// The same five size words without the attributive ending, with an empty index 0 so levels
        /// 1 to 5 index it directly.
        /// </summary>
        public static readonly string[] RoomLevelDesc = new string[]
        {
            string.Empty,
        TFMgr.Get("极小"), TFMgr.Get("狭小"), TFMgr.Get("适中"),TFMgr.Get("宽大"),TFMgr.Get("极大")
        };

        /// <summary>
        /// Int ladder for the int overload of GetValueByMap. An input of 30 skips 100 and 50 and
        /// stops at 20, giving level 3. Any input from 1 to 9 gives 1, and 0 gives 0. Negative
        /// inputs match no key and fall through to the last entry's 0.
        /// </summary>
        public static readonly Dictionary<int, int> FSItemRoomLevel = new Dictionary<int, int>()
        {
            {100,5},
            {50,4},
            {20,3},
            {10,2},
            {1,1},
            {0,0}
        };

        /// <summary>
        /// Uses the same seven keys as Element2Txt. None maps to an empty string, so it adds
        /// nothing when concatenated into a sentence.
        /// </summary>
        public static readonly Dictionary<g_emElementKind, string> FSItemElementDesc = new Dictionary<g_emElementKind, string>()
        {
             { g_emElementKind.None,string.Empty},
             { g_emElementKind.Jin,TFMgr.Get("金属性")},
             { g_emElementKind.Mu,TFMgr.Get("木属性") },
             { g_emElementKind.Shui,TFMgr.Get("水属性") },
             { g_emElementKind.Huo,TFMgr.Get("火属性") },
             { g_emElementKind.Tu,TFMgr.Get("土属性") },
             { g_emElementKind.Chaos,TFMgr.Get("混元属性") },
        };

        /// <summary>
        /// Job names read by GetWorkName. Carry and Clean share one name. The dictionary indexer
        /// throws KeyNotFoundException for any kind without an entry, such as None.
        /// </summary>
        private static readonly Dictionary<g_emBehaviourWorkKind, string> workBehaviourtxt = new Dictionary<g_emBehaviourWorkKind, string>()
        {
            {g_emBehaviourWorkKind.Build,TFMgr.Get("筑工")},
            {g_emBehaviourWorkKind.Care,TFMgr.Get("照顾")},
            {g_emBehaviourWorkKind.Carry,TFMgr.Get("苦力")},
            {g_emBehaviourWorkKind.Clean,TFMgr.Get("苦力")},
            {g_emBehaviourWorkKind.Cooking,TFMgr.Get("膳夫")},
            {g_emBehaviourWorkKind.Cutoff,TFMgr.Get("木客")},
            {g_emBehaviourWorkKind.Handwork,TFMgr.Get("巧匠")},
            {g_emBehaviourWorkKind.Hunting,TFMgr.Get("猎户") },
            {g_emBehaviourWorkKind.Mine,TFMgr.Get("石工")},
            {g_emBehaviourWorkKind.OutFire,TFMgr.Get("救灾")},
            {g_emBehaviourWorkKind.Plant,TFMgr.Get("农人")},
            {g_emBehaviourWorkKind.Rest,TFMgr.Get("休养")},
            {g_emBehaviourWorkKind.Sew,TFMgr.Get("衣匠")},
            {g_emBehaviourWorkKind.Smithing,TFMgr.Get("铁匠")},
            {g_emBehaviourWorkKind.Treat,TFMgr.Get("郎中")},
			{g_emBehaviourWorkKind.Xiulian,TFMgr.Get("筑基")}
        };

        /// <summary>
        /// Label names read by GetItemLalbeName and GetItemCostDataName. There are 31 entries, and
        /// each of these labels appears in exactly one of the lists in ItemKindLinkLables.
        /// </summary>
        private static readonly Dictionary<g_emItemLable, string> ItemLabletxt = new Dictionary<g_emItemLable, string>()
        {
            {g_emItemLable.Wood,TFMgr.Get("木材")},
            {g_emItemLable.WoodBlock,TFMgr.Get("木料")},
            {g_emItemLable.Rock,TFMgr.Get("石头")},
            {g_emItemLable.RockBlock,TFMgr.Get("石块")},
            {g_emItemLable.Metal,TFMgr.Get("金属")},
            {g_emItemLable.Plant,TFMgr.Get("植物")},
            {g_emItemLable.PlantProduct,TFMgr.Get("植物产物")},
            {g_emItemLable.Ingredient,TFMgr.Get("食物原料")},
            {g_emItemLable.Meat,TFMgr.Get("肉类")},
            {g_emItemLable.Leather,TFMgr.Get("皮毛")},
            {g_emItemLable.Cloth,TFMgr.Get("布")},
            {g_emItemLable.Bone,TFMgr.Get("骨骼")},
            {g_emItemLable.LeftoverMaterial,TFMgr.Get("角料")},
            {g_emItemLable.Weapon,TFMgr.Get("武器")},
            {g_emItemLable.FightFabao,TFMgr.Get("法宝")},
            {g_emItemLable.TreasureFabao,TFMgr.Get("宝物")},
            {g_emItemLable.Hat,TFMgr.Get("披风")},
            {g_emItemLable.Clothes,TFMgr.Get("衣服")},
            {g_emItemLable.Trousers,TFMgr.Get("裤子")},
            {g_emItemLable.Food,TFMgr.Get("食物")},
            {g_emItemLable.Drug,TFMgr.Get("药物")},
            {g_emItemLable.Dan,TFMgr.Get("灵丹")},
            {g_emItemLable.Spell,TFMgr.Get("符咒")},
            {g_emItemLable.SpellPaper,TFMgr.Get("符纸")},
            {g_emItemLable.Tool,TFMgr.Get("工具")},
            {g_emItemLable.MetalBlock,TFMgr.Get("金属锭")},
            {g_emItemLable.Esoterica,TFMgr.Get("秘籍")},
            {g_emItemLable.LingStone,TFMgr.Get("灵石")},
            {g_emItemLable.Garbage,TFMgr.Get("垃圾")},
            {g_emItemLable.Other,TFMgr.Get("其他")},
            {g_emItemLable.SoulCrystal,TFMgr.Get("珀")}
        };

        /// <summary>
        /// Twenty-four conversation topics. RandomTalk can return any of them because
        /// UnityEngine.Random.Range with int arguments excludes the upper bound, so index 23 is the
        /// largest it can produce.
        /// </summary>
        private static string[] talktxts = new string[] { TFMgr.Get("食物"), TFMgr.Get("男人"), TFMgr.Get("女人"), TFMgr.Get("修炼"), TFMgr.Get("过往"),
                                                                    TFMgr.Get("美景"), TFMgr.Get("动物"), TFMgr.Get("功法"),TFMgr.Get("战斗"), TFMgr.Get("气感"),
                                                                    TFMgr.Get("厨艺"), TFMgr.Get("农事"), TFMgr.Get("玄学"),TFMgr.Get("邪教"),TFMgr.Get("正派"),
                                                                    TFMgr.Get("秘密"), TFMgr.Get("天气"), TFMgr.Get("门派"), TFMgr.Get("阵法"), TFMgr.Get("昨天"),
                                                                    TFMgr.Get("爱好"), TFMgr.Get("猫"), TFMgr.Get("狗"), TFMgr.Get("早饭")
        };

        /// <summary>
        /// Rank0 and Rank01 share the same text, so both ranks display identically.
        /// </summary>
        public static readonly Dictionary<g_emPrestigeRank, string> PrestigeTxts = new Dictionary<g_emPrestigeRank, string>()
        {
            { g_emPrestigeRank.None,TFMgr.Get("正邪未明")},
            {g_emPrestigeRank.Rank13,TFMgr.Get("正道魁首")},
            { g_emPrestigeRank.Rank12,TFMgr.Get("正道中流") },
            { g_emPrestigeRank.Rank11,TFMgr.Get("名门正派") },
            { g_emPrestigeRank.Rank0,TFMgr.Get("亦正亦邪")},
            { g_emPrestigeRank.Rank01,TFMgr.Get("亦正亦邪") },
            { g_emPrestigeRank.Rank21,TFMgr.Get("邪门歪道") },
            { g_emPrestigeRank.Rank22,TFMgr.Get("邪道砥柱") },
            { g_emPrestigeRank.Rank23,TFMgr.Get("魔门巨擘") }
        };

        /// <summary>
        /// Name, facing and facing text for seven room kinds. Each entry's Dir and Desc describe
        /// the same facing: for example, Kitchen is Left, and its text is the east-to-west wording.
        /// </summary>
        public static readonly Dictionary<g_emRoomKind, RoomKindData> m_RoomKindData = new Dictionary<g_emRoomKind, RoomKindData>
        {
            {g_emRoomKind.AncestorRoom,new RoomKindData{Name = TFMgr.Get("祖师殿"),Dir = g_emThingDir.Down,Desc = TFMgr.Get("坐北朝南")}},
            {g_emRoomKind.BaoRoom,new RoomKindData{Name = TFMgr.Get("炼宝阁"),Dir = g_emThingDir.Right,Desc = TFMgr.Get("坐西朝东")}},
            {g_emRoomKind.BedRoom,new RoomKindData{Name = TFMgr.Get("卧房"),Dir = g_emThingDir.Down,Desc = TFMgr.Get("坐北朝南")}},
            {g_emRoomKind.DanRoom,new RoomKindData{Name = TFMgr.Get("炼丹房"),Dir = g_emThingDir.Right,Desc = TFMgr.Get("坐西朝东")}},
            {g_emRoomKind.Kitchen,new RoomKindData{Name = TFMgr.Get("厨房"),Dir = g_emThingDir.Left,Desc = TFMgr.Get("坐东朝西")}},
            {g_emRoomKind.StorageRoom,new RoomKindData{Name = TFMgr.Get("仓库"),Dir = g_emThingDir.Up,Desc = TFMgr.Get("坐南朝北")}},
            {g_emRoomKind.WorkRoom,new RoomKindData{Name = TFMgr.Get("工坊"),Dir = g_emThingDir.Right,Desc = TFMgr.Get("坐西朝东")}}
        };

        /// <summary>
        /// Six property descriptions read by position; each text describes what the matching
        /// property affects.
        /// </summary>
        public static List<string> BasePDesc = new List<string>()
        {
            TFMgr.Get("角色对外界的探查与反馈的能力，影响角色的视野，以及需要精细工作的效率等属性。"),
            TFMgr.Get("角色身体的强度，影响角色的寿命，抗寒抗热，以及与体力相关的效率等属性。"),
            TFMgr.Get("角色获取他人好感的能力，包括外在容貌与内在气质，影响角色的社交能力。"),
            TFMgr.Get("角色思考的能力，影响角色的学习速度等属性。"),
            TFMgr.Get("角色受上天眷顾的程度，影响角色概率相关的属性。"),
            TFMgr.Get("角色在修炼上的潜在能力。潜力与角色的年龄与个人经历有关，一旦进入内门就会锁定，无法被改变。")
        };

        public static readonly Dictionary<g_emPracticeResourceType, string> PracticeResourcTxts = new Dictionary<g_emPracticeResourceType, string>()
        {
            {g_emPracticeResourceType.Ling,TFMgr.Get("灵气")},
            {g_emPracticeResourceType.Experience,TFMgr.Get("历练值")},
            {g_emPracticeResourceType.Understand,TFMgr.Get("领悟值")},
            {g_emPracticeResourceType.Stage,TFMgr.Get("修为")},
            {g_emPracticeResourceType.Age,TFMgr.Get("寿元")}
        };

        /// <summary>
        /// Virtual maps to the same text as Flesh, so the two kinds look alike in the UI.
        /// </summary>
        public static readonly Dictionary<g_emBodyPartKind, string> BodyPartTxt = new Dictionary<g_emBodyPartKind, string>()
        {
            {g_emBodyPartKind.Any,TFMgr.Get("任意")},
            {g_emBodyPartKind.Bone,TFMgr.Get("骨骼")},
            {g_emBodyPartKind.Flesh,TFMgr.Get("皮肉")},
            {g_emBodyPartKind.Meridian,TFMgr.Get("经脉")},
            {g_emBodyPartKind.Organ,TFMgr.Get("器官")},
            {g_emBodyPartKind.Virtual,TFMgr.Get("皮肉")}
        };

        /// <summary>
        /// None maps to an empty string, so the plan suffix disappears when concatenated.
        /// </summary>
        public static readonly Dictionary<g_emTimePlanning, string> TimePlanTxt = new Dictionary<g_emTimePlanning, string>()
        {
            {g_emTimePlanning.Eat,TFMgr.Get("(吃饭)")},
            {g_emTimePlanning.Practice,TFMgr.Get("(练功)")},
            {g_emTimePlanning.Sleep,TFMgr.Get("(睡觉)")},
            {g_emTimePlanning.None,string.Empty}
        };

        /// <summary>
        /// God2 has text here, but GetGongStageLevel never returns it; RandomGLevelFromGongLevel
        /// gives God2 a fixed level of 12.
        /// </summary>
        public static readonly Dictionary<g_emGongStageLevel, string> GongStageLevelTxt = new Dictionary<g_emGongStageLevel, string>()
        {
            {g_emGongStageLevel.None,TFMgr.Get("无")},
            {g_emGongStageLevel.Qi,TFMgr.Get("练气期")},
            {g_emGongStageLevel.Dan1,TFMgr.Get("结丹期")},
            {g_emGongStageLevel.Dan2,TFMgr.Get("金丹期")},
            {g_emGongStageLevel.God,TFMgr.Get("元神期")},
            {g_emGongStageLevel.God2,TFMgr.Get("在世真仙")}
        };

        public static readonly Dictionary<g_emEsotericaType, string> EsotercaKindDesc = new Dictionary<g_emEsotericaType, string>()
        {
            {g_emEsotericaType.Fabao,TFMgr.Get("练习御物")},
            {g_emEsotericaType.Gong,TFMgr.Get("练习功法")},
            {g_emEsotericaType.Refining,TFMgr.Get("炼制法宝")},
            {g_emEsotericaType.Skill,TFMgr.Get("练习术法")},
            {g_emEsotericaType.Art,TFMgr.Get("进行调心")},
            {g_emEsotericaType.Barrier,TFMgr.Get("练习护体")},
            {g_emEsotericaType.Dan,TFMgr.Get("炼制丹药")}
        };

        /// <summary>
        /// Quality ladder read through GetValueByMap. For example, 0.45 passes 0.9 and 0.6, stops
        /// at 0.3 and returns the third text. The -9999 key catches everything below 0.
        /// Quality2Color uses the same keys, so the text and color for one value come from matching
        /// rows.
        /// </summary>
        public static readonly Dictionary<float, string> Quality2Txt = new Dictionary<float, string>()
        {
            {0.9f,TFMgr.Get("精品")},
            {0.6f,TFMgr.Get("优秀")},
            {0.3f,TFMgr.Get("一般")},
            {0f,TFMgr.Get("糟糕")},
            {-9999,TFMgr.Get("无品质")}
        };

        /// <summary>
        /// Beauty ladder with the same keys as Beauty2Color. For example, 7 passes 12, stops at 6
        /// and gets the second text here and the second color there. The -9999 key catches anything
        /// below 2.
        /// </summary>
        public static readonly Dictionary<float, string> Beauty2Txt = new Dictionary<float, string>()
        {
            {12f,TFMgr.Get("华丽") },
            { 6f, TFMgr.Get("精美") },
            { 2f, TFMgr.Get("普通") },
            { -9999, TFMgr.Get("丑陋") },
        };

        /// <summary>
        /// Color for each beauty band, in hex form ready for a [color=#...] tag.
        /// </summary>
        public static readonly Dictionary<float, string> Beauty2Color = new Dictionary<float, string>()
        {
            { 12f,"#FF9100"},
            { 6f, "#C80001" },
            { 2f, "#1E90FF" },
            { -9999, "#00FF00" }
        };

        public static readonly Dictionary<float, string> Quality2Color = new Dictionary<float, string>()
        {
            {0.9f,"#FF9100"},
            {0.6f,"#C80001"},
            {0.3f,"#1E90FF"},
            {0f,"#00FF00"},
            {-9999,"#FFFFFF"}
        };

        /// <summary>
        /// Rate ladder in steps of 3: an input of 7 stops at 6. Inputs below 0 match no key, and
        /// GetValueByMap returns the last entry's text anyway.
        /// </summary>
        public static readonly Dictionary<float, string> Rate2Txt = new Dictionary<float, string>()
        {
            {12f,TFMgr.Get("圣物")},
            {9f,TFMgr.Get("神物")},
            {6f,TFMgr.Get("灵物")},
            {3f,TFMgr.Get("宝物")},
            {0f,TFMgr.Get("凡物")}
        };

        /// <summary>
        /// Fertility ladder: 1 passes 2 and 1.6 and stops at 0.8. Negative fertility falls through
        /// to the last entry.
        /// </summary>
        public static readonly Dictionary<float, string> FertilityDesc = new Dictionary<float, string>()
        {
            {2f,TFMgr.Get("土壤肥沃") },
            {1.6f,TFMgr.Get("土壤丰饶")},
            {0.8f,TFMgr.Get("土壤良质")},
            {0f,TFMgr.Get("土壤贫瘠")}
        };

        /// <summary>
        /// Seven bands with a -9999 floor. For example, -1 is below -0.5 but not below -2, so it
        /// gets the sixth text.
        /// </summary>
        public static readonly Dictionary<float, string> BeautyDesc = new Dictionary<float, string>()
        {
            {8f, TFMgr.Get("宛如仙境") },
            {3f,TFMgr.Get("景色绝美")},
            {1.5f,TFMgr.Get("景观优美")},
            {0.5f,TFMgr.Get("景观不错")},
            {-0.5f,TFMgr.Get("环境平常")},
            {-2f,TFMgr.Get("环境脏乱")},
            {-9999f,TFMgr.Get("环境恶劣")}
        };

        /// <summary>
        /// Temperature bands: 20 stops at 0 and gets the third text, and -50 stops at -9999.
        /// SNOW_AUTO_TEMPLATE (-40) sits exactly on the fourth band's lower edge.
        /// </summary>
        public static readonly Dictionary<float, string> TemperatureDesc = new Dictionary<float, string>
        {
            { 50, TFMgr.Get("极热")},
            { 30,TFMgr.Get("炎热")},
            {   0,TFMgr.Get("温度适宜")},
            {   -40,TFMgr.Get("寒冷")},
            {   -9999,TFMgr.Get("极寒")},
        };

        /// <summary>
        /// Light bands: 120 passes 140 and stops at 101, giving the second text. Anything below 20
        /// reaches the -9999 floor.
        /// </summary>
        public static readonly Dictionary<float, string> LightDesc = new Dictionary<float, string>
        {
            { 140, TFMgr.Get("刺眼")},
            { 101,TFMgr.Get("晃眼")},
            {   50,TFMgr.Get("光线适宜")},
            {  20,TFMgr.Get("昏暗")},
            {   -9999,TFMgr.Get("漆黑")}
        };

        /// <summary>
        /// An input of 7 passes 15 and 10 and stops at 5. Negative inputs reach -9999.
        /// </summary>
        public static readonly Dictionary<float, string> TangMasterPowerDesc = new Dictionary<float, string>
        {
            { 15, TFMgr.Get("卓越")},
            { 10,TFMgr.Get("擅长")},
            {   5,TFMgr.Get("中庸")},
            {   0,TFMgr.Get("勉强")},
            {   -9999, TFMgr.Get("不擅")},
        };

        /// <summary>
        /// There is no floor key. A value below 0 matches nothing, and GetValueByMap returns the
        /// last entry's text, so it reads the same as 0 to 9.
        /// </summary>
        public static readonly Dictionary<float, string> TangMasterPressureDesc = new Dictionary<float, string>
        {
            { 30, TFMgr.Get("巨大")},
            { 20,TFMgr.Get("大")},
            {   10,TFMgr.Get("中")},
            {   0,TFMgr.Get("小")},
        };

        /// <summary>
        /// Factors for keys 0 to 5. Only keys 1 and 2 differ from 1.
        /// </summary>
        public static readonly Dictionary<int, float> PracticeBehaviour2UnderstandRate = new Dictionary<int, float>()
        {
            {0,1 },
            {1,1.2f },
            {2,2 },
            {3,1 },
            {4,1 },
            {5,1 }
        };

        /// <summary>
        /// Twelve filters, each stored as a pair of display name and resource path. The first pair
        /// has an empty path.
        /// </summary>
        public static List<string[]> CameraEffect = new List<string[]>()
        {
            new string[]{TFMgr.Get("无滤镜"), string.Empty},
            new string[]{TFMgr.Get("岁月"), "Camera/1800"},
            new string[]{TFMgr.Get("铭记"), "Camera/Brannan"},
            new string[]{TFMgr.Get("幽冥"), "Camera/Haunted"},
            new string[]{TFMgr.Get("水墨"), "Camera/Inkwell"},
            new string[]{TFMgr.Get("人间"), "Camera/Kelvin"},
            new string[]{TFMgr.Get("红尘"), "Camera/Mexico"},
            new string[]{TFMgr.Get("缥缈"), "Camera/Morning"},
            new string[]{TFMgr.Get("古卷"), "Camera/Parchment"},
            new string[]{TFMgr.Get("日升"), "Camera/Rise"},
            new string[]{TFMgr.Get("夏意"), "Camera/Summer"},
            new string[]{TFMgr.Get("妙趣"), "Camera/Wonder"}
        };
        #endregion

        #region 工作相关
        /// <summary>
        /// Keyed 0 to 3, each value a 3-by-8 grid. In every grid, each of the eight columns adds to
        /// exactly 1 down its three rows; for example, key 0 column 3 holds 0.5, 0.5 and 0.
        /// </summary>
        public static readonly Dictionary<int, float[,]> MindState2Job = new Dictionary<int, float[,]>()
        {
            {0,new float[,]{
                {0f,0f,0f,0.5f,0.7f,1f,1f,1f },
                {0f,0f,0f,0.5f,0.3f,0f,0f,0f },
                {1f,1f,1f,0f,0f,0f,0f,0f } } },
            {1,new float[,]{
                {0f,0f,1f,1f,1f,1f,1f,1f },
                {0f,0f,0f,0f,0f,0f,0f,0f },
                {1f,1f,0f,0f,0f,0f,0f,0f } } },
            {2,new float[,]{
                {0f,0f,0f,0f,0f,0f,0f,0f },
                {0f,0f,0f,0f,0f,0f,0f,0f },
                {1f,1f,1f,1f,1f,1f,1f,1f } } },
            {3,new float[,]{
                {0f,0f,0f,0f,0f,0f,0f,0f },
                {0f,0f,1f,1f,1f,1f,1f,1f },
                {1f,1f,0f,0f,0f,0f,0f,0f } } }
        };
        #endregion

        #region Resource
        /// <summary>
        /// Smithing, Sew and Handwork all map to Manual, and Hunting maps to Fight. Work kinds
        /// without an entry, such as Carry and Cutoff, have no linked skill in this map.
        /// </summary>
        public static readonly Dictionary<g_emBehaviourWorkKind, g_emNpcSkillType> BehaviourLinkSkill = new Dictionary<g_emBehaviourWorkKind, g_emNpcSkillType>
        {
            {g_emBehaviourWorkKind.Treat,g_emNpcSkillType.Medicine },
            {g_emBehaviourWorkKind.Cooking,g_emNpcSkillType.Cooking },
            {g_emBehaviourWorkKind.Build,g_emNpcSkillType.Building},
            {g_emBehaviourWorkKind.Plant,g_emNpcSkillType.Farming},
            {g_emBehaviourWorkKind.Mine,g_emNpcSkillType.Mining},
            {g_emBehaviourWorkKind.Smithing,g_emNpcSkillType.Manual },
            {g_emBehaviourWorkKind.Sew,g_emNpcSkillType.Manual},
            {g_emBehaviourWorkKind.Handwork,g_emNpcSkillType.Manual },
            {g_emBehaviourWorkKind.Hunting,g_emNpcSkillType.Fight },
        };

        /// <summary>
        /// StoneWork shares Handwork with Handwork itself, and both DrugProduct and RefiningDan map
        /// to Treat.
        /// </summary>
        public static readonly Dictionary<g_emProduceKind, g_emBehaviourWorkKind> ProdeceLinkWork = new Dictionary<g_emProduceKind, g_emBehaviourWorkKind>
        {
            {g_emProduceKind.None,g_emBehaviourWorkKind.None},
            {g_emProduceKind.Cooking,g_emBehaviourWorkKind.Cooking },
            {g_emProduceKind.DrugProduct,g_emBehaviourWorkKind.Treat },
            {g_emProduceKind.Handwork,g_emBehaviourWorkKind.Handwork},
            {g_emProduceKind.Sew,g_emBehaviourWorkKind.Sew},
            {g_emProduceKind.Smithing,g_emBehaviourWorkKind.Smithing},
            {g_emProduceKind.StoneWork,g_emBehaviourWorkKind.Handwork},
            {g_emProduceKind.CutWood,g_emBehaviourWorkKind.Cutoff },
            {g_emProduceKind.RefiningDan,g_emBehaviourWorkKind.Treat},
            {g_emProduceKind.Sacrifice,g_emBehaviourWorkKind.Carry },
        };

        /// <summary>
        /// Six [low, high] pairs read by position. Neither bound decreases from one row to the
        /// next, and the last two rows are identical.
        /// </summary>
        public static List<int[]> StageLevel2RandomSkillPoint = new List<int[]>
        {
            new int[]{ 0,0 },
            new int[]{ 0, 5 },
            new int[]{ 5, 20 },
            new int[]{ 20, 50 },
            new int[]{30, 75 },
            new int[]{ 30, 75 }
        };

        /// <summary>
        /// Short element names for the same seven keys that FSItemElementDesc uses.
        /// </summary>
        public static readonly Dictionary<g_emElementKind, string> Element2Txt = new Dictionary<g_emElementKind, string>()
        {
            {g_emElementKind.None,TFMgr.Get("无")},
            {g_emElementKind.Jin,TFMgr.Get("金")},
            { g_emElementKind.Mu,TFMgr.Get("木") },
            { g_emElementKind.Shui,TFMgr.Get("水") },
            { g_emElementKind.Huo,TFMgr.Get("火") },
            { g_emElementKind.Tu,TFMgr.Get("土") },
            {g_emElementKind.Chaos,TFMgr.Get("混元") }
        };

        /// <summary>
        /// Keys 0 to 7 like the other MindState tables. Keys 0 and 1 share a text, and so do 6 and
        /// 7.
        /// </summary>
        public static readonly Dictionary<int, string> MindState2Txt = new Dictionary<int, string>()
        {
            {0,TFMgr.Get("心境崩溃")},
            {1,TFMgr.Get("心境崩溃")},
            {2,TFMgr.Get("心境不稳")},
            {3,TFMgr.Get("心境中正") },
            {4,TFMgr.Get("心境圆润") },
            {5,TFMgr.Get("心境通明") },
            {6,TFMgr.Get("心境无暇") },
            {7,TFMgr.Get("心境无暇") }
        };
        #endregion

        #region 解锁门派技能
        /// <summary>
        /// Score ladder. For example, 500 passes the three million-scale keys and stops at 130,
        /// giving 3. No key yields level 2, so a score moves from 1 straight to 3 at 130.
        /// </summary>
        public static readonly Dictionary<float, int> UnLockScore2Level = new Dictionary<float, int>()
        {
            {3000000,6},
           { 2000000,5},
          {  1000000,4},
          {  130,3},
           {  10,1},
          {   0,0}
        };

        /// <summary>
        /// Maps levels 1 to 6 to event ids: levels 4 to 6 use 10000 to 10002, and levels 1 to 3 use
        /// 10007 to 10009.
        /// </summary>
        public static readonly Dictionary<int, int> UnLockLevel2Event = new Dictionary<int, int>()
        {
            {1,10007 },
            {2,10008 },
            {3,10009 },
            {4,10000 },
            {5,10001 },
            {6,10002 }
        };
        #endregion

        #region 头衔
        /// <summary>
        /// Six rates indexed 0 to 5. NpcLevel2TitleName has the same six positions, so index n
        /// gives both a rate and a title.
        /// </summary>
        public static List<float> NpcLevel2TitleRate = new List<float>() { 0, 0.2f, 0.4f, 0.6f, 1, 1 };
        public static List<string> NpcLevel2TitleName = new List<string>() { TFMgr.Get("弟子"),TFMgr.Get("弟子"), TFMgr.Get("弟子"), TFMgr.Get("精英"),TFMgr.Get("长老"), TFMgr.Get("长老") };
        #endregion

        /// <summary>
        /// Eight labels stored as ints, so CheckLableHasQuality casts the label to int before
        /// calling Contains.
        /// </summary>
        private static List<int> sLableHasQ = new List<int>() {
            (int)g_emItemLable.Drug,(int)g_emItemLable.Food,(int)g_emItemLable.FightFabao,
            (int)g_emItemLable.TreasureFabao,(int)g_emItemLable.Dan,(int)g_emItemLable.SoulCrystal,
            (int)g_emItemLable.LingStone,(int)g_emItemLable.Weapon};

        /// <summary>
        /// Skills whose experience GetSkillDesc always replaces with the "none" text, whatever the
        /// NPC's rank.
        /// </summary>
        private static List<g_emNpcSkillType> noexp = new List<g_emNpcSkillType>()
        {
            g_emNpcSkillType.Fight, g_emNpcSkillType.Qi, g_emNpcSkillType.DouFa, g_emNpcSkillType.DanQi,
            g_emNpcSkillType.Fabao, g_emNpcSkillType.FightSkill, g_emNpcSkillType.Barrier
        };

        /// <summary>
        /// Skills whose experience is hidden the same way, but only when npc.IsDisciple is true.
        /// </summary>
        private static List<g_emNpcSkillType> Dnoexp = new List<g_emNpcSkillType>()
        {
            g_emNpcSkillType.Medicine, g_emNpcSkillType.Manual
        };

        /// <summary>
        /// Token replacement table for GetFixedStory. It is filled by AddFixedStoryTempDic and
        /// emptied by ClearFixedStoryTempDic, and it is consulted only when the caller passes no
        /// extxts.
        /// </summary>
        public static readonly Dictionary<string, string> TempFixedDec = new Dictionary<string, string>();

        /// <summary>
        /// Cache behind AtkFabaoEquipTypes; it stays null until that property is first read.
        /// </summary>
        private static g_emEquipType[] _AtkFabaoEquipTypes;

        #region 关系
        /// <summary>
        /// Keyed -3 to 3, three values each. The third value is 0 in every row, and keys -2 and -3
        /// are all zero.
        /// </summary>
        public static readonly Dictionary<int, float[]> LikeSocialContactRate = new Dictionary<int, float[]>()
        {
            {3, new float[]{5,20,0} },
            {2, new float[]{3,10,0} },
            {1, new float[]{1,5  ,0} },
            {0, new float[]{0.5f,3,0} },
            {-1, new float[]{0.1f,1,0}},
            {-2, new float[]{0,0,0}},
            {-3, new float[]{0,0,0}}
        };

        /// <summary>
        /// Two values per key, equal within every row. Keys -1 to -3 are all zero.
        /// </summary>
        public static readonly Dictionary<int, float[]> LoverSocialContactRate = new Dictionary<int, float[]>()
        {
            {3, new float[]{10,10} },
            {2, new float[]{5,5} },
            {1, new float[]{3,3} },
            {0, new float[]{1,1} },
            {-1, new float[]{0,0}},
            {-2, new float[]{0,0}},
            {-3, new float[]{0,0}}
        };

        /// <summary>
        /// Six weights for each key from -3 to 3, and every row adds to 100; for example, key 1
        /// gives 50 + 40 + 4 + 4 + 2 + 0. As the key falls, weight shifts from the first three
        /// columns to the last three.
        /// </summary>
        public static readonly Dictionary<int, float[]> SocialContactRate = new Dictionary<int, float[]>()
        {
            {3, new float[]{40,50,9,1,0,0} },
            {2, new float[]{40,50,8,2,0,0} },
            {1, new float[]{50,40,4,4,2,0} },
            {0, new float[]{50,35,3,10,2,0} },
            {-1, new float[]{40,30,2,20,8,0} },
            {-2, new float[]{40,5,1,40,10,4} },
            {-3, new float[]{10,1,0,60,20,9} }
        };
        #endregion

        #region 心境影响的数值表
        /// <summary>
        /// Four rates for each mind state from 0 to 7. The second and fourth rates are equal in
        /// every row.
        /// </summary>
        public static readonly Dictionary<int, float[]> MindStateChangeSpeeds = new Dictionary<int, float[]>()
        {
           {0,new float[]{0.01f,-0.2f,0.01f,-0.2f} },
           {1,new float[]{0.01f,-0.1f,0.02f,-0.1f} },
           {2,new float[]{0.1f,-0.1f,0.2f,-0.1f} },
           {3,new float[]{0,-0.04f,0.1f,-0.04f} },
           {4,new float[]{0,-0.03f,0.05f,-0.03f} },
           {5,new float[]{0,-0.05f,0.01f,-0.05f} },
           {6,new float[]{0,-0.02f,0.001f,-0.02f} },
            {7,new float[]{-0.2f,-0.2f,0,-0.2f} },
        };

        /// <summary>
        /// Rises from 0.1 at states 0 and 1 to 2 at states 6 and 7. The two lowest and the two
        /// highest states share values.
        /// </summary>
        public static readonly Dictionary<int, float> MindState2TreeExp = new Dictionary<int, float>()
        {
            {0,0.1f },
           {1,0.1f},
            {2,0.4f },
            {3,1 },
            {4,1.2f },
            {5,1.5f },
            {6,2 },
            {7,2 }
        };

        /// <summary>
        /// Tops out at 1.5 from state 5 upward.
        /// </summary>
        public static readonly Dictionary<int, float> MindState2PracticeSpeed = new Dictionary<int, float>()
        {
            {0,0.1f },
            { 1,0.1f },
            {2,0.4f },
            {3,1 },
            {4,1.2f },
            {5,1.5f },
            {6,1.5f },
            {7,1.5f }
        };

        /// <summary>
        /// Negative for states 0 to 2, zero at 3 and positive above, so the lower states subtract
        /// rather than scale.
        /// </summary>
        public static readonly Dictionary<int, float> MindState2Refining = new Dictionary<int, float>()
        {
            {0,-2f },
            { 1,-2f },
            {2,-0.4f },
            {3,0f },
            {4,0.1f },
            {5,0.2f },
            {6,0.3f },
            {7,0.3f },
        };

        /// <summary>
        /// Grows from 0.1 to 3; states 6 and 7 share the top value.
        /// </summary>
        public static readonly Dictionary<int, float> MindState2RefiningRate = new Dictionary<int, float>()
        {
            {0,0.1f },
            { 1,0.1f },
            {2,0.3f },
            {3,1 },
            {4,1.5f },
            {5,2f },
            {6,3 },
            {7,3 }
        };
        /// <summary>
        /// States 0 to 2 all give 0, so any factor multiplied by this is fully cancelled below
        /// state 3.
        /// </summary>
        public static readonly Dictionary<int, float> MindState2UnderstandRate = new Dictionary<int, float>()
        {
            {0,0 },
           {1,0},
            {2,0 },
            {3,1 },
            {4,1.5f },
            {5,3 },
            {6,5 },
            {7,5 }
        };

        /// <summary>
        /// Mood names, where states 0 and 1 share FrameOfMind1 and states 6 and 7 share
        /// FrameOfMind6.
        /// </summary>
        public static readonly Dictionary<int, string> MindState2MoodName = new Dictionary<int, string>()
        {
            { 0,"FrameOfMind1"},
            {1,"FrameOfMind1" },
            {2,"FrameOfMind2" },
            {3,"FrameOfMind3" },
            {4,"FrameOfMind4" },
            {5,"FrameOfMind5" },
            {6,"FrameOfMind6" },
            {7,"FrameOfMind6" }
        };

        public static readonly Dictionary<int, float> MindState2BrokenNeck = new Dictionary<int, float>()
        {
           {0,0.1f },
           {1,0.1f },
           {2,0.4f },
            {3,1 },
            {4,1.2f },
            {5,2 },
            {6,3 },
            {7,3 }
        };

        public static readonly Dictionary<int, float> MindState2GoldDan = new Dictionary<int, float>()
        {
{0,0.3f },
{1,0.3f },
            {2,0.6f },
            {3,1 },
            {4,1.2f },
            {5,1.5f },
            {6,2 },
            {7,2 }
        };

        /// <summary>
        /// Falls as the state rises and reaches 0 at states 6 and 7, the reverse direction of most
        /// tables in this group.
        /// </summary>
        public static readonly Dictionary<int, float> MindState2Demon = new Dictionary<int, float>()
        {
{0,2 },
{1,2 },
            {2,1.2f },
            {3,1 },
            {4,0.6f },
            {5,0.1f },
            {6,0 },
            { 7,0}
        };
        #endregion

        #region 阵法相关
        /// <summary>
        /// Keyed 1 to 9, the same range GoldDanLevel yields, with two factors per key.
        /// GoldDanLevel's result is a float, so it must be converted to int before it can index
        /// this map.
        /// </summary>
        public static readonly Dictionary<int, float[]> GlodDanEffectBroken = new Dictionary<int, float[]>()
        {
{ 1,new float[]{1.5f,1f} },
            { 2,new float[]{1.5f,1f}  },
            { 3,new float[]{1.5f,0.1f}  },
            { 4,new float[]{1f,0.3f}  },
            { 5,new float[]{1f,0.25f}  },
            { 6,new float[]{1f,0.2f}   },
            { 7,new float[]{0.3f,0.1f}   },
            { 8,new float[]{0.25f,0.06f}   },
            { 9,new float[]{0.2f,0.03f}   }
        };

        /// <summary>
        /// An input of 50 passes 80 and stops at 30, giving PracticeLing2. Negative inputs fall
        /// through to the last entry, PracticeLing4.
        /// </summary>
        public static readonly Dictionary<float, string> PracticeLing2MoonNameMap = new Dictionary<float, string>()
        {
{  80,"PracticeLing1"},
           { 30,"PracticeLing2"},
          {  10,"PracticeLing3"},
           {  0,"PracticeLing4"}
        };

        /// <summary>
        /// An input of 1 passes 1.9 and stops at 0.6, giving PracticeElement2. Values below -2 fall
        /// through to the last entry.
        /// </summary>
        public static readonly Dictionary<float, string> PracticeElement2MoonNameMap = new Dictionary<float, string>()
        {
{  1.9f,"PracticeElement1"},
           { 0.6f,"PracticeElement2"},
          {  0,"PracticeElement3"},
           {  -2f,"PracticeElement4"}
        };

        /// <summary>
        /// An input of 1.5 passes 2 and 1.85 and stops at 1, giving 1.2. Anything of 1.85 or more
        /// gives 1.5, and values below -2 fall through to the last factor, 0.1.
        /// </summary>
        public static readonly Dictionary<float, float> ElementPower2PracticeEfficiency = new Dictionary<float, float>()
        {
            {2f,1.5f },
            {1.85f,1.5f },
            {1f,1.2f },
            {0f,1f },
            {-1f,0.8f },
            {-1.9f,0.5f },
            {-2f,0.1f }
        };

        /// <summary>
        /// Uses the same keys as ElementPower2PracticeEfficiency, so one power reads a factor there
        /// and a rate here from matching rows. Powers below 0 give negative rates.
        /// </summary>
        public static readonly Dictionary<float, float> ElementPower2BrokenRate = new Dictionary<float, float>()
        {
            {2f,0.1f },
            {1.85f,0.1f },
            {1f,0.05f },
            {0f,0.02f },
            {-1f,-0.02f },
            {-1.9f,-0.05f },
            {-2f,-0.1f }
        };

        /// <summary>
        /// Lower levels need larger values. For example, 50000 is below 145000, 85000 and 55000,
        /// stops at 40000 and gives level 4. Level 1 needs 145000 or more, and everything from 0 to
        /// 5999 is level 9.
        /// </summary>
        public static readonly Dictionary<float, float> GoldDanLevel = new Dictionary<float, float>()
        {
            {145000,1 },
            {85000,2 },
            {55000,3 },
            {40000,4 },
            {30000,5 },
            {21000,6 },
            {13000,7 },
            {6000,8 },
            {0,9 }
        };

        /// <summary>
        /// Same thresholds in the same order as GoldDanLevel, so GoldDanValue[level − 1] is the
        /// minimum value for a level; for example, level 4 gives 40000.
        /// </summary>
        public static List<float> GoldDanValue = new List<float>() { 145000, 85000, 55000, 40000, 30000, 21000, 13000, 6000, 0 };

        /// <summary>
        /// An input of 20000 passes the larger keys and stops at 15000, giving 2. Anything below
        /// 1500 gives 0.
        /// </summary>
        public static readonly Dictionary<float, float> Ling2FabaoRate = new Dictionary<float, float>()
        {
            {4000000,8 },
            {3000000,7 },
            {2000000,6 },
            {1000000,5 },
            {90000,4 },
            {40000,3 },
            {15000,2 },
            {1500,1 },
            {0,0 }
        };
        #endregion

        #region 门派相关
        public static readonly Dictionary<g_emSchoolLevel, string> SchoolLevelTxts = new Dictionary<g_emSchoolLevel, string>()
        {
            { g_emSchoolLevel.Zhai,TFMgr.Get("山寨")},
            { g_emSchoolLevel.Pai,TFMgr.Get("门派") },
            { g_emSchoolLevel.Dong,TFMgr.Get("洞天")}
        };
        /// <summary>
        /// A score of 700 stops at 500 and gives Pai, 2000 or more gives Dong, and negative scores
        /// fall through to Zhai.
        /// </summary>
        public static readonly Dictionary<float, g_emSchoolLevel> SchoolScore2Level = new Dictionary<float, g_emSchoolLevel>()
        {
            {2000,g_emSchoolLevel.Dong},
            {500,g_emSchoolLevel.Pai},
            {0,g_emSchoolLevel.Zhai}
        };
        #endregion

        #region 五行相生相克
        /// <summary>
        /// Generation cycle on element numbers: 1→3→2→4→5→1, a single five-step loop. Key 6 maps to
        /// 0, which is not in the loop. CheckElementRelation reports Born when ElementBornMap[over]
        /// equals f.
        /// </summary>
        public static readonly Dictionary<int, int> ElementBornMap = new Dictionary<int, int>()
        {
            {1,3},
            {3,2},
            {2,4},
            {4,5},
            {5,1},
            {6,0}
        };
        /// <summary>
        /// Exact inverse of ElementBornMap: for each a→b there, this map holds b→a. Edit both maps
        /// together.
        /// </summary>
        public static readonly Dictionary<int, int> ReverseElementBornMap = new Dictionary<int, int>()
        {
            {3,1},
            {2,3},
            {4,2},
            {5,4},
            {1,5},
            {6,0}
        };
        /// <summary>
        /// Opposition cycle on element numbers: 1→2→5→3→4→1. CheckElementRelation reports Contrary
        /// when ElementContraryMap[over] equals f.
        /// </summary>
        public static readonly Dictionary<int, int> ElementContraryMap = new Dictionary<int, int>()
        {
            {1,2},
            {2,5},
            {5,3},
            {3,4},
            {4,1},
            {6,0}
        };
        /// <summary>
        /// Exact inverse of ElementContraryMap, kept in step with it the same way
        /// ReverseElementBornMap is kept with ElementBornMap.
        /// </summary>
        public static readonly Dictionary<int, int> ReverseElementContraryMap = new Dictionary<int, int>()
        {
            {2,1},
            {5,2},
            {3,5},
            {4,3},
            {1,4},
            {6,0}
        };

        #endregion

        #region 风水
        public static readonly Dictionary<g_emFengshuiRank, string> FengshuiTxts = new Dictionary<g_emFengshuiRank, string>()
        {
            { g_emFengshuiRank.None,TFMgr.Get("无")},
            { g_emFengshuiRank.Best,TFMgr.Get("大吉") },
            { g_emFengshuiRank.VeryGood,TFMgr.Get("吉")},
            { g_emFengshuiRank.Good,TFMgr.Get("小吉")},
            { g_emFengshuiRank.Bad,TFMgr.Get("小凶")},
            { g_emFengshuiRank.VeryBad,TFMgr.Get("凶")},
            { g_emFengshuiRank.Worst,TFMgr.Get("大凶")}
        };

        public static readonly Dictionary<g_emFengshuiRank, string> SchoolFengshuiTxts = new Dictionary<g_emFengshuiRank, string>()
        {
            { g_emFengshuiRank.None,TFMgr.Get("无")},
            { g_emFengshuiRank.Best,TFMgr.Get("仙家洞天") },
            { g_emFengshuiRank.VeryGood,TFMgr.Get("修行宝地")},
            { g_emFengshuiRank.Good,TFMgr.Get("灵秀之地")},
            { g_emFengshuiRank.Bad,TFMgr.Get("冲煞之所")},
            { g_emFengshuiRank.VeryBad,TFMgr.Get("逆运之局")},
            { g_emFengshuiRank.Worst,TFMgr.Get("九幽绝地")}
        };

        /// <summary>
        /// Crowding ladder. An input of 0.5 stops at 0.2 and gives 3; 0.8 stops at 0.7 and gives
        /// -4; 0.1 stops at 0 and also gives -4. Only inputs from 0.2 up to just under 0.7 score
        /// positive. LayoutValueDesc uses the same keys.
        /// </summary>
        public static readonly Dictionary<float, float> LayoutValueLevel = new Dictionary<float, float>()
        {
            {1f,-4f },
            {0.7f,-4f },
            {0.2f,3f },
            {0f,-4f }
        };

        public static readonly Dictionary<float, string> LayoutValueDesc = new Dictionary<float, string>()
        {
            {1f,TFMgr.Get("拥挤") },
            {0.7f,TFMgr.Get("拥挤") },
            {0.2f,TFMgr.Get("恰当") },
            {0f,TFMgr.Get("空旷") }
        };

        /// <summary>
        /// The 9999 key carries the same text as 8, so anything from 8 upward reads the same.
        /// Values under 1 match no key and fall through to the last entry's text.
        /// </summary>
        public static readonly Dictionary<float, string> ImpressionValueDesc = new Dictionary<float, string>()
        {
            {9999f,TFMgr.Get("豪华") },
            {8f,TFMgr.Get("豪华") },
            {4.5f,TFMgr.Get("精致") },
            {2f,TFMgr.Get("普通") },
            {1f,TFMgr.Get("简陋") }
        };

        /// <summary>
        /// An input of 5 stops at 3. Keys 9999 and 8 share a text, 3 and 1 share another, and
        /// anything below -9999 falls through to the last text.
        /// </summary>
        public static readonly Dictionary<float, string> BeautyValueDesc = new Dictionary<float, string>()
        {
            {9999f,TFMgr.Get("美轮美奂") },
            {8f,TFMgr.Get("美轮美奂") },
            {3f,TFMgr.Get("普通") },
            {1f,TFMgr.Get("普通") },
            {0f,TFMgr.Get("丑陋") },
            {-9999f,TFMgr.Get("满目凋敝") }
        };
        #endregion

        #region 随机法宝
        /// <summary>
        /// An input of 13 passes 16 and 15 and stops at 12, giving 1. Anything below 12 gives 0.
        /// </summary>
        public static readonly Dictionary<float, int> EsotericaRandomLevel = new Dictionary<float, int>()//获得的等级等于value
        {
            { 16,3 },
               { 15,2 },
               { 12,1 },
               {  7,0 },
               {  0,0 }
        };

        /// <summary>
        /// Keys -2 to 2, each with five names. The empty strings mark positions that have no name.
        /// </summary>
        public static readonly Dictionary<int, string[]> ApprenticeRelations = new Dictionary<int, string[]>()
         {
             {-2,new string[]{ string.Empty, string.Empty ,string.Empty ,"PracticeMasterMaster","PracticeOtherMasterMaster" } },
             {-1,new string[]{ string.Empty, string.Empty, "PracticeMaster","PracticeOtherMaster","PracticeOtherMaster" } },
             {0,new string[]{string.Empty,string.Empty,"PracticeBrother","PracticeOtherBrother",string.Empty } },
             {1,new string[]{ string.Empty, string.Empty, "PracticeChild", "PracticeOtherChild",string.Empty } },
             {2,new string[]{ string.Empty, string.Empty, string.Empty, "PracticeChildChild", "PracticeOtherChildChild" } },
         };
        #endregion

        #region 道具加成
        /// <summary>
        /// Three factors per rank from Best to Worst. None has no entry, so a None rank must not be
        /// looked up here with the indexer.
        /// </summary>
        public static readonly Dictionary<g_emFengshuiRank, float[]> RoomFengShuiEffect = new Dictionary<g_emFengshuiRank, float[]>
        {
             {g_emFengshuiRank.Best,new float[]{0.5f,2,2 } },
             {g_emFengshuiRank.VeryGood,new float[]{0.2f,1.5f,1 } },
             {g_emFengshuiRank.Good,new float[]{0.1f,1,0 } },
             {g_emFengshuiRank.Bad,new float[]{-0.1f,0.8f,0 } },
             {g_emFengshuiRank.VeryBad,new float[]{-0.2f,0.5f,-1 } },
             {g_emFengshuiRank.Worst,new float[]{-0.5f,0.2f,-2 } }
        };

        /// <summary>
        /// Maps ranks 1 to 6 to scores 5, 3, 1, -1, -3 and -5, evenly spaced by 2 and symmetric
        /// about zero.
        /// </summary>
        public static readonly Dictionary<int, int> SchoolFengshuiConvert = new Dictionary<int, int>
        {
            { 1,5},
        { 2,3},
         {  3,1},
        {   4,-1},
        {   5,-3},
         {  6,-5},
        };

        /// <summary>
        /// Six factors for each key from 1 to 6. The third factor is 0 in every row.
        /// </summary>
        public static readonly Dictionary<int, float[]> SchoolFengShuiEffect = new Dictionary<int, float[]>
        {
             {1,new float[]{0.1f,2,0,0.2f,-0.1f,0.2f } },
             {2,new float[]{0.05f,1.5f,0,0.15f,-0.05f,0.15f } },
             {3,new float[]{0.02f,1,0,0.05f,0,0.05f } },
             {4,new float[]{-0.02f,0.8f,0,0,0.05f,0 } },
             {5,new float[]{-0.05f,0.5f,0,-0.2f,0.15f,-0.05f } },
             {6,new float[]{-0.1f,0.2f,0,-0.5f,0.2f,-0.1f } }
        };

        /// <summary>
        /// An input of 0.5 stops at 0 and gives Good. An input of -2 passes -1.6 and stops at
        /// -99999, giving Worst.
        /// </summary>
        public static readonly Dictionary<float, g_emFengshuiRank> BuildingFengShuiRankMap = new Dictionary<float, g_emFengshuiRank>()
        {
{  1.60f,g_emFengshuiRank.Best},
           {1f,g_emFengshuiRank.VeryGood },
          {  0,g_emFengshuiRank.Good},
           {  -1,g_emFengshuiRank.Bad},
           {  -1.6f,g_emFengshuiRank.VeryBad},
          {   -99999f,g_emFengshuiRank.Worst  }
        };

        /// <summary>
        /// An input of 5 stops at 3 and gives Good. An input of -200000 passes -100000 and stops at
        /// -100000000, giving None. Anything lower matches no key and falls through to the last
        /// entry, which is also None.
        /// </summary>
        public static readonly Dictionary<float, g_emFengshuiRank> RoomFengShuiRankMap = new Dictionary<float, g_emFengshuiRank>()
        {
{18f,g_emFengshuiRank.Best},
           {13f,g_emFengshuiRank.VeryGood },
          {  3,g_emFengshuiRank.Good},
          {-10,g_emFengshuiRank.Bad},
          {-15,g_emFengshuiRank.VeryBad},
          {-100000,g_emFengshuiRank.Worst  },
            {-100000000,g_emFengshuiRank.None }
        };

        /// <summary>
        /// An input of 3 stops at 2 and gives VeryGood. Anything below -4.5 reaches the -99999
        /// floor, giving Worst.
        /// </summary>
        public static readonly Dictionary<float, g_emFengshuiRank> SchoolShuiRankMap = new Dictionary<float, g_emFengshuiRank>()
        {
{  4.5f,g_emFengshuiRank.Best},
           {2f,g_emFengshuiRank.VeryGood },
          {  0,g_emFengshuiRank.Good},
           {  -2,g_emFengshuiRank.Bad},
           {  -4.5f,g_emFengshuiRank.VeryBad},
          {   -99999f,g_emFengshuiRank.Worst  }
        };

        /// <summary>
        /// Mood names for the six non-None ranks; None has no entry here.
        /// </summary>
        public static readonly Dictionary<g_emFengshuiRank, string> RoomFengshui2Npc = new Dictionary<g_emFengshuiRank, string>()
        {
            {g_emFengshuiRank.Best,"FengShui1" },
            {g_emFengshuiRank.VeryGood,"FengShui2" },
            {g_emFengshuiRank.Good,"FengShui3" },
            {g_emFengshuiRank.Bad,"FengShui4" },
            {g_emFengshuiRank.VeryBad,"FengShui5" },
            {g_emFengshuiRank.Worst,"FengShui6" },
        };
        #endregion

        #region 风水的相关逻辑
        /// <summary>
        /// Keyed 0 to 6, where 0 gives 0 and the rest mirror in sign: 1 and 6, 2 and 5, and 3 and 4
        /// are equal and opposite. BuildingFengshui2Q and BuildingFengshui2Efficiency follow the
        /// same pattern with smaller values.
        /// </summary>
        public static readonly Dictionary<int, float> BuildingFengshui2Success = new Dictionary<int, float>
        {
            {0,0 },
            {1,0.5f },
            { 2,0.3f },
            { 3,0.1f },
            { 4,-0.1f },
            { 5,-0.3f },
            { 6,-0.5f }
        };
        public static readonly Dictionary<int, float> BuildingFengshui2Q = new Dictionary<int, float>
        {
            {0,0 },
            {1,0.15f },
            { 2,0.08f },
            { 3,0.02f },
            { 4,-0.02f },
            { 5,-0.08f },
            { 6,-0.15f }
        };
        public static readonly Dictionary<int, float> BuildingFengshui2Efficiency = new Dictionary<int, float>
        {
            {0,0 },
            {1,0.25f },
            { 2,0.15f },
            { 3,0.05f },
            { 4,-0.05f },
            { 5,-0.15f },
            { 6,-0.25f }
        };
        /// <summary>
        /// Keys 1 to 6 only, with no 0 entry. The negative side is larger in size than the positive
        /// side: 8, 6 and 4 against -6, -8 and -12.
        /// </summary>
        public static readonly Dictionary<int,float> Building2RoomFengshui = new Dictionary<int, float>
        {
            {1,8},
            {2,6},
            {3,4},
            {4,-6 },
            {5,-8 },
            {6,-12 },
        };
        #endregion

        #region 配方相关逻辑
        /// <summary>
        /// Each of the 31 labels in ItemLabletxt appears in exactly one of these five lists. Tool,
        /// Garbage and Other fall under None.
        /// </summary>
        public static readonly Dictionary<g_emItemKind, List<g_emItemLable>> ItemKindLinkLables = new Dictionary<g_emItemKind, List<g_emItemLable>>()
        {
            {g_emItemKind.Material,new List<g_emItemLable>(){ g_emItemLable.Wood,g_emItemLable.WoodBlock,g_emItemLable.Rock,g_emItemLable.RockBlock,
                g_emItemLable.Metal,g_emItemLable.MetalBlock,g_emItemLable.Plant,g_emItemLable.PlantProduct,g_emItemLable.LeftoverMaterial,
                g_emItemLable.Leather,g_emItemLable.Cloth,g_emItemLable.Bone} },
            {g_emItemKind.Equipment,new List<g_emItemLable>(){ g_emItemLable.Weapon,g_emItemLable.Hat,g_emItemLable.Clothes,g_emItemLable.Trousers } },
            {g_emItemKind.Consumable,new List<g_emItemLable>(){ g_emItemLable.Food,g_emItemLable.Meat,g_emItemLable.Ingredient,g_emItemLable.Drug} },
            {g_emItemKind.Practice,new List<g_emItemLable>(){ g_emItemLable.SpellPaper,g_emItemLable.SoulCrystal,g_emItemLable.Spell,g_emItemLable.Dan,g_emItemLable.LingStone,
            g_emItemLable.Esoterica,g_emItemLable.FightFabao,g_emItemLable.TreasureFabao}},
            {g_emItemKind.None,new List<g_emItemLable>(){ g_emItemLable.Tool,g_emItemLable.Garbage,g_emItemLable.Other} }
        };
        #endregion

        #region 地图季节灵气相性表
        /// <summary>
        /// Five rows of nine factors. In every row, columns 1, 3, 5 and 7 are equal and column 0
        /// equals column 8. Each entry of mapSeasonLingSha is (this entry − 1) × 0.02; for example,
        /// 1.3 here gives 0.006 there.
        /// </summary>
        public static List<float[]> mapSeasonPractice = new List<float[]>
        {
            new float[]{ 0.9f,1.3f,0.7f,1.3f,1.1f,1.3f,0.9f,1.3f,0.9f },
            new float[]{ 1.1f,0.9f,0.9f,0.9f,0.7f,0.9f,1.3f,0.9f,1.1f },
            new float[]{ 0.9f,0.7f,0.9f,0.7f,1.3f,0.7f,1.1f,0.7f,0.9f },
            new float[]{ 1.3f,0.9f,1.1f,0.9f,0.9f,0.9f,0.7f,0.9f,1.3f },
            new float[]{ 0.7f,1.1f,1.3f,1.1f,0.9f,1.1f,0.9f,1.1f,0.7f },
        };

        /// <summary>
        /// Two-dimensional array read as [row, column], unlike the two lists of row arrays around
        /// it. Its five rows of nine line up with those of mapSeasonPractice.
        /// </summary>
        public static float[,] mapSeasonLingSha = new float[,]
        {
            {-0.002f,0.006f,-0.006f,0.006f,0.002f,0.006f,-0.002f,0.006f,-0.002f},
            {0.002f,-0.002f,-0.002f,-0.002f,-0.006f,-0.002f,0.006f,-0.002f,0.002f},
            {-0.002f,-0.006f,-0.002f,-0.006f,0.006f,-0.006f,0.002f,-0.006f,-0.002f},
            {0.006f,-0.002f,0.002f,-0.002f,-0.002f,-0.002f,-0.006f,-0.002f,0.006f},
            {-0.006f,0.002f,0.006f,0.002f,-0.002f,0.002f,-0.002f,0.002f,-0.006f},
        };

        /// <summary>
        /// Ten times mapSeasonLingSha, entry by entry; for example, 0.006 there is 0.06 here.
        /// </summary>
        public static List<float[]> mapSeasonBroken = new List<float[]>
        {
            new float[]{ -0.02f, 0.06f,-0.06f,0.06f,0.02f,0.06f,-0.02f,0.06f,-0.02f },
            new float[]{ 0.02f, -0.02f,-0.02f,-0.02f,-0.06f,-0.02f,0.06f,-0.02f,0.02f },
            new float[]{ -0.02f, -0.06f,-0.02f,-0.06f,0.06f,-0.06f,0.02f,-0.06f,-0.02f },
            new float[]{ 0.06f, -0.02f,0.02f,-0.02f,-0.02f,-0.02f,-0.06f,-0.02f,0.06f },
            new float[]{ -0.06f, 0.02f,0.06f,0.02f,-0.02f,0.02f,-0.02f,0.02f,-0.06f },
        };
        #endregion

        #region 房屋风水效果表
        /// <summary>
        /// Seven values indexed 0 to 6, with 0 at both ends.
        /// </summary>
        public static List<int> FengShuiRefining = new List<int> { 0, 10, 7, 6, 4, 3, 0 };

        /// <summary>
        /// Four values per wealth label from Poorest to Richest. The first value rises down the
        /// rows and never exceeds the second, so each row's first two values make a low-to-high
        /// pair.
        /// </summary>
        public static readonly Dictionary<g_emNpcRichLable, float[]> mapNpcMakeRichData = new Dictionary<g_emNpcRichLable, float[]>
        {
            {g_emNpcRichLable.Poorest,  new float[]{ 0.05f,    0.3f ,1,1} },
            {g_emNpcRichLable.Poor, new float[]{ 0.2f,    0.3f,1,1} },
            {g_emNpcRichLable.Normal, new float[]{ 0.4f,    0.6f,1,1} },
            {g_emNpcRichLable.Rich, new float[]{ 0.6f,    0.9f,2,4} },
            {g_emNpcRichLable.Richest, new float[]{ 0.8f,    1f,3,5} }
        };
        #endregion

        #region npc力量等级对应属性
        /// <summary>
        /// Twenty-one rows of seven ints, indexed 0 to 20 to match SchoolScore2EnemeyLevel's output
        /// and MaxEnemyLevel. Rows 0 to 7 have zeros in the last four columns.
        /// </summary>
        public static List<int[]> mapPowerLevel2Data = new List<int[]>
        {
            new int[]{ 1,1,0,     0,0,0,0 },
            new int[]{ 2,3,0,     0,0,0,0 },
            new int[]{ 2,2,1,     0,0,0,0 },
            new int[]{ 2,3,2,     0,0,0,0 },
            new int[]{ 2,4,3,     0,0,0,0 },
            new int[]{ 4,4,4,     0,0,0,0 },
            new int[]{ 4,6,5,     0,0,0,0 },
            new int[]{ 4,8,6,     0,0,0,0 },
            new int[]{ 6,6,7,     1,1,10,1 },
            new int[]{ 6,9,8,     1,1,10,1 },
            new int[]{ 6,12,9,     1,1,10,1 },
            new int[]{ 8,8,10,     1,1,10,2 },
            new int[]{ 8,12,11,     1,1,10,2 },
            new int[]{ 8,16,12,     1,1,10,2 },
            new int[]{ 10,20,12,     1,1,15,3 },
            new int[]{ 15,30,12,     1,1,15,3 },
            new int[]{ 15,30,12,     2,1,20,4 },
            new int[]{ 15,30,12,     2,3,25,5 },
            new int[]{ 15,30,12,     3,5,30,6 },
            new int[]{ 15,30,12,     3,7,35,7 },
            new int[]{ 15,30,12,     3,9,40,8 }
        };
        #endregion

        #region 灵煞
        /// <summary>
        /// An input of 50 stops at 30. Anything below -100 falls through to the last text.
        /// LingShaDesc uses the same keys, so one value gives a title here and a description there.
        /// </summary>
        public static Dictionary<float, string> LingShaTitle = new Dictionary<float, string>()
        {
            { 70,TFMgr.Get("灵性澎湃")},
            { 30,TFMgr.Get("灵性充沛")},
            { 0,TFMgr.Get("灵性隐隐")},
            { -30,TFMgr.Get("煞性隐隐")},
            { -70,TFMgr.Get("煞性凝练")},
            { -100,TFMgr.Get("煞性凌冽")}
        };
        public static Dictionary<float, string> LingShaDesc = new Dictionary<float, string>()
        {
            { 70,TFMgr.Get("自身生长速度很慢，对周边环境产生极大的正面增益。")},
            { 30,TFMgr.Get("自身生长速度较慢，对周边环境产生较大的正面增益。")},
            { 0,TFMgr.Get("自身生长速度略慢，对周边环境产生略微的正面增益。")},
            { -30,TFMgr.Get("自身生长速度略快，对周边环境产生略微的负面影响。")},
            { -70,TFMgr.Get("自身生长速度较快，对周边环境产生较大的负面影响。")},
            {-100,TFMgr.Get("自身生长速度很快，对周边环境产生极大的负面影响。")}
        };

        /// <summary>
        /// Step sizes passed to ValueToSymbol. With Ls_SeasonStep 0.0012, a value of 0.002 gives
        /// 0.002 / 0.0012 ≈ 1.67, which rounds up to two marks.
        /// </summary>
        public struct ValueToSymbolStepValue
        {
            public const float LsStep = 0.001352f;
            public const float Ls_WeatherStep = 0.0012f;
            public const float Ls_SeasonStep = 0.0012f;
            public const float Ls_AreaElemStep = 0.0004f;
            public const float Ls_JiaoGanIncreaseStep = 0.00096f;
        }
        #endregion

        #region 寿元相关
        /// <summary>
        /// An input of 0.6 stops at 0.5 and gives 2; 1 or more gives 4; anything below -99999 falls
        /// through to 0. DingLu2PracticeCost and DingLu2DescTxt are both keyed 0 to 4 by this
        /// result.
        /// </summary>
        public static readonly Dictionary<float, int> DingLuLevel = new Dictionary<float, int>
        {
            { 1f,4 },
           {  0.75f,3 },
           {0.5f,2 },
           {0.25f,1 },
            {-99999,0 }
        };

        /// <summary>
        /// Falls as the level rises, from 3 at level 0 to 0 at level 4.
        /// </summary>
        public static readonly Dictionary<int, float> DingLu2PracticeCost = new Dictionary<int, float>
        {
            { 0,3 },
           {  1,2 },
            {2,1 },
           {3,0.5f  },
           {  4,0 }
        };

        /// <summary>
        /// Each entry is a pair of short label and full sentence for the same level.
        /// </summary>
        public static readonly Dictionary<int, string[]> DingLu2DescTxt = new Dictionary<int, string[]>()
        {
            { 0,new string[]{TFMgr.Get("空") , TFMgr.Get("鼎炉潜力尚未开发，炼精化气效率极高。")} },
            { 1,new string[]{TFMgr.Get("始"),TFMgr.Get("鼎炉潜力开发伊始，炼精化气效率较高。")} },
            { 2,new string[]{TFMgr.Get("中"),TFMgr.Get("鼎炉潜力开发泰半，炼精化气效率正常。")} },
            { 3,new string[]{TFMgr.Get("盈"),TFMgr.Get("鼎炉潜力几尽枯竭，炼精化气效率较慢。")} },
            { 4,new string[]{TFMgr.Get("满"),TFMgr.Get("鼎炉潜力开发至极限，需结丹以突破鼎炉之限。")} }
        };
        #endregion

        #region 地图灵力相关
        /// <summary>
        /// There is no floor entry. A value under 0.2 matches nothing and falls through to the last
        /// entry, the 0.2 text.
        /// </summary>
        public static readonly Dictionary<float,string> mapElementPowerDesc = new Dictionary<float, string>
        {
            {1.5f,TFMgr.Get("极其利于") },
             {1.2f,TFMgr.Get("特别利于") },
              {0.7f,TFMgr.Get("较为利于") },
               {0.2f,TFMgr.Get("稍微利于") }
        };
        #endregion

        #region 风水灵气道具
        /// <summary>
        /// None maps to an empty string, so an item with no placement rule adds no text.
        /// </summary>
        public static readonly Dictionary<g_emFengshuiItemLocal, string> mapFSItemLocalDesc = new Dictionary<g_emFengshuiItemLocal, string>()
        {
            {g_emFengshuiItemLocal.None,string.Empty },
            {g_emFengshuiItemLocal.Corner,TFMgr.Get("位于墙角")  },
            { g_emFengshuiItemLocal.CornerThree,TFMgr.Get("三面为墙") },
            { g_emFengshuiItemLocal.StickingWall,TFMgr.Get("贴墙而放") },
            { g_emFengshuiItemLocal.DontStickingWall,TFMgr.Get("不贴墙") },
            { g_emFengshuiItemLocal.BesideDoor,TFMgr.Get("位于门旁")},
            {g_emFengshuiItemLocal.BesideBedRoom ,TFMgr.Get("位于床第蒲团之侧")   },
             {g_emFengshuiItemLocal.BesideAncestorRoom ,TFMgr.Get("位于祖师牌位之侧")   },
              {g_emFengshuiItemLocal.BesideWorkRoom ,TFMgr.Get("位于工坊台案之侧")    },
               {g_emFengshuiItemLocal.BesideBaoRoom , TFMgr.Get("位于炼宝台之侧")  },
                {g_emFengshuiItemLocal.BesideDanRoom, TFMgr.Get("位于炼丹炉之侧")   },
                 {g_emFengshuiItemLocal.BesideKitchen, TFMgr.Get("位于炉灶之侧")   },
            {g_emFengshuiItemLocal.DnotBesideBedRoom,TFMgr.Get("远离床第蒲团") },
             { g_emFengshuiItemLocal.DnotBesideAncestorRoom,TFMgr.Get("远离祖师牌位") },
              { g_emFengshuiItemLocal.DnotBesideWorkRoom,TFMgr.Get("远离工坊台案") },
               {  g_emFengshuiItemLocal.DnotBesideBaoRoom,TFMgr.Get("远离炼宝台") },
                {  g_emFengshuiItemLocal.DnotBesideDanRoom,TFMgr.Get("远离炼丹炉") },
                 {g_emFengshuiItemLocal.DnotBesideKitchen,TFMgr.Get("远离炉灶") }
        };
        #endregion

        #region 宗门评价
        /// <summary>
        /// An input of 7 stops at 5 and gives 1; 3 stops at 2 and gives 0. Values under 2 fall
        /// through to the last entry, which is also 0.
        /// </summary>
        public static readonly Dictionary<float, int> FengshuiItemPowerLevel = new Dictionary<float, int>()
        {
           { 9999,2},
            { 5,1},
           {   2,0}
        };

        /// <summary>
        /// Highest value SchoolScore2EnemeyLevel returns, and the last index of mapPowerLevel2Data
        /// and YaoShouPowerLevel2ModifyScale.
        /// </summary>
        public static readonly int MaxEnemyLevel = 20;
        /// <summary>
        /// An input of 4500 passes the larger keys and stops at 4000, giving 8. A score of 250000
        /// or more gives 20, and negative scores fall through to 0.
        /// </summary>
        public static readonly Dictionary<float, float> SchoolScore2EnemeyLevel = new Dictionary<float, float>()
        {
            {250000,20 },
            {200000,19 },
            {160000,18 },
            {120000,17 },
            {80000,16 },
            {40000,15 },
            {25000,14 },
            {20000,13 },
            {15000,12 },
            {10000,11 },
            {6000,10 },
            {5000,9 },
            {4000,8 },
            {3000,7 },
            {2000,6 },
            {1000,5 },
            {800,4 },
            {600,3 },
            {400,2 },
            {200,1 },
            {0,0 },
        };

        /// <summary>
        /// Keys 0 to 20, one for each level that SchoolScore2EnemeyLevel can return. Keys 15
        /// through 20 share one text.
        /// </summary>
        public static readonly Dictionary<int, string> SchoolScoreLevelTxts = new Dictionary<int, string>()
        {
            {0,TFMgr.Get("不为人知") },
            {1,TFMgr.Get("籍籍无名") },
            {2,TFMgr.Get("素门凡流") },
            {3,TFMgr.Get("略有耳闻") },
            {4,TFMgr.Get("小有名气") },
            {5,TFMgr.Get("初见江湖") },
            {6,TFMgr.Get("名声渐传") },
            {7,TFMgr.Get("广为人知") },
            {8,TFMgr.Get("大名鼎鼎") },
            {9,TFMgr.Get("闻名遐迩") },
            {10,TFMgr.Get("名扬天下") },
            {11,TFMgr.Get("声震寰宇") },
            {12,TFMgr.Get("百年流传") },
            {13,TFMgr.Get("名震千古") },
            {14,TFMgr.Get("旷古绝今") },
            {15,TFMgr.Get("万载留名") },
            {16,TFMgr.Get("万载留名") },
            {17,TFMgr.Get("万载留名") },
            {18,TFMgr.Get("万载留名") },
            {19,TFMgr.Get("万载留名") },
            {20,TFMgr.Get("万载留名") }
        };

        /// <summary>
        /// Twenty-one scales indexed 0 to 20. Indices 0 to 12 are all 1, and the scale then rises
        /// from 1.5 to 6 at index 20.
        /// </summary>
        public static float[] YaoShouPowerLevel2ModifyScale = new float[]
        {
            1,1,1,1,1,1,1,1,1,1,1,1,1,1.5f,2,2.5f,3,3.5f,4,5,6
        };
        #endregion

        #region 通用方法
        public static Color GetElementColor(g_emElementKind kind)
        {
            // None has no slot in ElementColors and gets black. Every other kind reads
            // ElementColors at (kind number − 1).
            if (kind == g_emElementKind.None)
            {
                return Color.black;
            }
            return ElementColors[(int)kind - 1];
        }

        public static int GetSchoolMaxNpc(g_emSchoolLevel level)
        {
            // The index is the enum's numeric value, which must be 0 to 3 to stay inside the
            // four-entry arrays.
            return SchoolMaxNpc[(int)level];
        }

        public static int GetSchoolMaxDNpc(g_emSchoolLevel level)
        {
            return SchoolMaxDNpc[(int)level];
        }

        public static bool CheckLableHasQuality(g_emItemLable lable)
        {
            return sLableHasQ.Contains((int)lable);
        }

        public static int RandomGLevelFromGongLevel(g_emGongStageLevel level)
        {
            // Each stage maps to a band of levels starting at 1, 4, 7 and 10, the same boundaries
            // GetGongStageLevel and GetNpcGongPower split on. God2 gets a fixed 12, and any other
            // stage, including None, gets 0.
            if (level == g_emGongStageLevel.Qi)
            {
                return World.RandomRange(1, 4);
            }
            if (level == g_emGongStageLevel.Dan1)
            {
                return World.RandomRange(4, 7);
            }
            if (level == g_emGongStageLevel.Dan2)
            {
                return World.RandomRange(7, 10);
            }
            if (level == g_emGongStageLevel.God)
            {
                return World.RandomRange(10, 13);
            }
            if (level == g_emGongStageLevel.God2)
            {
                return 12;
            }
            return 0;
        }

        public static bool CanSee(int fkey, int tkey)
        {
            // The grid keys are turned into world positions so the physics query can run in world
            // space.
            Vector3 from = GridMgr.Inst.Grid2Pos(fkey);
            Vector3 to = GridMgr.Inst.Grid2Pos(tkey);
            Vector3 dir = (to - from).normalized;
            // Vector2.Distance on two Vector3 values ignores z. The length is cut by one unit, so
            // colliders within the last unit before the target lie outside the cast.
            float distance = Vector2.Distance(to, from) - 1f;
            // Sweeps a circle of radius 0.5 along the line, testing only physics layer 23. The
            // result is true when nothing on that layer is hit.
            return Physics2D.CircleCast(from, 0.5f, dir, distance, 1 << 23).collider == null;
        }

        public static bool CanSee(Vector3 fpos, Vector3 tpos)
        {
            // Both positions go through Pos2Grid first, so the cast runs between the cells'
            // Grid2Pos positions rather than the exact points passed in.
            return CanSee(GridMgr.Inst.Pos2Grid(fpos, false), GridMgr.Inst.Pos2Grid(tpos, false));
        }

        public static string GetWitherReason(g_emPlantWitherReason s)
        {
            // Adds one line for each set flag bit from 2 to 64. The result is an empty string when
            // none of those bits is set, including when s is just 1.
            string reason = string.Empty;
            // For example, s = 18 (2 + 16) adds the temperature line and then the season line,
            // each starting with its own newline because the keys passed to TFMgr.Get begin with
            // "\n".
            if (((int)s & 2) > 0)
            {
                reason += TFMgr.Get("\n温度不适");
            }
            if (((int)s & 4) > 0)
            {
                reason += TFMgr.Get("\n灵气不适");
            }
            if (((int)s & 8) > 0)
            {
                reason += TFMgr.Get("\n肥沃不适");
            }
            if (((int)s & 16) > 0)
            {
                reason += TFMgr.Get("\n季节不适");
            }
            if (((int)s & 32) > 0)
            {
                reason += TFMgr.Get("\n五行不适");
            }
            if (((int)s & 64) > 0)
            {
                reason += TFMgr.Get("\n灵气不足");
            }
            return reason;
        }

        public static int GetNpcGongPower(int glevel)
        {
            // Uses the same thresholds (4, 7 and 10) as GetGongStageLevel: 0 to 3 gives 1, 4 to 6
            // gives 2, 7 to 9 gives 3, and 10 or more gives 4.
            if (glevel >= 10)
            {
                return 4;
            }
            if (glevel >= 7)
            {
                return 3;
            }
            if (glevel >= 4)
            {
                return 2;
            }
            return 1;
        }

        public static void AddTempDescLine(string txt)
        {
            // Has no length limit; every call adds one more line until ClearTempDesc runs.
            TempDesc = TempDesc + txt + "\n";
        }

        public static void ClearTempDesc()
        {
            TempDesc = null;
        }

        public static string RandomTalk()
        {
            return talktxts[UnityEngine.Random.Range(0, talktxts.Length)];
        }

        public static string GetWorkName(g_emBehaviourWorkKind work, bool disciple = false)
        {
            return workBehaviourtxt[work];
        }

        public static string GetItemLalbeName(g_emItemLable lable)
        {
            return ItemLabletxt[lable];
        }

        public static string GetSkillName(g_emNpcSkillType type, bool disciple = false)
        {
            // Disciples read the disciple array. Both arrays are indexed by the enum's numeric
            // value, so a type outside 0 to 15 throws IndexOutOfRangeException.
            if (disciple)
            {
                return skilltxtDisciple[(int)type];
            }
            return skilltxt[(int)type];
        }

        public static string GetSkillDesc(g_emNpcSkillType type, bool disciple = false)
        {
            if (disciple)
            {
                return skillDescDisciple[(int)type];
            }
            return skillDesc[(int)type];
        }

        public static string GetSkillIcon(g_emNpcSkillType type, bool disciple = false)
        {
            if (disciple)
            {
                return skilliconDisciple[(int)type];
            }
            return skillicon[(int)type];
        }

        public static string GetBasePropertyName(g_emNpcBasePropertyType type)
        {
            return functiontxt[(int)type];
        }

        /// <summary>
        /// Accepts either a literal number or a property name. For example, "2.5" returns 2.5,
        /// while text that float.TryParse rejects is passed to npc.GetProperty. TryParse uses the
        /// current culture's number format.
        /// </summary>
        public static float GetValueFromSting(string txt, Npc npc)
        {
            float value = 0f;
            if (!float.TryParse(txt, out value))
            {
                value = npc.GetProperty(txt);
            }
            return value;
        }

        public static Color GetRateColor(int rate)
        {
            // Integer division groups rates in threes: 0 to 2 give index 0, 12 to 14 give index 4,
            // and anything from 15 up falls outside the five colors.
            return RateColors[rate / 3];
        }

        public static string BindUBBColor(Color c, string s)
        {
            // Wraps s in [color=#...] tags, using the hex string from GameUlt.Color2HtmlString.
            return string.Format("[color=#{0}]{1}[/color]", GameUlt.Color2HtmlString(c), s);
        }

        public static string GetItemCostDataName(ItemCostData itemdata)
        {
            // Tries three sources in order: an item def by name, then a tag starting with
            // "_Lable", then the raw tag.
            if (!string.IsNullOrEmpty(itemdata.name))
            {
                return ThingMgr.Instance.GetDef(g_emThingType.Item, itemdata.name).ThingName;
            }
            if (!string.IsNullOrEmpty(itemdata.tag) && itemdata.tag.StartsWith("_Lable"))
            {
                // Substring(6) drops the six characters of "_Lable", so "_LableWood" becomes
                // "Wood" and then g_emItemLable.Wood. Enum.Parse throws ArgumentException if the
                // rest is not a member name.
                string lableName = itemdata.tag.Substring(6);
                g_emItemLable lable = (g_emItemLable)Enum.Parse(typeof(g_emItemLable), lableName);
                return ItemLabletxt[lable];
            }
            // Any other tag, including null or empty, is returned unchanged.
            return itemdata.tag;
        }

        public static string GetSkillDesc(g_emNpcSkillType type, Npc npc)
        {
            // Returns an empty string when the NPC has no record for this skill.
            NpcSkillData.NpcSkillUnit skill = npc.PropertyMgr.SkillData.GetSkill(type);
            if (skill == null)
            {
                return string.Empty;
            }
            // A banned skill shows only its name with the ban marker, without scores or level.
            if (skill.Ban)
            {
                return string.Format(TFMgr.Get("[{0}](禁止)"), GetSkillName(type, npc.Rank == g_emNpcRank.Disciple));
            }
            // Indexed by skill.Love, so Love must be 0 to 2; 0 adds nothing.
            string[] loveTxts = new string[] { string.Empty, TFMgr.Get("(热爱)"), TFMgr.Get("(着迷)") };
            Vector2 evaluate = npc.PropertyMgr.SkillData.GetSkillEvaluate(type);
            string abilityName = string.Format("SkillAbility_{0}", type);
            // Writes experience as whole numbers with group separators; for example, 1234 of 5000
            // shows as "1,234/5,000" in a culture that groups with commas.
            string expTxt = string.Format("{0:N0}/{1:N0}", skill.Exp, skill.MaxExp);
            // noexp types hide experience for everyone, and Dnoexp types hide it only for
            // disciples.
            if (noexp.Contains(type))
            {
                expTxt = TFMgr.Get("无");
            }
            else if (npc.IsDisciple && Dnoexp.Contains(type))
            {
                expTxt = TFMgr.Get("无");
            }
            // Equal evaluate values, including 0 and 0, give 100 instead of dividing, so a zero
            // maximum cannot produce NaN. For example, 30 of 60 gives 50.
            float percent = evaluate.x == evaluate.y ? 100f : evaluate.x / evaluate.y * 100f;
            // The arguments fill these placeholders: {0}/{1} score, {9} percent, {2}/{11} level
            // over its cap (Addv2 + MAX_SKILLLEVEL), {5} level band, {3} experience, {4} always
            // empty, {6} love tag, {7} property effect text, {8} name and {10} description. The
            // template passed to TFMgr.Get refers to arguments by these numbers, so reordering the
            // arguments changes what appears where.
            return string.Format(TFMgr.Get("[{8}]{6}\n能力评分:{0:N0}/{1:N0}({9:N0}%)\n\t等级:{2}/{11}({5})\n\t经验:{3}{4}\n{7}\n\n{10}"),
                evaluate.x, evaluate.y, skill.Level, expTxt, string.Empty, GetSkillLevelDes(skill.Level), loveTxts[skill.Love],
                PropertyMgr.Instance.GetPropertyEffectDesc(abilityName, npc, false), GetSkillName(type, npc.Rank == g_emNpcRank.Disciple),
                percent, GetSkillDesc(type, npc.IsDisciple), skill.Addv2 + MAX_SKILLLEVEL);
        }

        /// <summary>
        /// Seconds are always shown, and days are added from half a day (300 s) upward. For
        /// example, 300 gives "300秒(0.5天)", and with justday 1200 gives "2天" with the seconds
        /// dropped. A value of 200 stays in seconds in both modes.
        /// </summary>
        public static string Time2String(float t, bool justday = false)
        {
            string txt = string.Format(TFMgr.Get("{0:F0}秒"), t);
            float days = t / DAY_SECOND;
            if (days >= 0.5f)
            {
                if (justday)
                {
                    txt = string.Format(TFMgr.Get("{0:F0}天"), days);
                }
                else
                {
                    txt += string.Format(TFMgr.Get("({0:F1}天)"), days);
                }
            }
            return txt;
        }

        public static string GetBackStoryLogicDesc(NpcBackstoryData story)
        {
            // The result starts with two newlines and an open font tag. Each nonzero value adds a
            // line with the name, four spaces and the signed number, such as +3 or -2.
            string desc = "\n\n<font color=#9e6404>";
            // i doubles as the g_emNpcBasePropertyType number, so BaseProperty must not be longer
            // than functiontxt's 12 entries.
            for (int i = 0; i < story.BaseProperty.Length; i++)
            {
                int value = story.BaseProperty[i];
                if (value != 0)
                {
                    desc += string.Format("{2}    {0}{1}\n", value > 0 ? "+" : string.Empty, value, GetBasePropertyName((g_emNpcBasePropertyType)i));
                }
            }
            // Skills work the same way through skilltxt, so SkillLevel must not be longer than its
            // 16 entries.
            for (int i = 0; i < story.SkillLevel.Length; i++)
            {
                int value = story.SkillLevel[i];
                if (value != 0)
                {
                    desc += string.Format("{2}    {0}{1}\n", value > 0 ? "+" : string.Empty, value, GetSkillName((g_emNpcSkillType)i, false));
                }
            }
            desc += "</font>";
            return desc;
        }

        public static void AddDamage2Npc(Npc npc, NpcDamagePackUnit damage, float basep = 1f, string from = null, bool fight = false)
        {
            // Puppets never take damage from this path.
            if (npc.IsPuppet)
            {
                return;
            }
            // The source text is made first and handed to the body data, which writes it on the
            // damage record before it checks for death, so a killing blow names its source.
            string cause = from;
            // With a source and tags such as "a,b", the text becomes the source joined to one
            // randomly chosen tag by the format string. Without tags or without a source, cause is
            // from as given, which may be null.
            if (from != null && !string.IsNullOrEmpty(damage.DescTags))
            {
                string[] tags = damage.DescTags.Split(',');
                cause = string.Format(TFMgr.Get("{0}的{1}"), from, tags[UnityEngine.Random.Range(0, tags.Length)]);
            }
            // A nonzero PartKind takes precedence over PartName. When PartKind is 0 and PartName
            // is empty, the call does nothing.
            if ((int)damage.PartKind != 0)
            {
                NpcBodyData.NpcBodyPart part = npc.PropertyMgr.BodyData.RandomPart(damage.PartKind);
                // No body part of the requested kind exists, so the injury is dropped.
                if (part == null)
                {
                    return;
                }
                npc.PropertyMgr.BodyData.AddDamage(part, damage.Name, basep, true, fight, 0f, 0f, cause);
            }
            else if (!string.IsNullOrEmpty(damage.PartName))
            {
                npc.PropertyMgr.BodyData.AddDamage(damage.PartName, damage.Name, basep, true, fight, 0f, 0f, cause);
            }
        }

        public static void RandomDamage(Npc npc, List<NpcDamagePackUnit> damages, float basep = 1f, string from = null, bool fight = false, float happenoffset = 1f)
        {
            // A null or puppet NPC, AllGod mode, zero basep, a null or empty list, or an invalid
            // NPC each return without rolling.
            if (npc == null || npc.IsPuppet)
            {
                return;
            }
            if (GameMain.Instance.AllGod)
            {
                return;
            }
            if (basep == 0f || damages == null || damages.Count == 0 || !npc.IsValid)
            {
                return;
            }
            // The total starts at 1, an extra weight that belongs to no entry; a roll landing
            // there does nothing. For example, rates 2 and 1 give a total of 4: a roll up to 2
            // picks the first entry, up to 3 the second, and above 3 neither.
            float total = 1f;
            for (int i = 0; i < damages.Count; i++)
            {
                float rate = damages[i].Rate;
                // happenoffset scales only named entries. At 0.5, named weights halve while the
                // fixed 1 and any unnamed weights keep their size, so the chance of no damage
                // rises.
                if (happenoffset != 1f && !string.IsNullOrEmpty(damages[i].Name))
                {
                    rate *= happenoffset;
                }
                total += rate;
            }
            float roll = World.RandomRange(0f, total);
            float sum = 0f;
            // The second loop must apply the same scaling as the first, or the running sum would
            // not reach the same total.
            for (int i = 0; i < damages.Count; i++)
            {
                float rate = damages[i].Rate;
                if (happenoffset != 1f && !string.IsNullOrEmpty(damages[i].Name))
                {
                    rate *= happenoffset;
                }
                sum += rate;
                if (sum >= roll)
                {
                    // An unnamed entry can still be picked, and it ends the roll without any
                    // damage.
                    if (!string.IsNullOrEmpty(damages[i].Name))
                    {
                        AddDamage2Npc(npc, damages[i], basep, from, fight);
                    }
                    break;
                }
            }
        }

        public static g_emGongStageLevel GetGongStageLevel(int level)
        {
            // Splits at 4, 7 and 10 like GetNpcGongPower. Levels under 4, including negatives, are
            // Qi, and God2 is never returned.
            if (level >= 10)
            {
                return g_emGongStageLevel.God;
            }
            if (level >= 7)
            {
                return g_emGongStageLevel.Dan2;
            }
            if (level >= 4)
            {
                return g_emGongStageLevel.Dan1;
            }
            return g_emGongStageLevel.Qi;
        }

        public static string GetStuffFrom(g_emItemLable lable)
        {
            // A null source list gives the default text, and an empty list gives an empty string.
            // Otherwise the names are joined with a space after each one, including the last.
            List<string> froms = ThingMgr.Instance.GetItemFrom(lable);
            if (froms == null)
            {
                return TFMgr.Get("采集或者历练");
            }
            string txt = string.Empty;
            foreach (string f in froms)
            {
                txt = txt + f + " ";
            }
            return txt;
        }

        public static string GetBeMadeTip(ThingBeMadeData data)
        {
            // Both sections are optional. When neither has entries, the tip is an empty string.
            string tip = string.Empty;
            if (data.StuffCategories != null && data.StuffCategories.Count > 0)
            {
                tip += TFMgr.Get("<font color=#B65704>可选主材料(或):\n</font>");
                for (int i = 0; i < data.StuffCategories.Count; i++)
                {
                    StuffData stuff = data.StuffCategories[i];
                    // Stock is checked per label. A count of 0 or less adds a red out-of-stock
                    // note and the label's sources from GetStuffFrom.
                    int count = World.Instance.Warehouse.GetItemLableCount(stuff.name);
                    string lack = string.Empty;
                    if (count <= 0)
                    {
                        lack = string.Format(TFMgr.Get("[color=#FF0000](无库存)[/color]\n[color=#604343]来源：{0}[/color]"), GetStuffFrom(stuff.name));
                    }
                    tip += string.Format("{0}{1}\n", GetItemLalbeName(stuff.name), lack);
                }
            }
            if (data.CostItems != null && data.CostItems.Count > 0)
            {
                tip += TFMgr.Get("<font color=#B65704>必须材料:\n</font>");
                for (int i = 0; i < data.CostItems.Count; i++)
                {
                    ItemCostData cost = data.CostItems[i];
                    // A named cost shows the required count, the item name and the current stock
                    // in brackets. A tag cost shows the tag and its level range instead.
                    if (!string.IsNullOrEmpty(cost.name))
                    {
                        ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, cost.name);
                        int count = World.Instance.Warehouse.GetItemCount(cost.name);
                        tip += string.Format("{1} {0} ({2})\n", def.ThingName, cost.count, count);
                    }
                    else
                    {
                        tip += string.Format("Tag:{0}({1}-{2})", cost.tag, cost.minlevel, cost.maxlevel);
                    }
                }
            }
            return tip;
        }

        public static string GetSkillLevelDes(int l)
        {
            // Bands are 16 and up, 11 to 15, 6 to 10, 1 to 5, and below 1, including negatives.
            if (l >= 16)
            {
                return TFMgr.Get("神乎其技");
            }
            if (l >= 11)
            {
                return TFMgr.Get("大师");
            }
            if (l >= 6)
            {
                return TFMgr.Get("精通");
            }
            if (l >= 1)
            {
                return TFMgr.Get("入门");
            }
            return TFMgr.Get("外行");
        }

        public static g_emFengshuiRank GetBuildingFengshui(float l)
        {
            // GetBuildingFengshui, GetRoomFengshui and GetSchoollFengshui all forward to the float
            // overload of GetValueByMap, each with its own ladder.
            return GetValueByMap<g_emFengshuiRank>(BuildingFengShuiRankMap, l);
        }

        public static g_emFengshuiRank GetRoomFengshui(float l)
        {
            return GetValueByMap<g_emFengshuiRank>(RoomFengShuiRankMap, l);
        }

        public static g_emFengshuiRank GetSchoollFengshui(float l)
        {
            return GetValueByMap<g_emFengshuiRank>(SchoolShuiRankMap, l);
        }

        public static void AddFixedStoryTempDic(string name, string v)
        {
            // Dictionary.Add throws ArgumentException for a name already present, so
            // ClearFixedStoryTempDic must run before the same name is added again.
            TempFixedDec.Add(name, v);
        }

        public static void ClearFixedStoryTempDic()
        {
            TempFixedDec.Clear();
        }

        public static string GetFixedStory(Npc npc, string txt, Npc npc2 = null, string extxt = null, Dictionary<string, string> extxts = null)
        {
            // Null or empty text is returned as is, without any replacement.
            if (string.IsNullOrEmpty(txt))
            {
                return txt;
            }
            // Tokens for the first NPC. Female picks the female pronoun, and any other sex gets
            // the male one.
            if (npc != null)
            {
                txt = txt.Replace("[NAME]", npc.Name);
                txt = txt.Replace("[ITS]", npc.Sex == g_emNpcSex.Female ? TFMgr.Get("她的") : TFMgr.Get("他的"));
                txt = txt.Replace("[IT]", npc.Sex == g_emNpcSex.Female ? TFMgr.Get("她") : TFMgr.Get("他"));
            }
            if (npc2 != null)
            {
                txt = txt.Replace("[HENAME]", npc2.Name);
                txt = txt.Replace("[HIS]", npc2.Sex == g_emNpcSex.Female ? TFMgr.Get("她的") : TFMgr.Get("他的"));
                txt = txt.Replace("[HE]", npc2.Sex == g_emNpcSex.Female ? TFMgr.Get("她") : TFMgr.Get("他"));
            }
            // [TXT] is left in the text when extxt is null or empty.
            if (!string.IsNullOrEmpty(extxt))
            {
                txt = txt.Replace("[TXT]", extxt);
            }
            // The caller's extxts replace TempFixedDec entirely, so the two tables are never
            // applied to the same text.
            if (extxts != null)
            {
                foreach (KeyValuePair<string, string> pair in extxts)
                {
                    txt = txt.Replace(pair.Key, pair.Value);
                }
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in TempFixedDec)
                {
                    txt = txt.Replace(pair.Key, pair.Value);
                }
            }
            // Turns the two-character sequence backslash-n into a real newline. This runs last, so
            // it also converts that sequence when it comes from replacement values.
            return txt.Replace("\\n", "\n");
        }

        public static string GetFixedPath(string path, int index = -1)
        {
            // Null or empty input gives null, not an empty string.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // Removes line breaks and tabs everywhere, turns backslashes into forward slashes,
            // then splits on ';'. For example, a\b.png; c.png yields "a/b.png" and " c.png", and a
            // segment is trimmed only after it is picked.
            path = path.Trim();
            path = path.Replace("\n", string.Empty);
            path = path.Replace("\r", string.Empty);
            path = path.Replace("\t", string.Empty);
            path = path.Replace("\\", "/");
            string[] paths = path.Split(';');
            // An index of -1 picks a random segment. Any other index is used directly and throws
            // when it is outside the segment array.
            if (index == -1)
            {
                path = paths[World.RandomRange(0, paths.Length)];
            }
            else
            {
                path = paths[index];
            }
            path = path.Trim();
            return path;
        }

        public static string GetFixedPath(string path, out int index)
        {
            // index stays -1 for null or empty input; otherwise it reports which segment was
            // picked at random.
            index = -1;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            path = path.Trim();
            path = path.Replace("\n", string.Empty);
            path = path.Replace("\r", string.Empty);
            path = path.Replace("\t", string.Empty);
            path = path.Replace("\\", "/");
            string[] paths = path.Split(';');
            index = World.RandomRange(0, paths.Length);
            path = paths[index];
            path = path.Trim();
            return path;
        }

        /// <summary>
        /// Returns 1 when no other owner is of the opposite sex, 2 for a spouse, 3 for a lover, and
        /// 0 for any other opposite-sex owner. The first opposite-sex owner found decides the
        /// result, and same-sex owners are skipped.
        /// </summary>
        public static int CanShareThisBed(BuildingThing bed, Npc npc)
        {
            foreach (Npc owner in bed.Owners)
            {
                if (owner == npc)
                {
                    continue;
                }
                if (owner.Sex != npc.Sex)
                {
                    List<string> relations = npc.PropertyMgr.RelationData.GetRelationShip(owner);
                    if (relations != null)
                    {
                        // Spouse is checked before Lover, so a pair with both relations gets 2.
                        if (relations.Contains("Spouse"))
                        {
                            return 2;
                        }
                        if (relations.Contains("Lover"))
                        {
                            return 3;
                        }
                    }
                    return 0;
                }
            }
            return 1;
        }

        public static bool CanShareThisRoom(AreaRoom room, Npc npc, Action<int, Npc> cannotShare = null)
        {
            // Only disciples are restricted; every other rank may share any room.
            if (npc.Rank != g_emNpcRank.Disciple)
            {
                return true;
            }
            bool canShare = true;
            // The loop keeps going after a failure so cannotShare hears about every blocking
            // owner. Reason 1 is a non-disciple owner, and reason 2 is a relation value below 75
            // or no relation at all. One owner can trigger both, and spouses and lovers are
            // skipped before either test.
            foreach (Npc owner in room.m_lisOwner)
            {
                if (owner == npc)
                {
                    continue;
                }
                List<string> relations = npc.PropertyMgr.RelationData.GetRelationShip(owner);
                if (relations != null && (relations.Contains("Spouse") || relations.Contains("Lover")))
                {
                    continue;
                }
                if (owner.Rank != g_emNpcRank.Disciple)
                {
                    canShare = false;
                    if (cannotShare != null)
                    {
                        cannotShare(1, owner);
                    }
                }
                NpcRelation.NpcRelationData relation = npc.PropertyMgr.RelationData.GetRelationData(owner);
                if (relation == null || relation.Value < 75f)
                {
                    canShare = false;
                    if (cannotShare != null)
                    {
                        cannotShare(2, owner);
                    }
                }
            }
            return canShare;
        }

        public static float Potential2UiValue(float fPotential)
        {
            // For example, a potential of 85 shows as 8.5.
            return fPotential / 10f;
        }

        public static g_emElementRelation CheckElementRelation(g_emElementKind f, g_emElementKind over)
        {
            // Either side being None gives None before any map lookup, and two equal kinds give
            // Same.
            if (f == g_emElementKind.None || over == g_emElementKind.None)
            {
                return g_emElementRelation.None;
            }
            if (f == over)
            {
                return g_emElementRelation.Same;
            }
            // Generation is checked before opposition. With over numbered 1, an f numbered 3 is
            // Born and an f numbered 2 is Contrary. Element numbers outside the maps' keys 1 to 6
            // make the indexer throw KeyNotFoundException.
            if (ElementBornMap[(int)over] == (int)f)
            {
                return g_emElementRelation.Born;
            }
            if (ElementContraryMap[(int)over] == (int)f)
            {
                return g_emElementRelation.Contrary;
            }
            return g_emElementRelation.None;
        }

        public static string ValueToSymbol(float value, float step, int max = 5)
        {
            // Exactly 0 gives an uncolored "x" instead of any marks.
            if (value == 0f)
            {
                return "x";
            }
            string color;
            char symbol;
            if (value > 0f)
            {
                color = "009900";
                symbol = '+';
            }
            else
            {
                color = "FF0000";
                symbol = '-';
            }
            // The number of marks is the ceiling of |value| / step, clamped between 1 and max. For
            // example, -0.0001 with LsStep gives about 0.07, which rounds up to 1, so one red
            // minus. Large values stop at max, 5 by default.
            int count = Mathf.Clamp(Mathf.CeilToInt(Mathf.Abs(value) / step), 1, max);
            return string.Format("[color=#{1}]{0}[/color]", string.Empty.PadLeft(count, symbol), color);
        }

        /// <summary>
        /// Returns the value of the first entry, in enumeration order, whose key is not above x, so
        /// the maps must list keys from high to low. If no key matches, it returns the last entry's
        /// value; default(T) is returned only for an empty map.
        /// </summary>
        public static T GetValueByMap<T>(Dictionary<float, T> valuemap, float x)
        {
            T last = default(T);
            foreach (KeyValuePair<float, T> pair in valuemap)
            {
                if (x >= pair.Key)
                {
                    return pair.Value;
                }
                last = pair.Value;
            }
            return last;
        }

        /// <summary>
        /// Applies the same rule to int keys, which suits int-keyed ladders such as
        /// FSItemRoomLevel.
        /// </summary>
        public static T GetValueByMap<T>(Dictionary<int, T> valuemap, int x)
        {
            T last = default(T);
            foreach (KeyValuePair<int, T> pair in valuemap)
            {
                if (x >= pair.Key)
                {
                    return pair.Value;
                }
                last = pair.Value;
            }
            return last;
        }

        public static eTileFlags Dir2TileFlag(g_emThingDir dir)
        {
            // Down and any unlisted direction give 0. Left, Up and Right give flag values 2, 12
            // and 14.
            eTileFlags flags = (eTileFlags)0;
            if (dir == g_emThingDir.Left)
            {
                flags = (eTileFlags)2;
            }
            else if (dir == g_emThingDir.Up)
            {
                flags = (eTileFlags)12;
            }
            else if (dir == g_emThingDir.Right)
            {
                flags = (eTileFlags)14;
            }
            return flags;
        }

        public static g_emEquipType[] AtkFabaoEquipTypes
        {
            get
            {
                // Builds the array once, on the first read, and reuses it afterward.
                if (_AtkFabaoEquipTypes == null)
                {
                    _AtkFabaoEquipTypes = new g_emEquipType[6];
                    _AtkFabaoEquipTypes[0] = g_emEquipType.AtkFabao;
                    // Each type from AtkFabao2 up to number 85 goes to slot (number − 80), so
                    // numbers 81 to 85 fill slots 1 to 5 after AtkFabao in slot 0.
                    for (g_emEquipType type = g_emEquipType.AtkFabao2; (int)type < 86; type++)
                    {
                        _AtkFabaoEquipTypes[(int)type - 80] = type;
                    }
                }
                return _AtkFabaoEquipTypes;
            }
        }

        public static bool IsAtkFabaoType(g_emEquipType type)
        {
            // Tests the same set the array holds: AtkFabao, or any equip type numbered 81 to 85.
            return type == g_emEquipType.AtkFabao || ((int)type > 80 && (int)type < 86);
        }
        #endregion

        /// <summary>Two pi, a full turn in radians.</summary>
        public const float PI2 = 6.2831855f;

        /// <summary>
        /// Shades for buff icons that have no art of their own (Panel_ThingInfo.UpdateBuff): entry 9
        /// is the base hue, entries 11 and 13 the lowest and highest saturation and value; the
        /// other entries are not read.
        /// </summary>
        public static readonly float[] sRandomColor = { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0.55f, 0f, 0.45f, 0f, 0.85f };
    }
}
