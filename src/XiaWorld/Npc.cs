/*
 * Runs one game character on a map: its saved state, its setup, its per-frame update, its combat,
 * death and corpse handling, and the elite-enemy and follow chains built on top of these. InitNpc
 * must run before most members are used, because it creates PropertyMgr, JobEngine, Bag, Equip,
 * FightBody, Needs and Fun, and almost every method reads them. When a save is loaded, the JSON
 * fields are filled first, OnAfterLoad0 rebuilds the runtime objects through InitNpc's loading
 * path, and OnAfterLoad then turns stored IDs back into object references and redraws the view.
 * After that, OnStep drives needs, jobs, corpse decay, idle and stuck detection. Damage passes
 * through the Ling shield in ReduceDamage. Death runs through DoDeath and ChangeToCorpse. Intact
 * child body-part NPCs, listed in FightParts, are kept in step with their parent for flying, camp,
 * modifiers and removal.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using XiaWorld.SaveLoad;
using XiaWorld.Modifier;
using System.Linq;
using System.Security.Cryptography;
using XLua;
using XiaWorld.Fight;
using XiaWorld.ThingStep;
namespace XiaWorld
{
    /// <summary>
    /// Opt-in serialization writes only members marked JsonProperty, so unmarked state such as
    /// view, followNpc, FightPartDef, the stop timers and the LuaHelper is rebuilt after a load
    /// rather than restored. LuaCallCSharp exposes the class to Lua scripts through XLua.
    /// </summary>
    [JsonObject(memberSerialization:MemberSerialization.OptIn)]
    [LuaCallCSharp]
    public class Npc : Thing
    {
        /// <summary>
        /// The order of this shared slot list decides which attack-fabao slot CheckEquipCell fills
        /// first and which item GetFirstAtkFabao returns.
        /// </summary>
        private static g_emEquipType[] AtkFabaoEquipTypes => GameDefine.AtkFabaoEquipTypes;

        // 是否在进行睡眠状态
        [JsonProperty]
        public bool IsSleeping { get; set; }
        // 是否脖子断裂
        [JsonProperty]
        public bool IsBrokenNeck { get; set; }

        /// <summary>
        /// InitNpc stores the race name here. OnAfterLoad0 and InitBehaviour look the RaceDef up
        /// again by this name, so it has to match a race known to NpcMgr.
        /// </summary>
        [JsonProperty]
        public string RaceDefName;
        [JsonProperty]
        public bool IsMoving { get; set; }

        /// <summary>
        /// The handler signature for MessageRemoveEven. The Npc passes itself as the argument.
        /// </summary>
        public delegate void NpcEven(System.Object objects);

        /// <summary>
        /// Raised through InvokeMessageRemoveEven when the NPC becomes a puppet or zombie, when a
        /// corpse finishes decaying, in DoDeath when the new message system is used, and in
        /// OnDestroy.
        /// </summary>
        public event Npc.NpcEven MessageRemoveEven;


        /// <summary>
        /// Backing field for LockMove. That property also reports locked while a carried NPC is
        /// locked, so this flag alone does not decide movement.
        /// </summary>
        [JsonProperty]
        private bool m_bLockMove;
        /// <summary>
        /// AddMemery caps this list at 100 entries by dropping the oldest one. Puppet and zombie
        /// conversion clear it, and Reborn clears it when asked to.
        /// </summary>
        [JsonProperty]
        public List<NpcMemery> MemeriesList = new List<NpcMemery>();
        /// <summary>
        /// Per-item-def multiplier on elixir strength, keyed by def name. A missing entry counts as
        /// 1. Each time an elixir whose Fesistance is not 1 is eaten, the stored value is set to or
        /// multiplied by that Fesistance, so repeated doses of the same elixir scale geometrically.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, float> ElixirFesistance = new Dictionary<string, float>();


        [JsonProperty]
        public bool HardZJ;
        //存储凡人变成修仙者的时间
        [JsonProperty]
        public float BecomePlayerDiscipleTime;
        //存储变成npc变成玩家时间
        [JsonProperty]
        public float BecomePlayerTime;
        /// <summary>
        /// Treated as a bit set. AddHealthState ORs a state in, RemoveHealthState XORs it out after
        /// checking that the bit is set, and CheckHealthState tests the bit. Normal and Demon are
        /// the combinations that still allow animation.
        /// </summary>
        [JsonProperty]
        public g_emNpcHealthState HealthState { get; private set; }
        [JsonProperty]
        public List<string> MemeryList;
        /// <summary>
        /// Null until InitNpc runs on a new NPC. IsDeath treats a null PropertyMgr or BodyData as
        /// dead, and many members dereference it without a check.
        /// </summary>
        [JsonProperty]
        public NpcPropertyMgr PropertyMgr { get; private set; }
        /// <summary>
        /// Created by InitNpc for a new NPC. On load it comes from the save, and InitNpc calls its
        /// AfterLoad.
        /// </summary>
        [JsonProperty]
        public JobNpcEngine JobEngine;
        /// <summary>
        /// The last animation started through PlayAnimation. OnDraw plays it again when the view is
        /// first created, starting a "die" animation with a normalized time of 1 so the body
        /// appears already down.
        /// </summary>
        [JsonProperty]
        public string CurAni { get; private set; }
        [JsonProperty]
        public g_emNpcRank Rank { get; private set; }
        /// <summary>
        /// Set by ChangeToCorpse unless the death is a god death, and cleared again by puppet or
        /// zombie conversion, Reborn and BeRobBody.
        /// </summary>
        [JsonProperty]
        public bool IsCorpse { get; private set; }
        /// <summary>
        /// Has two uses. While IsDeath holds but IsCorpse does not, OnStep counts it down and calls
        /// ChangeToCorpse when it runs out. Once IsCorpse holds, it is the decay timer, which
        /// ChangeToCorpse sets to 1800, or to 0.1 when the race has LeaveBody 0.
        /// </summary>
        [JsonProperty]
        public float CorpseTime { get; set; }
        [JsonProperty]
        public bool IsFlying { get; private set; }
        /// <summary>
        /// Set by DestroySelf. The next OnStep interrupts the job and removes the NPC from the map
        /// and from ThingMgr.
        /// </summary>
        [JsonProperty]
        public bool SelfDestroyFlag;
        [JsonProperty]
        public int HuziID;
        [JsonProperty]
        public int BodyColor;
        [JsonProperty]
        public int HairID = 1;
        [JsonProperty]
        public float ScaleAdd;
        [JsonProperty]
        public float ScaleAddIM;
        [JsonProperty]
        public g_emNpcBodyType BodyType = g_emNpcBodyType.Normal;
        /// <summary>
        /// IDs of items picked up into this NPC's keeping. DropAllAwardItem either drops them at
        /// the NPC's grid or deletes them.
        /// </summary>
        [JsonProperty]
        public List<int> AwardItems;
        /// <summary>
        /// Counts and levels that DropGrabJoiner passes to map.GrabJoiner for each entry when the
        /// NPC is alive on the ground.
        /// </summary>
        public class GrabJoiner
        {
            public int count;
            public int level;
            public float[] fb;
        }
        [JsonProperty]
        public List<GrabJoiner> GrabJoiners;
        [JsonProperty]
        public int Dust;
        /// <summary>
        /// World seconds of the last hit reaction. BeHit ignores further hits for 5 seconds after
        /// this time.
        /// </summary>
        [JsonProperty]
        float LastBeHit;
        /// <summary>
        /// Cleared by Reborn.
        /// </summary>
        [JsonProperty]
        public string DieCause;
        [JsonProperty]
        public XiaWorld.Fight.g_emEnemyType EnemyType { get; set; }
        [JsonProperty]
        public bool ComeNpc;
        /// <summary>
        /// Stored and loaded only. No code in this class reads it.
        /// </summary>
        [JsonProperty]
        public int Reaincarnate;
        /// <summary>
        /// When true, OnStep does nothing after the one-time fabao slot refresh, and JobStep
        /// reports true without starting a job.
        /// </summary>
        [JsonProperty]
        public bool LockStep;
        /// <summary>
        /// Set to the grid key every time the NPC is put on the ground. Respawn calls for animals
        /// use it as the spawn point.
        /// </summary>
        [JsonProperty]
        public int BornGrid { get; set; }
        /// <summary>
        /// An NPC in a tomb counts as dead. Its equipment, needs and fun are neither saved nor
        /// restored.
        /// </summary>
        [JsonProperty]
        public bool InTomb { get; set; }
        [JsonProperty]
        public bool IsLead;
        [JsonProperty]
        public int Seed;
        [JsonProperty]
        public int WearCMD;
        [JsonProperty]
        public bool AutoWear;
        [JsonProperty]
        public bool BodyPuppet;
        [JsonProperty]
        public bool BodyZombie;
        /// <summary>
        /// ID of the puppet abrasion damage entry that AddPuppetHP creates the first time it runs.
        /// A value of 0 means it has not been created yet.
        /// </summary>
        [JsonProperty]
        private int PuppetCoreDamage;
        /// <summary>
        /// Reset to false after load when the NPC is not a disciple.
        /// </summary>
        [JsonProperty]
        public bool CloseEatP;
        [JsonProperty]
        public bool CloseDanFrist;
        [JsonProperty]
        public int TangJoined;
        [JsonProperty]
        public int SchoolID;
        /// <summary>
        /// The camp held before SetCamp_WithSaveOriCamp first changed it. RestoreCamp returns to
        /// this camp.
        /// </summary>
        [JsonProperty]
        public XiaWorld.Fight.g_emFightCamp OCamp { get; protected set; }
        /// <summary>
        /// Makes sure OCamp is captured only on the first SetCamp_WithSaveOriCamp call, so later
        /// calls do not overwrite it.
        /// </summary>
        [JsonProperty]
        public bool bOSet { get; private set; }
        [JsonProperty]
        public float DOutFire;
        [JsonProperty]
        public int AtkMode;
        [JsonProperty]
        public int DefMode;
        /// <summary>
        /// Used by CheckEnemyVaild. A value of 0 skips disciples as targets, 1 skips non-disciples,
        /// and other values such as 2 accept both. Elite promotion and the load-time adjustments in
        /// OnAfterLoad0 and OnAfterLoad change it.
        /// </summary>
        [JsonProperty]
        public int TargetMode;
        /// <summary>
        /// Created empty in InitNpc when missing. Entries get IDs from TitleMID.
        /// </summary>
        [JsonProperty]
        public List<NpcTitle> Titles { get; private set; }
        /// <summary>
        /// Increases on each AddTitle and becomes the new title's ID. IDs come from this counter
        /// and are not taken from the list, so they stay distinct while the counter is saved with
        /// the NPC.
        /// </summary>
        [JsonProperty]
        private int TitleMID;
        /// <summary>
        /// The ID of the displayed title. A value of 0 means none. GetCurTitle resets it to 0 when
        /// the title has been removed.
        /// </summary>
        [JsonProperty]
        public int CurTitlte;
        /// <summary>
        /// IDs of the tangs this NPC heads. AddTangMaster skips duplicates.
        /// </summary>
        [JsonProperty]
        public List<int> TangMaster = new List<int>();
        /// <summary>
        /// Index 0 holds the day count when the NPC first became a tang master, and 0 means not
        /// set. Index 1 holds the highest pressure recorded by SetMaxTangPressure. RemoveTangMaster
        /// resets both values once the last mastership ends.
        /// </summary>
        [JsonProperty]
        public int[] TangMasterData = new int[2];
        [JsonProperty]
        public int[] MasterData = new int[2];
        /// <summary>
        /// A single remembered line, tagged with the ID given to AddMemery. The formatted timestamp
        /// is saved under the JSON key "Time".
        /// </summary>
        public class NpcMemery
        {
            public string Txt;
            public int About;
            [JsonProperty("Time")]
            public string TimeDesc;
        };
        /// <summary>
        /// Titles of type Tang and TangMaster store the tang ID in param. Their display name and
        /// level are worked out from the type instead of from title and level.
        /// </summary>
        public class NpcTitle
        {
            public int Id;
            public string title;
            public g_emNpcTitleType type;
            public int param;
            public int level;
            public string desc;

            /// <summary>
            /// For tang titles, the display name is built from the tang's current name in SchoolMgr
            /// plus a localized suffix, so a renamed tang shows its new name. If the tang no longer
            /// exists, the stored title is returned, which is null for titles added by
            /// AddTangMaster and SetJoinedTang.
            /// </summary>
            public string GetTitle()
            {
                if (type == g_emNpcTitleType.Tang)
                {
                    SchoolMgr.Tang t = SchoolMgr.Instance.GetTang(param);
                    if (t != null) return t.Name + TFMgr.Get("成员");
                    return title;
                }
                else if (type == g_emNpcTitleType.TangMaster)
                {
                    SchoolMgr.Tang t = SchoolMgr.Instance.GetTang(param);
                    if (t != null) return t.Name + TFMgr.Get("堂主");
                    return title;
                }
                return title;
            }

            /// <summary>
            /// Tang membership is fixed at level 0 and tang mastership at level 3, whatever level
            /// was stored when the title was added.
            /// </summary>
            public int GetLevel()
            {
                if (type == g_emNpcTitleType.Tang) { return 0; }
                if (type == g_emNpcTitleType.TangMaster) { return 3; }
                return level;
            }
        };
        [JsonProperty]
        public int KillNpc;
        [JsonProperty]
        public bool IsGod;
        [JsonProperty]
        public BrAnimal BrAnimalData;
        /// <summary>
        /// False when no pregnancy data exists.
        /// </summary>
        public bool IsBrPregnant => npcPregnant == null ? false : npcPregnant.IsPregnant;
        /// <summary>
        /// Breeding-animal data. ChangeToBreedingAnimal creates it and stamps TameTime with the
        /// world time as a double.
        /// </summary>
        public class BrAnimal
        {
            [JsonProperty]
            public int BAreaID;
            [JsonProperty]
            public double TameTime;
        }
        [JsonProperty]
        public Pregnant npcPregnant;
        [JsonProperty]
        public List<Product> npcProducts;
        public class Product
        {
            [JsonProperty]
            public double LastProductTime;
            [JsonProperty]
            public float durProduct;
        }
        [JsonProperty]
        public Dictionary<int, int> dicRebornCount;
        /// <summary>
        /// Per-part record. ID is the child part NPC, and St is 0 while the part is intact and 1
        /// after BodyPartBroken. Most part loops skip entries whose St is not 0.
        /// </summary>
        public class FightPartData
        {
            public int ID;
            public int St;
        }

        public class Pregnant
        {
            [JsonProperty]
            public bool IsPregnant;
            [JsonProperty]
            public double PregnantTime;
            [JsonProperty]
            public double NextCanPregnantTime;
            [JsonProperty]
            public float durPregnant;
        }

        /// <summary>
        /// Its presence in EliteEnemyData is what makes IsEliteEnemy true. nPowerLevel is clamped
        /// to GameDefine.MaxEnemyLevel, and nFabaoCount is set by UpdateEliteFabao.
        /// </summary>
        public class EliteEnemy
        {
            public bool stayInMap;
            public int nPowerLevel;
            public int nFabaoCount;
            public string ExtDropKey;
        }
        /// <summary>
        /// Keyed by the part name from the race def. InitNpc fills it once, when the race has parts
        /// and the dictionary is still null.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, FightPartData> FightParts;
        /// <summary>
        /// Greater than 0 only on a body-part NPC, where it holds the owner's ID. IsPart tests it,
        /// and OnStep returns early for parts.
        /// </summary>
        [JsonProperty]
        public int ParentID;
        /// <summary>
        /// True for the part named "root". ReduceDamage on the root part is forwarded whole to the
        /// parent.
        /// </summary>
        [JsonProperty]
        public bool IsRootPart;
        [JsonProperty]
        public int BodyBuildingID;
        [JsonProperty]
        public float Ang;
        [JsonProperty]
        public string SpecailDesc;
        /// <summary>
        /// Part names whose destruction yields no drop items. When the list is null, every existing
        /// part drops.
        /// </summary>
        [JsonProperty]
        public List<string> NoDropParts;
        /// <summary>
        /// Used as a stack. GetNpcModPath returns the last path added, and the list goes back to
        /// null once it is emptied.
        /// </summary>
        [JsonProperty]
        public List<string> NpcMods;

        /// <summary>
        /// Not saved. InitFightPart sets it, and OnAfterLoad restores it from the parent's race
        /// using the part name kept in the description.
        /// </summary>
        public RacePart FightPartDef;

        public int ExperiencePoint;
        public CommandCanSeeBase WantSee;
        /// <summary>
        /// Created on first access and destroyed and cleared in OnDestroy.
        /// </summary>
        public NpcLuaHelper LuaHelper
        {
            get
            {
                if (_LuaHelper == null)
                {
                    _LuaHelper = new NpcLuaHelper(this);
                }
                return _LuaHelper;
            }
        }

        /// <summary>
        /// Builds an NPC with no map, facing down. InitNpc must run before use.
        /// </summary>
        public Npc() : base(g_emThingType.Npc, null, g_emThingDir.Down)
        {

        }
        public Npc(Map map) : base(g_emThingType.Npc, map, g_emThingDir.Down)
        {

        }

        private NpcLuaHelper _LuaHelper;

        #region Actions
        private ItemThing m_cItemInHand;
        public Npc NpcInHand;
        /// <summary>
        /// Reads Race, which goes through PropertyMgr, so it throws before InitNpc.
        /// </summary>
        public bool IsBoss => Race.RaceType == g_emNpcRaceType.Boss;
        public bool ViewRealdy => view != null && view.inited;
        public bool IsPart => ParentID > 0;
        /// <summary>
        /// Dead but not yet a corpse, that is, during the CorpseTime countdown that DoDeath starts
        /// for disciples.
        /// </summary>
        public bool IsLingering => IsDeath && IsCorpse == false;

        public bool IsPuppet => Race.RaceType == g_emNpcRaceType.Puppet || BodyPuppet;
        /// <summary>
        /// With a view, uses the facing of the rotate handle flattened onto the map plane. Without
        /// one, builds the direction from Ang in radians: Ang 0 gives (0,1,0) and Ang π/2 gives
        /// (1,0,0).
        /// </summary>
        public Vector3 Forword
        {
            get
            {
                if (view != null)
                {
                    Vector3 v = view.RotHandle.transform.forward;
                    v.z = 0;
                    return v;
                }
                return new Vector3(Mathf.Sin(Ang), Mathf.Cos(Ang), 0);
            }
        }

        public bool IsZombie => BodyZombie;

        public bool IsAlive => IsZombie == false && !IsPuppet && !IsCorpse;

        /// <summary>
        /// Boss-race NPCs count as disciples even at practice stage 0.
        /// </summary>
        public bool IsDisciple => PropertyMgr.Practice.LogicStage > 0 || Race.RaceType == g_emNpcRaceType.Boss;

        public float Scale => 1f + ScaleAdd;

        public bool IsSmartRace => Race.RaceType == g_emNpcRaceType.Wisdom;

        public Action<int> EventOnChangeKey;

        public void RestHp()
        {
            Hp = MaxHp;
        }
        public string Nick
        {
            get
            {
                return m_szName;
            }
            set
            {
                SetName(value);
            }
        }
        public NpcEquipData Equip { get; private set; }

        /// <summary>
        /// The setter moves the destroy subscription from the old item to the new one, so the NPC
        /// listens only to the item it currently holds. ItemInHandDestroy then clears the hand.
        /// </summary>
        public ItemThing ItemInHand
        {
            get
            {
                return m_cItemInHand;
            }
            set
            {
                if (m_cItemInHand != null)
                {
                    m_cItemInHand.EventOnDestroy -= ItemInHandDestroy;
                }


                m_cItemInHand = value;
                if (m_cItemInHand != null)
                {
                    m_cItemInHand.EventOnDestroy += ItemInHandDestroy;
                }
            }
        }
        public BuildingThing MyBed { get; set; }
        public BuildingThing MyPractice { get; set; }
        public BuildingThing InBuilding { get; protected set; }
        public NpcNeeds Needs { get; private set; }
        public NpcFun Fun { get; private set; }
        /// <summary>
        /// Child NPCs are drawn smaller: an NPC at half of AdultAge with ScaleAdd 0 gets
        /// 1×Lerp(0.5,1,0.5)=0.75, which is clamped to 0.8. Lerp clamps its factor, so adults stay
        /// at Scale before the clamp. ScaleAddIM is added after the clamp, so elite NPCs with
        /// ScaleAddIM 1 can exceed 1.2.
        /// </summary>
        public float AgeScale => Mathf.Clamp(Scale * Mathf.Lerp(0.5f, 1f, Age / Race.AdultAge), 0.8f, 1.2f) + ScaleAddIM;


        /// <summary>
        /// A cached fight driver of the parent, filled lazily by GetParentFightDriver.
        /// </summary>
        XiaWorld.ThingStep.NpcFightDriver pFightDriver;
        /// <summary>
        /// Stuck-detection timers that OnStep accumulates and OnMoved resets. The first counts
        /// toward a forced move, and the second measures time spent idle with no building.
        /// </summary>
        private float m_fStopTime;
        private float m_fStopTime2;
        private NpcFeeling m_cFeeling;
        /// <summary>
        /// Makes sure MessageMgr's special-condition check runs once, the first time OnStep sees
        /// the NPC unable to act.
        /// </summary>
        private bool NoFristLostActionForce;
        /// <summary>
        /// Set after loading so the first OnStep asks Equip to re-read the fabao slot count.
        /// </summary>
        private bool checkFabaoCount;
        /// <summary>
        /// stayt counts seconds spent standing still. After 1 second, staykey records the grid and
        /// adds 16 walk cost there. OnChangeKey takes the cost back off.
        /// </summary>
        private float stayt;
        private int staykey;

        /// <summary>
        /// Bosses and body parts can always fly. Strong elites (power level 3 or more, on races
        /// with ForbidFly at 0 or below) and NPCs with the fly-away flag can fly too. Everyone else
        /// needs a practice skill, a non-animal race, the ability to cast magic, empty arms, and
        /// must not be a puppet or zombie.
        /// </summary>
        public bool CanFly
        {
            get
            {
                if (Race.RaceType == g_emNpcRaceType.Boss || IsPart) return true;
                if (IsEliteEnemy && EliteEnemyData.nPowerLevel >= 3 && Race.ForbidFly <= 0 ||
                    HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY)) return true;

                return PropertyMgr.Practice.Gong != null &&
                    Race.RaceType != g_emNpcRaceType.Animal && CanDoMagic() &&
                    NpcInHand == null && !IsPuppet && !IsZombie;
            }
        }
        #endregion



        #region Fight
        //Fight
        public override Vector3 ViewHitPos
        {
            get
            {
                if (this.view != null)
                {
                    if (!string.IsNullOrEmpty(Race.HitBip))
                    {
                        return this.GetBipPosition(Race.HitBip);
                    }
                    return this.view.SpinePos;
                }

                return Pos;
            }
        }

        /// <summary>
        /// Replaces the whole no-drop list with the comma-separated names. An empty or null string
        /// leaves the existing list unchanged.
        /// </summary>
        public void SetNoDropPart(string name)
        {
            if (string.IsNullOrEmpty(name)) { return; }
            var sp = name.Split(new char[] { ',' });

            NoDropParts = new List<string>(sp);
        }
        /// <summary>
        /// Returns false when there are no parts or the ID is not a known part. It returns true
        /// when no no-drop list is set, and otherwise returns true when the part's name is absent
        /// from NoDropParts.
        /// </summary>
        private bool PartHasDrop(int id)
        {
            if (FightParts == null) return false;

            if (NoDropParts == null) return true;

            foreach (var pair in FightParts)
            {
                if (pair.Value.ID == id)
                {
                    return !NoDropParts.Contains(pair.Key);
                }
            }
            return false;
        }

        /// <summary>
        /// Links both ways, so the building knows which NPC it shows and the NPC knows its
        /// building.
        /// </summary>
        public void BindBodyBuilding(BuildingThing building)
        {
            BodyBuildingID = building.ID;
            building.BodyNpcID = ID;
        }

        /// <summary>
        /// The start day is recorded only when no mastership is running, so holding several tangs
        /// keeps the earliest day. Both a master title and a member title are added for the tang.
        /// </summary>
        public void AddTangMaster(int id)
        {
            if (this.TangMaster.Contains(id)) { return; }
            if (this.TangMasterData[0] == 0)
            {
                this.TangMasterData[0] = world.DayCount;
            }
            this.TangMaster.Add(id);
            this.AddTitle(null, id, g_emNpcTitleType.TangMaster, 4);
            this.AddTitle(null, id, g_emNpcTitleType.Tang, 4);
        }

        /// <summary>
        /// Interrupts the current job with reason "WeakUp" before adding the modifier that wakes
        /// the NPC.
        /// </summary>
        public void CallWeakUp()
        {
            JobEngine.InterruptJob("WeakUp", true);
            AddModifier("SysCallUp");
        }

        /// <summary>
        /// Keeps the highest pressure seen, which RemoveTangMaster later uses as the debuff stack.
        /// </summary>
        public void SetMaxTangPressure(int v)
        {
            if (v > this.TangMasterData[1])
            {
                this.TangMasterData[1] = v;
            }
        }

        /// <summary>
        /// Returns -1 for the player's own, non-visitor NPCs, and the stored SchoolID for everyone
        /// else.
        /// </summary>
        public int GetSchoolID()
        {
            if (IsPlayerThing && IsVistor == false) return -1;
            return this.SchoolID;
        }
        /// <summary>
        /// True only when the part exists and is still intact (St 0).
        /// </summary>
        public bool CheckFightPart(string name)
        {
            if (FightParts == null)
            {
                return false;
            }
            FightPartData data = null;
            if (FightParts.TryGetValue(name, out data) == false)
            {
                return false;
            }
            return data.St == 0;
        }

        /// <summary>
        /// Called on a new part NPC. The part name is kept as the description, because OnAfterLoad
        /// reads it back through GetDesc to find the part def again.
        /// </summary>
        public void InitFightPart(Npc parent, string name)
        {
            ParentID = parent.ID;
            IsRootPart = name == "root";
            SetDesc(name);
            FightPartDef = parent.Race.GetPart(name);
        }

        /// <summary>
        /// Duplicate paths are allowed. RemoveNpcModPath removes one occurrence at a time.
        /// </summary>
        public void AddNpcModPath(string path)
        {
            if (NpcMods == null) { NpcMods = new List<string>(); }

            NpcMods.Add(path);

        }

        public void RemoveNpcModPath(string path)
        {
            if (NpcMods == null) { return; }
            NpcMods.Remove(path);
            if (NpcMods.Count == 0)
            {
                NpcMods = null;
            }
        }

        public string GetNpcModPath()
        {
            if (NpcMods == null || NpcMods.Count == 0) { return null; }
            return NpcMods[NpcMods.Count - 1];
        }

        /// <summary>
        /// The debuff applies only when the last mastership ends, some pressure was recorded, and
        /// the NPC did not gain and lose mastership on the same day. Its stack equals the peak
        /// pressure and its duration is the clamped days held × 600. For example, becoming master
        /// on day 10 and losing it on day 50 gives 40×600=24000, while losing it on day 12 gives
        /// the minimum 14×600=8400.
        /// </summary>
        public void RemoveTangMaster(int id)
        {
            this.TangMaster.Remove(id);
            this.RemoveTitleByType(g_emNpcTitleType.TangMaster, id);
            this.RemoveTitleByType(g_emNpcTitleType.Tang, id);
            if (this.TangMaster.Count == 0 && this.TangMasterData[1] > 0 &&
                world.DayCount != this.TangMasterData[0])
            {
                var mr = this.AddModifier("Modifier_Sys_TangZhuDebuff_Old", 1, false,
                    this.TangMasterData[1]);
                if (mr != null)
                {
                    mr.Duration = Mathf.Clamp(world.DayCount - this.TangMasterData[0],
                        14, 84) * 600;
                }

                this.TangMasterData[0] = 0;
                this.TangMasterData[1] = 0;
            }
        }

        /// <summary>
        /// A body part whose def has conditions is selectable only while each named temp value in
        /// the parent's fight driver lies within [Min, Max], and it is never selectable when no
        /// parent driver exists. The no-select flag applies to all NPCs before the base check.
        /// </summary>
        public override bool IsSelectAble
        {
            get
            {
                if (IsPart && FightPartDef.Condtions != null)
                {
                    foreach (var cd in FightPartDef.Condtions)
                    {
                        var drv = this.GetParentFightDriver();
                        if (drv == null)
                        {
                            return false;
                        }
                        float v = drv.GetTempSave(cd.Name);
                        if (v < cd.Min || v > cd.Max)
                        {
                            return false;
                        }
                    }
                }
                if (this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSELECT)) return false;
                return base.IsSelectAble;
            }
        }
        #region Fight
        /// <summary>
        /// A missing parent returns null without caching, so the lookup is tried again on the next
        /// call.
        /// </summary>
        private XiaWorld.ThingStep.NpcFightDriver GetParentFightDriver()
        {
            if (pFightDriver == null)
            {
                Thing p = ThingMgr.Instance.FindThingByID(ParentID);
                if (p == null) { return null; }
                pFightDriver = p.GetStep<XiaWorld.ThingStep.NpcFightDriver>();
            }
            return pFightDriver;
        }

        /// <summary>
        /// Replaces the current member title with one for the new tang. Passing 0 clears membership
        /// and its title.
        /// </summary>
        public void SetJoinedTang(int id)
        {
            if (TangJoined > 0)
            {
                RemoveTitleByType(g_emNpcTitleType.Tang, TangJoined);
            }
            TangJoined = id;
            if (TangJoined > 0)
            {
                AddTitle(null, TangJoined, g_emNpcTitleType.Tang, 4);
            }
        }

        /// <summary>
        /// Drops the member title and tells SchoolMgr to remove the NPC from the tang. TangJoined
        /// keeps its value.
        /// </summary>
        public void LevelTang()
        {
            if (this.TangJoined > 0)
            {
                RemoveTitleByType(g_emNpcTitleType.Tang, this.TangJoined);
                SchoolMgr.Instance.TangRemoveNpc(this.TangJoined, this);
            }
        }

        /// <summary>
        /// A null target and the NPC chosen in KillNpc are always accepted, and a target in the
        /// same camp is rejected. Otherwise TargetMode filters by discipleship: with mode 0, an
        /// enemy disciple is skipped.
        /// </summary>
        public bool CheckEnemyVaild(Npc npc)
        {
            if (npc == null) { return true; }
            if (KillNpc == npc.ID) { return true; }
            if (npc.Camp == Camp) { return false; }
            if (TargetMode == 0 && npc.IsDisciple) { return false; }
            if (TargetMode == 1 && !npc.IsDisciple) { return false; }
            return true;
        }

        /// <summary>
        /// Like ViewHitPos, but falls back to the view's own position instead of the spine.
        /// </summary>
        public override Vector3 ViewPos
        {
            get
            {
                if (this.view != null)
                {
                    if (!string.IsNullOrEmpty(Race.HitBip))
                    {
                        return this.GetBipPosition(Race.HitBip);
                    }
                    return this.view.Pos;
                }
                return Pos;
            }
        }

        public bool IsVistor => HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR);

        public NpcView view { get; private set; }
        /// <summary>
        /// A carrier counts as locked while the NPC it holds is locked. The setter changes only
        /// this NPC's own flag.
        /// </summary>
        public bool LockMove { get { if (NpcInHand != null && NpcInHand.LockMove) return true; return m_bLockMove; } set { m_bLockMove = value; } }
        /// <summary>
        /// Also true before InitNpc, because a missing PropertyMgr or BodyData counts as dead.
        /// </summary>
        public override bool IsDeath => InTomb || IsCorpse || PropertyMgr == null || PropertyMgr.BodyData == null || PropertyMgr.BodyData.Dead;

        /// <summary>
        /// The room comes from the bed, not from where the NPC stands. It is null without a valid
        /// bed.
        /// </summary>
        public AreaRoom MyRoom
        {
            get
            {
                if (MyBed != null && MyBed.IsValid)
                    return MyBed.AtRoom;
                return null;
            }
        }
        #endregion

        #region Other
        /// <summary>
        /// The item is taken off the map with PickUp, and only its ID is kept, for DropAllAwardItem
        /// to resolve later.
        /// </summary>
        public void AddAwardItem(ItemThing item)
        {
            if (AwardItems == null) { AwardItems = new List<int>(); }
            item.PickUp();
            AwardItems.Add(item.ID);
        }
        public void AddGrabJoiner(GrabJoiner joiner)
        {
            if (GrabJoiners == null) { GrabJoiners = new List<GrabJoiner>(); }
            GrabJoiners.Add(joiner);
        }
        /// <summary>
        /// A living NPC on the ground drops its kept items at its grid and the method returns true.
        /// Otherwise the items are deleted and it returns false. The list is empty afterwards in
        /// both cases.
        /// </summary>
        public bool DropAllAwardItem()
        {
            if (AwardItems == null || AwardItems.Count == 0) { return false; }
            if (AtG && IsDeath == false)
            {
                foreach (var n in AwardItems)
                {
                    map.DropItem(ThingMgr.Instance.FindThingByID(n) as ItemThing,
                        Key, true, true, true, true, 0.0f, false);
                }
                AwardItems.Clear();
                return true;
            }
            else
            {
                foreach (var n in AwardItems)
                {
                    var it = ThingMgr.Instance.FindThingByID(n);
                    ThingMgr.Instance.RemoveThing(it, false, false);
                }
            }
            AwardItems.Clear();
            return false;
        }
        /// <summary>
        /// Runs only for a living NPC on the ground. The list is cleared after use, so a second
        /// call does nothing.
        /// </summary>
        public void DropGrabJoiner()
        {
            if (GrabJoiners == null || GrabJoiners.Count == 0) { return; }
            if (AtG == false) { return; }
            if (IsDeath == true) { return; }
            foreach (var n in GrabJoiners)
            {
                map.GrabJoiner(this, "Human", n.count, n.level, n.fb);
            }
            GrabJoiners.Clear();
        }
        /// <summary>
        /// Bosses, NPCs with a broken neck, and hits within 5 seconds of the last reaction get no
        /// reaction. Otherwise a short JobIdle is started as a child of the current job, and the
        /// throttle time is updated.
        /// </summary>
        public void BeHit()
        {
            if (Race.RaceType == g_emNpcRaceType.Boss || this.world.TolSecond - LastBeHit < 5 || HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck)) { return; }
            JobBase job = JobMgr.Instance.CreateJob("JobIdle", null, 0.2f, "Bat", TFMgr.Get("被击"));
            job.DontDrop = true;
            JobEngine.BeginChildJob(job);
            LastBeHit = (this as Npc).world.TolSecond;
        }

        /// <summary>
        /// Only marks the NPC with flag value 1. OnStep performs the defection later, during sleep
        /// hours, with a small chance each step.
        /// </summary>
        public void GoingDefection()
        {
            if (HasSpecialFlag(g_emNpcSpecailFlag.WaitDefection) == false)
            {
                SetSpecialFlag(g_emNpcSpecailFlag.WaitDefection, 1);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing if the NPC is already flying or cannot fly. Otherwise it plays one of the
        /// random fly-enter animations, adds the flying modifier and spreads the state to intact
        /// body parts. A path-following toil is told to re-read its path flags, because flying
        /// changes which grids can be crossed.
        /// </summary>
        public void EnterFlying()
        {
            if (IsFlying || !CanFly)
            {
                return;
            }
            PlayAnimation("FlyEnter" + World.RandomRange(1, 3));

            if (view != null) { view.EnterFly(); }
            PropertyMgr.AddModifier("SysFlyingModifier");
            IsFlying = true;
            if (FightParts != null)
            {
                foreach (var pair in FightParts)
                {
                    if (pair.Value == null || pair.Value.St != 0) { continue; }
                    Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                    if (part != null)
                    {
                        part.EnterFlying();
                    }
                }
            }

            var pbase = this.JobEngine.CurJob != null ? this.JobEngine.CurJob.GetCurToil() : null;
            if (pbase != null && pbase is ToilGoto)
            {
                (pbase as ToilGoto).FindPathFlag();
            }
        }
        /// <summary>
        /// NPCs held up by the fly-away flag stay airborne. If the NPC lands on a blocked grid, it
        /// is moved to a walkable grid within 10 when one is found.
        /// </summary>
        public void LeaveFlying()
        {
            if (!IsFlying || HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY))
            {
                return;
            }



            PlayAnimation("Run");
            if (view != null) { view.LeaveFly(); }
            PropertyMgr.RemoveModifier("SysFlyingModifier");
            IsFlying = false;

            if (!map.CheckGridWalkAble(Key, false))
            {
                int w = map.GetWalkableAround(Key, 10);
                if (w > 0)
                    SetPostion(w);
            }
            if (FightParts != null)
            {
                foreach (var pair in FightParts)
                {
                    if (pair.Value == null || pair.Value.St != 0) { continue; }
                    Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                    if (part != null)
                    {
                        part.LeaveFlying();
                    }
                }
            }
        }
        #region Things

        /// <summary>
        /// Also false while a magic flag is set, which makes AddHealthState and OnStep treat
        /// casting as losing the ability to act.
        /// </summary>
        public bool CanDoAction
        {
            get
            {
                return IsValid && Hide == false && AtG &&
                    HealthState == g_emNpcHealthState.Normal && IsDeath == false
                    && !HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING);
            }
        }
        /// <summary>
        /// Differs from CanDoAction by allowing the Demon health state and ignoring the magic flag,
        /// so a demonized NPC still animates.
        /// </summary>
        public bool CanDoAni
        {
            get
            {
                return IsValid && Hide == false && AtG &&
                    (HealthState == g_emNpcHealthState.Normal || HealthState == g_emNpcHealthState.Demon) && IsDeath == false;
            }
        }

        /// <summary>
        /// Needs a disciple on the ground that can act, whose work is not broken, of the Wisdom,
        /// Boss or Animal race type, and with no no-magic flag.
        /// </summary>
        public bool CanDoMagic()
        {
            return AtG == true &&
                    IsDisciple == true &&
                    HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken) == false &&
                    CanDoAction == true &&
                    (Race.RaceType == g_emNpcRaceType.Wisdom ||
                    Race.RaceType == g_emNpcRaceType.Boss ||
                    Race.RaceType == g_emNpcRaceType.Animal)
                    && CheckSpecialFlag(g_emNpcSpecailFlag.FLAG_NOMAGIC) == 0;
        }
        private float addling;
        public g_emNpcSex Sex
        {
            get
            {
                return PropertyMgr.Sex;
            }
        }
        public float Age
        {
            get
            {
                return PropertyMgr.Age;
            }
        }
        public RaceDef Race
        {
            get
            {
                return PropertyMgr.racedef;
            }
        }
        /// <summary>
        /// Returns the view to its pool with PickUp before destroying its GameObject, and removes
        /// the minimap marker.
        /// </summary>
        public override void OnClearDraw()
        {
            if (view != null)
            {
                view.PickUp();
                GameObject.Destroy(view.gameObject);
            }
            if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
            {
                Wnd_GameMain.Instance.MiniMap.RemoveNpc(ID);
            }
            view = null;
        }
        public string Name
        {
            get
            {
                return GetName();
            }
        }
        public float HealthValue
        {
            get
            {
                // A dead NPC reports 0 without touching BodyData, which may be missing.
                if (IsDeath) { return 0; }
                return PropertyMgr.BodyData.HealthValue;
            }
        }
        #endregion
        #endregion

        #region Data
        /// <summary>
        /// A corpse has a fixed 100 HP. Before PropertyMgr exists, the base Thing value is used.
        /// </summary>
        public override float MaxHp
        {
            get
            {
                if (IsCorpse) { return 100f; }
                if (PropertyMgr == null) { return base.MaxHp; }
                return PropertyMgr.GetProperty("MaxHp", false, false);
            }
        }

        /// <summary>
        /// Elites read their own base Ling property first. Disciples and races with HasLing use the
        /// NPC Ling property, and other NPCs use the thing def's LingMax.
        /// </summary>
        public override float MaxLing
        {
            get
            {
                if (IsEliteEnemy)
                {
                    return PropertyMgr.GetProperty("YaoShou_BaseLing", false, false);
                }
                if (IsDisciple || Race.HasLing > 0)
                {
                    return PropertyMgr.GetProperty("NpcLingMaxValue", false, false);
                }
                return def.LingMax;
            }
        }

        public float MaxAge
        {
            get
            {
                return PropertyMgr.GetProperty("MaxAge", false, false);
            }
        }

        /// <summary>
        /// With checksame, an unchanged rank does nothing. The school counters are updated only for
        /// counted NPCs (the player's own, not visitors, work not broken), and counted is evaluated
        /// before Rank changes. Moving to a rank other than Disciple or Worker takes this NPC back
        /// out of those counters, unless a visitor flag or the vistor argument says otherwise.
        /// </summary>
        public void ChangeRank(g_emNpcRank rank, bool changerank = true, bool vistor = false, bool checksame = true)
        {
            if (checksame && Rank == rank) { return; }
            bool counted = IsPlayerThing && !IsVistor && !HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken);
            if (rank == g_emNpcRank.Disciple)
            {
                PropertyMgr.RemoveFeature("Sys_Worker");
                PropertyMgr.AddFeature("Sys_Disciple");
                PropertyMgr.RemoveModifier("NegativeTime", false);
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.RemoveMsg(29, this);
                    MsgMgr.Instance.RemoveMsg(30, this);
                    MsgMgr.Instance.RemoveMsg(31, this);
                    MsgMgr.Instance.RemoveMsg(32, this);
                    MsgMgr.Instance.RemoveMsg(16, this);
                }
                else
                {
                    MessageMgr.Instance.RemoveMessage(26, new List<Thing>() { this });
                }
                // A new disciple's practice need is raised to at least Physique×50. With Physique
                // 5 and a current value of 120, it gains 130 and reaches 250.
                float practiceNeed = PropertyMgr.Physique * 50f;
                if (Needs != null)
                {
                    float cur = Needs.GetNeedValue(g_emNeedType.Practice);
                    if (cur < practiceNeed)
                    {
                        Needs.AddNeedValue(g_emNeedType.Practice, practiceNeed - cur);
                    }
                }
                if (counted)
                {
                    if (Rank == g_emNpcRank.Worker)
                    {
                        SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, -1);
                    }
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDisciple, 1);
                }
            }
            else if (rank == g_emNpcRank.Worker)
            {
                PropertyMgr.RemoveFeature("Sys_Disciple");
                PropertyMgr.AddFeature("Sys_Worker");
                if (counted)
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, 1);
                }
            }
            else if (IsPlayerThing && !IsVistor && !vistor)
            {
                if (Rank == g_emNpcRank.Disciple)
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDisciple, -1);
                }
                if (Rank == g_emNpcRank.Worker)
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, -1);
                }
            }
            // Rank is set before InitBehaviour because the behaviour set depends on the rank.
            Rank = rank;
            InitBehaviour();
            if (IsPlayerThing)
            {
                map.ApplyGlobleModifier(this);
                NpcMgr.Instance.CheckWorkFree();
            }
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        /// <summary>
        /// Empty text is ignored. At DayHour 13.5 on DayCount 4, the timestamp shows day 5 at
        /// 13:30. When the MemoryBubble setting is on, a bubble with markup removed stays up for
        /// ceil(3 + length/10) seconds, so 25 characters show for 6 seconds.
        /// </summary>
        public void AddMemery(string txt, int about = 0)
        {
            if (string.IsNullOrEmpty(txt)) { return; }
            if (MemeriesList.Count == 100)
            {
                MemeriesList.RemoveAt(0);
            }
            int hour = Mathf.FloorToInt(world.DayHour);
            int minute = (int)((world.DayHour - hour) * 60f);
            string time = string.Format(TFMgr.Get("{0}天 {1:D2}:{2:D2}"), world.DayCount + 1, hour, minute);
            MemeriesList.Add(new NpcMemery { Txt = txt, About = about, TimeDesc = time });
            if (GlobleDataMgr.Instance.GetInt("MemoryBubble", 1) > 0)
            {
                txt = GameUlt.RemoveHtmlAndUBBTag(txt, 0);
                double showTime = Math.Ceiling(3f + txt.Length / 10f);
                Wnd_DialogboxWindow.Get(txt, this, (float)showTime, 0f, 0.5f);
            }
        }

        public NpcMemery GetRandomMemery()
        {
            // Returns null when there are no memories.
            if (MemeriesList.Count == 0) { return null; }
            return MemeriesList[World.RandomRange(0, MemeriesList.Count)];
        }

        /// <summary>
        /// Leaving the old bed also leaves its room's owner list. If the NPC is inside that bed,
        /// its job is interrupted so it does not keep using the old bed. During the tutorial, task
        /// 2 is finished once every active Wisdom NPC of the player has a bed.
        /// </summary>
        public void SetBed(BuildingThing bed)
        {
            if (MyBed == bed) { return; }
            if (MyBed != null)
            {
                if (MyBed.AtRoom != null)
                {
                    MyBed.AtRoom.RemoveOwner(this);
                }
                MyBed.RemoveOwner(this);
                if (InBuilding == MyBed)
                {
                    JobEngine.InterruptJob("ChangeBed", false);
                }
            }
            MyBed = bed;
            if (MyBed != null)
            {
                MyBed.AddOwner(this);
                if (MyBed.AtRoom != null)
                {
                    MyBed.AtRoom.AddOwner(this);
                }
                if (world.NewBee)
                {
                    bool allHaveBed = true;
                    foreach (var npc in world.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
                    {
                        if (npc.MyBed == null)
                        {
                            allHaveBed = false;
                            break;
                        }
                    }
                    if (allHaveBed)
                    {
                        TeachMgr.Instance.FinishTask(2);
                    }
                }
            }
        }

        /// <summary>
        /// Same owner bookkeeping as SetBed, for the practice place, with no room or tutorial
        /// handling.
        /// </summary>
        public void SetPracticePlace(BuildingThing bed)
        {
            if (MyPractice == bed) { return; }
            if (MyPractice != null)
            {
                MyPractice.RemoveOwner(this);
            }
            MyPractice = bed;
            if (MyPractice != null)
            {
                MyPractice.AddOwner(this);
            }
        }

        /// <summary>
        /// Writes facing, building and equipment first, then returns early for corpses, so a corpse
        /// keeps no hand contents, bed, practice place, needs or fun. NPCs in a tomb also skip
        /// equipment, needs and fun.
        /// </summary>
        protected override void OnGetSaveData(SL_Thing rs)
        {
            rs.Npc = new SL_Npc();
            if (view != null) { rs.Npc.Ang = view.targetdir; }
            if (InBuilding != null) { rs.Npc.InBuilding = InBuilding.ID; }
            if (!InTomb) { Equip.GetSaveData(rs.Npc); }
            if (IsCorpse) { return; }
            if (ItemInHand != null) { rs.Npc.ItemInHand = ItemInHand.ID; }
            if (NpcInHand != null) { rs.Npc.NpcInHand = NpcInHand.ID; }
            if (MyBed != null) { rs.Npc.Bed = MyBed.ID; }
            if (MyPractice != null) { rs.Npc.Practice = MyPractice.ID; }
            if (!InTomb && Needs != null) { Needs.GetSaveData(rs.Npc); }
            if (!InTomb && Fun != null) { Fun.GetSaveData(rs.Npc); }
        }

        protected override void OnLoadSaveData(SL_Thing rs)
        {
        }

        /// <summary>
        /// Arrays or lists missing from the loaded data are replaced before InitNpc rebuilds the
        /// runtime objects through its loading path. Disciples with TargetMode 0 in saves whose
        /// LoadVersion is positive and at most 0.9506 are switched to mode 2.
        /// </summary>
        protected override void OnAfterLoad0(SL_Thing data)
        {
            base.OnAfterLoad0(data);
            if (TangMaster == null) { TangMaster = new List<int>(); }
            if (TangMasterData == null) { TangMasterData = new int[2]; }
            if (MasterData == null) { MasterData = new int[2]; }
            RaceDef racedef = NpcMgr.Instance.GetRaceDef(RaceDefName);
            InitNpc(racedef, false, false, false, g_emNpcSex.None);
            float version = GameWatch.Instance.LoadVersion;
            if (version > 0f && version <= 0.9506f && TargetMode == 0 && IsDisciple)
            {
                TargetMode = 2;
            }
        }

        /// <summary>
        /// Called after all things exist, so stored IDs can be turned into references. Hand
        /// contents go through PickItem and PickNpc to restore flags and view, while bed and
        /// practice place are assigned directly without re-adding ownership.
        /// </summary>
        protected override void OnAfterLoad(SL_Thing data)
        {
            checkFabaoCount = true;
            if (!IsCorpse)
            {
                if (data.Npc.ItemInHand > 0)
                {
                    PickItem(ThingMgr.Instance.FindThingByID(data.Npc.ItemInHand) as ItemThing, false);
                }
                if (data.Npc.NpcInHand > 0)
                {
                    PickNpc(ThingMgr.Instance.FindThingByID(data.Npc.NpcInHand) as Npc);
                }
                if (data.Npc.Bed > 0)
                {
                    MyBed = ThingMgr.Instance.FindThingByID(data.Npc.Bed) as BuildingThing;
                }
                if (data.Npc.Practice > 0)
                {
                    MyPractice = ThingMgr.Instance.FindThingByID(data.Npc.Practice) as BuildingThing;
                }
                if (!InTomb)
                {
                    Needs.AfterLoad(data.Npc);
                    Fun.AfterLoad(data.Npc);
                }
                // Saves whose LoadVersion is positive and at most 0.9481 get a TargetMode derived
                // from discipleship. This runs after OnAfterLoad0's own adjustment and overrides
                // it.
                if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion <= 0.9481)
                {
                    TargetMode = IsDisciple ? 1 : 0;
                }
            }
            if (data.Npc.InBuilding > 0)
            {
                InBuilding = ThingMgr.Instance.FindThingByID(data.Npc.InBuilding) as BuildingThing;
            }
            if (!InTomb)
            {
                Equip.AfterLoad(data.Npc);
            }
            // Only NPCs on the ground get a view. The view is then forced into flying pose and
            // facing, and the death animation is shown at its end frame.
            if (AtG)
            {
                Draw();
                if (IsFlying)
                {
                    view.EnterFly();
                }
                view.Face2Pos(data.Npc.Ang, true);
                if (IsDeath)
                {
                    PlayAnimation("Die", false, 1f);
                }
            }
            // In saves whose LoadVersion is positive and at most 0.9486, an NPC flagged as
            // exploring that PlacesMgr no longer tracks is brought back onto the map. Otherwise a
            // tracked explorer is hidden again.
            if (HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
            {
                if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion <= 0.9486 && !PlacesMgr.Instance.CheckNpcExplore(this))
                {
                    Hide = false;
                    RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE);
                    SetPostion(Key, true, true, true);
                    if (view != null)
                    {
                        view.fogunit.enabled = false;
                    }
                }
                else if (PlacesMgr.Instance.CheckNpcExplore(this))
                {
                    EnterMapExplore();
                }
            }
            if (HealthState == g_emNpcHealthState.Normal)
            {
                MsgMgr.Instance.RemoveMsgByType("Zhuangtai", this);
            }
            if (IsPart)
            {
                // Restores the non-saved part def from the parent's race, using the part name kept
                // in the description.
                Npc parent = ThingMgr.Instance.FindThingByID(ParentID) as Npc;
                FightPartDef = parent.Race.GetPart(GetDesc());
            }
            OnAfterLoad_Follow();
            if (!IsDisciple)
            {
                CloseEatP = false;
            }
        }
        #endregion

        #region Equip
        /// <summary>
        /// An item with the Tool label goes into the slot already holding the same def, if one
        /// exists. Otherwise the first empty tool slot is returned, or None when all are full.
        /// </summary>
        private g_emEquipType GetToolEquipCell(ItemThing item)
        {
            g_emEquipType empty = g_emEquipType.None;
            for (g_emEquipType cell = g_emEquipType.Tool1; cell < g_emEquipType._ToolEnd; cell++)
            {
                ItemThing equiped = Equip.GetEquip(cell);
                if (equiped != null && equiped.def == item.def && item.def.Item.Lable == g_emItemLable.Tool)
                {
                    return cell;
                }
                if (empty == g_emEquipType.None && equiped == null)
                {
                    empty = cell;
                }
            }
            return empty;
        }

        /// <summary>
        /// Returns the first free charm slot, or None when all are taken.
        /// </summary>
        private g_emEquipType GetFuEquipCell(ItemThing item)
        {
            for (g_emEquipType cell = g_emEquipType.Fu1; cell < g_emEquipType._FuEnd; cell++)
            {
                if (Equip.GetEquip(cell) == null)
                {
                    return cell;
                }
            }
            return g_emEquipType.None;
        }

        /// <summary>
        /// Weapons, clothes, hats and trousers map to their single slots. Esoterica and unknown
        /// labels use the tool rules.
        /// </summary>
        public g_emEquipType CheckEquipCell(ItemThing item)
        {
            if (item == null || Equip == null) { return g_emEquipType.None; }
            g_emEquipType cell = g_emEquipType.None;
            switch (item.def.Item.Lable)
            {
                case g_emItemLable.Weapon:
                    cell = g_emEquipType.Weapon;
                    break;
                case g_emItemLable.Clothes:
                    cell = g_emEquipType.Clothes;
                    break;
                case g_emItemLable.FightFabao:
                    {
                        cell = g_emEquipType.AtkFabao;
                        // Only the first NpcFight_FabaoNum entries of the slot list are tried.
                        // With a value of 2, a third slot is ignored even if empty. If no allowed
                        // slot is free, the default AtkFabao slot is returned and the existing
                        // item there is replaced.
                        float maxNum = GetProperty("NpcFight_FabaoNum");
                        int n = 0;
                        foreach (var t in AtkFabaoEquipTypes)
                        {
                            n++;
                            if (n > maxNum) { break; }
                            if (GetEquip(t) == null)
                            {
                                cell = t;
                                break;
                            }
                        }
                    }
                    break;
                case g_emItemLable.Hat:
                    cell = g_emEquipType.Hat;
                    break;
                case g_emItemLable.Trousers:
                    cell = g_emEquipType.Trousers;
                    break;
                case g_emItemLable.Esoterica:
                    cell = GetToolEquipCell(item);
                    break;
                case g_emItemLable.Spell:
                    cell = GetFuEquipCell(item);
                    break;
                default:
                    cell = GetToolEquipCell(item);
                    break;
            }
            return cell;
        }

        /// <summary>
        /// The sex used for animation. The opposite-sex flags flip it, so a female NPC with the
        /// female flag animates as male, and a male NPC with the male flag animates as female.
        /// </summary>
        public g_emNpcSex GetLogicSex()
        {
            bool female;
            if (Sex == g_emNpcSex.Female)
            {
                female = !HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_F);
            }
            else
            {
                female = HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_M);
            }
            return female ? g_emNpcSex.Female : g_emNpcSex.Male;
        }

        /// <summary>
        /// The item is put into the bag first if it is not already there. Equipping fails only for
        /// a null item, missing Equip, or no suitable slot.
        /// </summary>
        public bool EquipItem(ItemThing item, g_emEquipType type = g_emEquipType.None)
        {
            if (item == null || Equip == null) { return false; }
            if (!Bag.ItemInBag(item))
            {
                Bag.AddItem(item);
            }
            if (type == g_emEquipType.None)
            {
                type = CheckEquipCell(item);
            }
            if (type == g_emEquipType.None) { return false; }
            Equip.EquipItem(item, type, false);
            return true;
        }

        public ItemThing GetFirstAtkFabao()
        {
            foreach (var t in AtkFabaoEquipTypes)
            {
                var it = GetEquip(t);
                if (it != null) { return it; }
            }
            return null;
        }

        public bool HasAtkFabao()
        {
            return Equip != null && Equip.AtkFabaoCount > 0;
        }

        public ItemThing GetEquip(g_emEquipType type)
        {
            if (Equip == null) { return null; }
            return Equip.GetEquip(type);
        }
        #endregion

        #region Title
        /// <summary>
        /// A title ID that no longer matches any entry is reset to 0, so callers see no title.
        /// </summary>
        public NpcTitle GetCurTitle()
        {
            if (CurTitlte == 0) { return null; }
            var title = Titles.Find(t => t.Id == CurTitlte);
            if (title == null)
            {
                CurTitlte = 0;
            }
            return title;
        }

        public void SetTitle(int id)
        {
            CurTitlte = id;
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        /// <summary>
        /// With removetype, all titles of that type are dropped first. A named title that already
        /// exists with the same type returns 0 without adding. Titles with no name are never
        /// checked for duplicates. The first title added to an NPC without a current title becomes
        /// the shown title.
        /// </summary>
        public int AddTitle(string name, int p = 0, g_emNpcTitleType tp = g_emNpcTitleType.Normal, int l = 4, string desc = null, bool removetype = false)
        {
            if (removetype)
            {
                RemoveTitleByType(tp);
            }
            if (!string.IsNullOrEmpty(name) && Titles.Find(t => t.title == name && t.type == tp) != null)
            {
                return 0;
            }
            TitleMID++;
            Titles.Add(new NpcTitle { title = name, type = tp, Id = TitleMID, param = p, level = l, desc = desc });
            if (CurTitlte == 0)
            {
                SetTitle(TitleMID);
            }
            return TitleMID;
        }

        public void RemoveTitleByType(g_emNpcTitleType type, int? param = null)
        {
            // With no param, every title of the type goes. With one, only titles whose param
            // matches.
            Titles.RemoveAll(t => t.type == type && (!param.HasValue || t.param == param.Value));
        }

        public void RemoveTitleByName(string name)
        {
            if (string.IsNullOrEmpty(name)) { return; }
            Titles.RemoveAll(t => t.title == name);
        }

        public void RemoveTitleByID(int id)
        {
            Titles.RemoveAll(t => t.Id == id);
        }
        #endregion

        #region Init
        /// <summary>
        /// For a new NPC (not loading), this creates PropertyMgr, JobEngine, Bag and FightBody.
        /// When loading, those came from the save and are re-attached instead. Equip and the
        /// feeling tracker are rebuilt in both cases. oncreate postpones InitNpcReal, justfight
        /// skips the fun list, and random rolls age, sex and name, forcing male for single-gender
        /// races.
        /// </summary>
        public void InitNpc(RaceDef racedef, bool oncreate = false, bool justfight = false, bool random = false, g_emNpcSex sex = g_emNpcSex.None)
        {
            if (Titles == null) { Titles = new List<NpcTitle>(); }
            RaceDefName = racedef.Name;
            HealthState = g_emNpcHealthState.Normal;
            m_cFeeling = new NpcFeeling(this);
            bool loading = WorldMgr.Instance.IsLoading;
            if (!loading)
            {
                PropertyMgr = new NpcPropertyMgr(this, racedef);
                JobEngine = new JobNpcEngine(this);
                Bag = new ThingsBag(this, 0);
            }
            else
            {
                PropertyMgr.AfterLoad(this, racedef);
            }
            Equip = new NpcEquipData();
            Equip.Init(this);
            if (!loading)
            {
                FightBody = new XiaWorld.Fight.FightBody();
                FightBody.Init(this, g_emFightBodyType.Npc);
                FightBody.SetCamp(Camp, false);
                FightBody.SetWarningRange(IsZombie ? 8f : racedef.WarningRange);
            }
            else if (FightBody != null)
            {
                FightBody.Init(this, g_emFightBodyType.Npc);
                FightBody.SetWarningRange(IsZombie ? 8f : racedef.WarningRange);
            }
            // Fight parts are created once per NPC. Each is its own NPC using the BodyPart race,
            // linked back through its ID and a part step, given the part's Ling maximum, and
            // filled to full Ling.
            if (Race.FightParts != null && FightParts == null)
            {
                FightParts = new Dictionary<string, FightPartData>();
                foreach (var rp in Race.FightParts)
                {
                    Npc part = ThingMgr.Instance.AddEmptyNpcThing(string.IsNullOrEmpty(rp.ThingName) ? "BodyPart" : rp.ThingName);
                    part.InitNpc(NpcMgr.Instance.GetRaceDef("BodyPart"), true, true, false, g_emNpcSex.None);
                    FightParts.Add(rp.Name, new FightPartData { ID = part.ID, St = 0 });
                    part.InitFightPart(this, rp.Name);
                    part.SetName(rp.DisplayName);
                    part.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC, 1);
                    part.AddStep(new XiaWorld.ThingStep.NpcFightPartStep { PID = ID, L = rp.Local, N = rp.Name });
                    part.PropertyMgr.ModifierProperty("NpcLingMaxValue", 0, 0, rp.Ling);
                    if (!string.IsNullOrEmpty(rp.Modifier))
                    {
                        part.AddModifier(rp.Modifier);
                    }
                    if (!string.IsNullOrEmpty(rp.FightModifier))
                    {
                        part.AddModifier(rp.FightModifier, GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient);
                    }
                    part.AddLing(part.MaxLing);
                }
            }
            if (!justfight)
            {
                InitFun();
            }
            InitNeeds();
            if (!oncreate)
            {
                InitNpcReal();
            }
            if (random)
            {
                PropertyMgr.RandomAgeSexAndName(Race.HasGenders > 0 ? sex : g_emNpcSex.Male, true);
            }
            if (loading)
            {
                JobEngine.AfterLoad();
            }
            else if (!string.IsNullOrEmpty(def.BindModifier))
            {
                AddModifier(def.BindModifier);
            }
        }

        /// <summary>
        /// Builds behaviours. For NPCs that are not being loaded, it also fills HP, may give an NPC
        /// disciple outside the player a random title with a chance based on its skill level, and
        /// adds race modifiers, with the fight modifier scaled by the current difficulty.
        /// </summary>
        public void InitNpcReal()
        {
            InitBehaviour();
            if (!WorldMgr.Instance.IsLoading)
            {
                Hp = MaxHp;
                if (!IsPlayerThing && IsDisciple && !bDaNeng &&
                    World.RandomRate(GameDefine.NpcLevel2TitleRate[(int)PropertyMgr.Practice.GongStateLevel]))
                {
                    AddTitle(NpcMgr.Instance.RandomTitle(this, -1));
                }
                if (!string.IsNullOrEmpty(Race.Modifier))
                {
                    AddModifier(Race.Modifier);
                }
                if (!string.IsNullOrEmpty(Race.FightModifier))
                {
                    AddModifier(Race.FightModifier, GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient);
                }
            }
            if (view != null)
            {
                view.UpdateData();
            }
        }

        /// <summary>
        /// Adds every fun def with no sex requirement or one matching this NPC's sex.
        /// </summary>
        private void InitFun()
        {
            Fun = new NpcFun(this);
            foreach (var pair in FunDefine.Instance.FunDefs)
            {
                if (pair.Value.SexNeed != g_emNpcSex.None && pair.Value.SexNeed != Sex) { continue; }
                Fun.AddFun(pair.Key);
            }
        }

        /// <summary>
        /// Wisdom races get the full set of seven needs, and every other race gets only animal food
        /// and rest needs.
        /// </summary>
        private void InitNeeds()
        {
            Needs = new NpcNeeds(this);
            if (Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                Needs.AddNeed(new FoodNeed(this));
                Needs.AddNeed(new WaterNeed(this));
                Needs.AddNeed(new RestNeed(this));
                Needs.AddNeed(new FunNeed(this));
                Needs.AddNeed(new DemonNeed(this));
                Needs.AddNeed(new MindStateNeed(this));
                Needs.AddNeed(new PracticeNeed(this));
            }
            else
            {
                Needs.AddNeed(new AnimalFoodNeed(this));
                Needs.AddNeed(new AnimalRestNeed(this));
            }
        }
        #endregion

        #region Battle
        /// <summary>
        /// Starts or ends fighting on each intact body part. Broken parts are left alone.
        /// </summary>
        public void SetFightPartsFightState(bool b)
        {
            if (FightParts == null) { return; }
            foreach (var pair in FightParts)
            {
                if (pair.Value == null || pair.Value.St != 0) { continue; }
                Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                if (part == null) { continue; }
                if (b)
                {
                    part.FightBody.FightBegin(false);
                }
                else
                {
                    part.FightBody.FightEnd();
                }
            }
        }

        /// <summary>
        /// Only NPCs that are Normal or Demon respond. KillNpc is set only when kill is requested
        /// against an attacker that cannot act, which lets CheckEnemyVaild accept that target. With
        /// checkold, a living, valid current target is kept. A fight job starts only for a root NPC
        /// not already fighting or fleeing, and an attacker gets at least 30 seconds of attack
        /// time.
        /// </summary>
        public void FightWith(Thing from, bool kill = false, bool checkold = false)
        {
            if (FightBody == null) { return; }
            if (HealthState != g_emNpcHealthState.Normal && HealthState != g_emNpcHealthState.Demon) { return; }
            if (from != null && from.ThingType == g_emThingType.Npc && !(from as Npc).CanDoAction && kill)
            {
                KillNpc = from.ID;
            }
            else
            {
                KillNpc = 0;
            }
            var target = FightBody.Target;
            if (!checkold || target == null || target.IsDeath || !target.IsValid)
            {
                FightBody.SetTarget(from);
            }
            if (!IsPart && !FightBody.IsFighting && FightBody.RunAway <= 0f)
            {
                if (FightBody.IsAttacker)
                {
                    FightBody.AttackTime = Mathf.Max(30f, FightBody.AttackTime);
                }
                JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobFight", null));
            }
        }

        /// <summary>
        /// Starts a fight job if the NPC is not already fighting, so the cast skill gets a job to
        /// run it.
        /// </summary>
        public void CastSkill(string skill, Thing who = null, int key = 0)
        {
            FightBody.CastSkill(skill, who, key);
            if (!FightBody.IsFighting)
            {
                JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobFight", null));
            }
        }

        /// <summary>
        /// Converts damage into Ling cost: cost = v × resist / rate, where resist is 1 minus the
        /// element resistance. For example, v=100, resist 0.8 and rate 2 give a cost of 40. With 50
        /// Ling, 40 is taken and the shield holds. With 30 Ling, all 30 is taken and the shield
        /// breaks, and random body damage follows only when bodydamage is set. No remaining damage
        /// is carried further.
        /// </summary>
        public bool ReduceLingDamage(float v, g_emElementKind element = g_emElementKind.None, bool bodydamage = false, string desc = null, Npc from = null)
        {
            bool broken = true;
            float resist = 1f;
            switch (element)
            {
                case g_emElementKind.Jin:
                    resist -= GetProperty("NpcFight_ShieldResistanceToJin");
                    break;
                case g_emElementKind.Mu:
                    resist -= GetProperty("NpcFight_ShieldResistanceToMu");
                    break;
                case g_emElementKind.Shui:
                    resist -= GetProperty("NpcFight_ShieldResistanceToShui");
                    break;
                case g_emElementKind.Huo:
                    resist -= GetProperty("NpcFight_ShieldResistanceToHuo");
                    break;
                case g_emElementKind.Tu:
                    resist -= GetProperty("NpcFight_ShieldResistanceToTu");
                    break;
            }
            // Conversion rate = base × (1 + percentage bonus) + flat equipment bonus, so a higher
            // rate makes each point of Ling absorb more damage.
            float rate = GetProperty("NpcFight_ShieldConversionRate") * (1f + GetProperty("NpcFight_ShieldConversionRateAddP")) + GetProperty("NpcFight_ShieldConversionEquipAdd");
            float cost = v * resist / rate;
            if (cost < LingV)
            {
                AddLing(-cost);
                broken = false;
            }
            else
            {
                AddLing(-LingV);
            }
            if (broken && bodydamage)
            {
                GameDefine.RandomDamage(this, FightMgr.Instance.GetFightDamages_Skill(), 1f, desc, true, 1f);
                GameDefine.RandomDamage(this, FightMgr.Instance.GetFightDamages_Element(element), 1f, desc, true, 1f);
            }
            // A positive amount raises the hit event and a hit reaction. Zero or a negative amount
            // raises the will-be-hit event instead.
            if (v > 0f)
            {
                BeHit();
                EventMgr.Instance.EventTrigger(g_emEvent.FightBodyBeHit, this, new object[] { broken, null, from });
            }
            else
            {
                EventMgr.Instance.EventTrigger(g_emEvent.WillFightBodyBeHit, this, new object[] { broken, null, from });
            }
            return broken;
        }

        /// <summary>
        /// The root part hands the whole hit to its parent. A disciple hitting a non-disciple
        /// living target it has chosen gets a 0.02 practice penalty. The shield works only above 1
        /// Ling.
        /// </summary>
        public override bool ReduceDamage(float v, Npc from = null, g_emElementKind element = g_emElementKind.None, g_emDamageSource source = g_emDamageSource.None, Vector3? hitpos = null)
        {
            if (IsRootPart)
            {
                Thing parent = ThingMgr.Instance.FindThingByID(ParentID);
                return parent.ReduceDamage(v, from, element, source, hitpos);
            }
            if (!IsPuppet && !IsZombie && from != null && from.IsDisciple && !IsDisciple && from.FightBody.Target == this)
            {
                from.PropertyMgr.Practice.AddPenalty(0.02f);
            }
            bool broken = true;
            float left = v;
            if (LingV > 1f)
            {
                float resist = 1f;
                switch (element)
                {
                    case g_emElementKind.Jin:
                        resist -= GetProperty("NpcFight_ShieldResistanceToJin");
                        break;
                    case g_emElementKind.Mu:
                        resist -= GetProperty("NpcFight_ShieldResistanceToMu");
                        break;
                    case g_emElementKind.Shui:
                        resist -= GetProperty("NpcFight_ShieldResistanceToShui");
                        break;
                    case g_emElementKind.Huo:
                        resist -= GetProperty("NpcFight_ShieldResistanceToHuo");
                        break;
                    case g_emElementKind.Tu:
                        resist -= GetProperty("NpcFight_ShieldResistanceToTu");
                        break;
                }
                float rate = GetProperty("NpcFight_ShieldConversionRate") * (1f + GetProperty("NpcFight_ShieldConversionRateAddP")) + GetProperty("NpcFight_ShieldConversionEquipAdd");
                float cost = v * resist / rate;
                if (cost < LingV)
                {
                    AddLing(-cost);
                    left = 0f;
                    broken = false;
                }
                else
                {
                    // When the shield breaks, the remainder is reduced by the Ling burned times
                    // the rate. For example, v=100, rate 2 and 30 Ling leave 100−60=40. The
                    // remainder is applied only to puppets, as lost HP.
                    left -= LingV * rate;
                    AddLing(-LingV);
                }
            }
            if (left > 0f && IsPuppet)
            {
                AddPuppetHP(-left);
            }
            // An NPC without a fight body is killed by any hit.
            if (FightBody == null)
            {
                PropertyMgr.BodyData.Kill(null, false, false);
                return true;
            }
            FightBody.OnBeReduceDamage(from);
            if (IsPlayerThing && from != null)
            {
                if (from.IsPlayerThing)
                {
                    AddFavour(from, "BeAttack");
                }
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(35, this, null, 0, true, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(7, new List<Thing>() { this }, null, -1, 0, 0);
                }
            }
            if (v > 0f)
            {
                BeHit();
                EventMgr.Instance.EventTrigger(g_emEvent.FightBodyBeHit, this, new object[] { broken, hitpos, from });
            }
            else
            {
                EventMgr.Instance.EventTrigger(g_emEvent.WillFightBodyBeHit, this, new object[] { broken, hitpos, from });
            }
            // Parts, bosses and races with LingKill die once their Ling is 1 or less.
            if (LingV <= 1f && (IsPart || Race.RaceType == g_emNpcRaceType.Boss || Race.LingKill > 0))
            {
                PropertyMgr.BodyData.Kill(null, false, false);
            }
            return broken;
        }

        /// <summary>
        /// Has no effect in build mode. HP changes by v, and the core abrasion damage is created on
        /// first use and then set to the lost share, 1 − Hp/MaxHp, so 1500 of 2000 HP gives 0.25. A
        /// missing core or HP at or below 0 kills the puppet.
        /// </summary>
        public void AddPuppetHP(float v)
        {
            if (world.GameMode == g_emGameMode.Build) { return; }
            Hp += v;
            NpcBodyData.NpcDamage core = null;
            if (PuppetCoreDamage == 0)
            {
                core = AddDamage("TheWholeBody", "Puppet_Abrasion", 0f, false);
                PuppetCoreDamage = core.ID;
            }
            else
            {
                core = PropertyMgr.BodyData.GetDamage(PuppetCoreDamage);
            }
            if (core != null)
            {
                PropertyMgr.BodyData.UpdateDamageP(core, 1f - Hp / MaxHp);
            }
            else
            {
                PropertyMgr.BodyData.Kill(TFMgr.Get("丢失核心"), false, false);
                GException.G_Assert(false, "Puppet Core Missiong!");
            }
            if (Hp <= 0f)
            {
                PropertyMgr.BodyData.Kill(TFMgr.Get("丢失核心"), false, false);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, this);
        }

        public void ChangeFightDriverState(int index)
        {
            var drv = this.GetStep<XiaWorld.ThingStep.NpcFightDriver>();
            if (drv != null)
            {
                drv.ChangeState(index, false);
            }
            if (view != null)
            {
                view.SendMessage2ViewHelper("ChangeFightState", index);
            }
        }

        /// <summary>
        /// These helpers quietly do nothing, or return 0, when the NPC has no fight driver step.
        /// </summary>
        public void SetFightDriverTempData(string name, float v)
        {
            var drv = this.GetStep<XiaWorld.ThingStep.NpcFightDriver>();
            if (drv != null)
            {
                drv.SetTempSave(name, v);
            }
        }

        public float GetFightDriverTempData(string name)
        {
            var drv = this.GetStep<XiaWorld.ThingStep.NpcFightDriver>();
            return drv != null ? drv.GetTempSave(name) : 0f;
        }

        public int GetFightDriverTempDataInt(string name)
        {
            var drv = this.GetStep<XiaWorld.ThingStep.NpcFightDriver>();
            return drv != null ? (int)drv.GetTempSave(name) : 0;
        }

        /// <summary>
        /// Returns the driver's StageStartTime. The name argument is not used.
        /// </summary>
        public float GetFightDriverStageTime(string name)
        {
            var drv = this.GetStep<XiaWorld.ThingStep.NpcFightDriver>();
            return drv != null ? drv.StageStartTime : 0f;
        }
        #endregion

        #region Health
        /// <summary>
        /// Adding a state already present does nothing. Entering any state except Demon interrupts
        /// the current job unless it is moving to bed. For player NPCs, Downed, Coma and Dying also
        /// post a message with levels 0–2. OnLostAct runs only on the change from able to unable to
        /// act.
        /// </summary>
        public void AddHealthState(g_emNpcHealthState state)
        {
            if (CheckHealthState(state)) { return; }
            bool couldAct = CanDoAction;
            HealthState |= state;
            if (JobEngine.CurJob != null && state != g_emNpcHealthState.Demon &&
                JobEngine.CurJob.jobdef != JobMgr.Instance.GetDef("JobMoveToBed"))
            {
                JobEngine.InterruptJob("Health:" + state, true);
                if (IsPlayerThing)
                {
                    int oldMsg = 0;
                    int level = -1;
                    switch (state)
                    {
                        case g_emNpcHealthState.Downed:
                            oldMsg = 9;
                            level = 0;
                            break;
                        case g_emNpcHealthState.Coma:
                            oldMsg = 10;
                            level = 1;
                            break;
                        case g_emNpcHealthState.Dying:
                            oldMsg = 11;
                            level = 2;
                            break;
                    }
                    if (level >= 0)
                    {
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(oldMsg, this, null, 0, true, false);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(23, new List<Thing>() { this }, null, level, 0, 0);
                        }
                    }
                }
            }
            bool canAct = CanDoAction;
            if (canAct != couldAct && !canAct)
            {
                OnLostAct();
                if (IsPlayerThing)
                {
                    NpcMgr.Instance.CheckWorkFree();
                }
            }
        }

        /// <summary>
        /// Unequips the weapon, lands the NPC, and plays the down pose unless the NPC is only in
        /// the Demon state. During a fight, losing a player disciple lowers the school score factor
        /// by 0.2/DiscipleCount, so with 4 disciples the factor is 0.95. Losing an enemy attacker
        /// raises it by 1%.
        /// </summary>
        private void OnLostAct()
        {
            if (Equip != null)
            {
                Equip.UnEquipItem(g_emEquipType.Weapon, true, 0);
            }
            LeaveFlying();
            if (!CheckHealthState(g_emNpcHealthState.Demon) || CheckHealthState(g_emNpcHealthState.Downed) ||
                CheckHealthState(g_emNpcHealthState.Coma) || CheckHealthState(g_emNpcHealthState.Dying))
            {
                PlayAnimation("Down", false, 0f);
            }
            if (FightBody.IsFighting)
            {
                if (IsPlayerThing)
                {
                    if (Rank == g_emNpcRank.Disciple)
                    {
                        SchoolMgr.Instance.ChangeBaseScoreP(1f - 0.2f / SchoolMgr.Instance.DiscipleCount);
                    }
                }
                else if (FightBody.IsAttacker)
                {
                    SchoolMgr.Instance.ChangeBaseScoreP(1.01f);
                }
            }
        }

        /// <summary>
        /// XOR is safe here because the bit was checked first. Status messages are cleared once the
        /// NPC is back to Normal or only Demon.
        /// </summary>
        public void RemoveHealthState(g_emNpcHealthState state)
        {
            if (!CheckHealthState(state)) { return; }
            HealthState ^= state;
            if (HealthState == g_emNpcHealthState.Normal || HealthState == g_emNpcHealthState.Demon)
            {
                if (IsPlayerThing)
                {
                    NpcMgr.Instance.CheckWorkFree();
                }
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.RemoveMsgByType("Zhuangtai", this);
                }
                else
                {
                    MessageMgr.Instance.RemoveMessage(23, null);
                }
            }
        }

        public bool CheckHealthState(g_emNpcHealthState state)
        {
            return (HealthState & state) > 0;
        }
        #endregion

        #region Misc
        /// <summary>
        /// Records the spawn grid, sets up the race's normal attack and property hooks only when
        /// not loading, places intact body parts on the same grid, and preloads race resources for
        /// living NPCs.
        /// </summary>
        protected override void OnPutToGround()
        {
            BornGrid = Key;
            if (!WorldMgr.Instance.IsLoading)
            {
                if (!string.IsNullOrEmpty(Race.NormalAttack))
                {
                    Equip.SetNormalAttackWeapon(ThingMgr.Instance.GetNormalWeapon(Race.NormalAttack));
                }
                PropertyMgr.OnPutDown();
            }
            if (FightBody != null && !IsCorpse)
            {
                FightBody.OnPutDown();
            }
            if (FightParts != null)
            {
                foreach (var pair in FightParts)
                {
                    if (pair.Value == null || pair.Value.St != 0) { continue; }
                    Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                    if (part != null)
                    {
                        part.SetPostion(Key, false, true, true);
                    }
                }
            }
            if (Race.Preloading != null && !IsDeath)
            {
                ResourceLoader.Inst.Preloading(Race.Preloading);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcPutDown, this);
        }

        public float GetProperty(string name)
        {
            return PropertyMgr.GetProperty(name, false, false);
        }

        public float GetProperty(int name)
        {
            return PropertyMgr.GetProperty(name, false, false);
        }

        public void PlayAudio(string path)
        {
            if (view != null)
            {
                view.PlayAudio(path, false);
            }
            else
            {
                GameWatch.Instance.PlaySound(Pos, path);
            }
        }

        /// <summary>
        /// Returns 500 for any def.
        /// </summary>
        public int GetCarryCount(ThingDef def)
        {
            return 500;
        }

        /// <summary>
        /// A held NPC is put down first. The carried NPC's pick flag stores this NPC's ID, and
        /// OnStep moves the carried NPC to the carrier's position every step.
        /// </summary>
        public void PickNpc(Npc him)
        {
            if (him == null) { return; }
            if (NpcInHand != null)
            {
                PutDownNpc();
            }
            NpcInHand = him;
            SetSpecialFlag(g_emNpcSpecailFlag.CarryKind, 2);
            him.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK, ID);
            if (view != null)
            {
                view.OnPickUpNpc(him, false);
            }
        }

        public void PutDownNpc()
        {
            if (NpcInHand == null) { return; }
            NpcInHand.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK, 0);
            view.OnPickUpNpc(NpcInHand, true);
            NpcInHand = null;
            SetSpecialFlag(g_emNpcSpecailFlag.CarryKind, 0);
        }

        /// <summary>
        /// QuickWork gives 200. Otherwise 4 is scaled by the event driver's bonus, so a WorkAddp of
        /// 0.25 gives 5.
        /// </summary>
        public float GetWorkEfficiency(JobBase job)
        {
            if (GameMain.Instance.QuickWork) { return 200f; }
            return 4f * (1f + GameEventMgr.Instance.GetCurDriver().WorkAddp);
        }

        /// <summary>
        /// The index serves as both the grid key passed to SetPostion and the workspace slot.
        /// OnDraw and JumpOutFromBuilding reuse it.
        /// </summary>
        public void JumpInBuilding(BuildingThing b, int index, bool setpos = true)
        {
            InBuilding = b;
            m_nWorkSpaceIndex = index;
            b.NpcJumpIn(this, m_nWorkSpaceIndex);
            if (setpos)
            {
                SetPostion(index, false, true, true);
                Pos = b.GetWorkSpacePos(index);
                view.SetPostion(Pos);
                view.Face2Pos(b.GetWorkSpaceAng(index), true);
            }
        }

        public void Face2Pos(int key, bool im = false)
        {
            if (view != null)
            {
                view.Face2Pos(GridMgr.Inst.Grid2Pos(key), im);
            }
        }

        public void Face2Pos(Vector3 pos, bool im = false)
        {
            if (view != null)
            {
                view.Face2Pos(pos, im);
            }
        }

        /// <summary>
        /// Turns a direction enum into degrees as (value − 1) × 90, so value 1 faces 0° and value 2
        /// faces 90°.
        /// </summary>
        public void Face2Dir(g_emThingDir dir, bool im = false)
        {
            if (view != null)
            {
                view.Face2Pos(((int)dir - 1) * 90f, im);
            }
        }

        /// <summary>
        /// With movepos, an NPC left on a blocked grid is moved to a walkable grid within 5 when
        /// one is found.
        /// </summary>
        public void JumpOutFromBuilding(bool movepos = false)
        {
            if (InBuilding == null) { return; }
            InBuilding.NpcJumpOut(this, m_nWorkSpaceIndex);
            m_nWorkSpaceIndex = -1;
            InBuilding = null;
            if (movepos && !map.CheckGridWalkAble(Key, false))
            {
                int w = WorldMgr.Instance.curWorld.map.GetWalkableAround(Key, 5, true, 0, null);
                if (w > 0)
                {
                    SetPostion(w, false, true, true);
                }
            }
        }

        /// <summary>
        /// A locked NPC returns 0 unless told to skip the lock. Flying speed is 3 + 5 × the
        /// meridian body function and ignores terrain. On foot, speed falls by 1.3% per walk-cost
        /// point, but never below half: cost 20 gives 0.74×, and cost 50 gives 0.5×. Deep snow over
        /// water adds 2.
        /// </summary>
        public float GetSpeed(bool skipLockMove = false)
        {
            if (LockMove && !skipLockMove) { return 0f; }
            float speed = Mathf.Max(0f, PropertyMgr.GetProperty("MoveSpeed", false, false));
            if (IsFlying)
            {
                speed = 3f + 5f * PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Meridian);
            }
            else
            {
                int cost = map.GetNodeWalkCost(Key, false);
                speed *= Mathf.Max(1f - cost * 1.3f / 100f, 0.5f);
                if (map.Snow.GetSnow(Key) >= 200 && map.Terrain.GetTerrain(Key).IsWater)
                {
                    speed += 2f;
                }
            }
            return speed;
        }

        /// <summary>
        /// The view is cleared even when the hand was already empty.
        /// </summary>
        public void MoveItemInHand2Bag()
        {
            if (ItemInHand != null)
            {
                Bag.AddItem(ItemInHand);
            }
            ItemInHand = null;
            if (view != null)
            {
                view.ChangeItemInHand(null);
            }
        }

        /// <summary>
        /// Drops everything free in the hand at the NPC's grid.
        /// </summary>
        public void ClearHand()
        {
            if (ItemInHand == null) { return; }
            ItemThing item = PutDownItem(0);
            map.DropItem(item, Key, true, true, true, false, 60f, false);
        }

        /// <summary>
        /// An item not on the ground is taken out of the bag first. An item with the same def as
        /// the one in hand is merged into it and removed. Otherwise the old hand item is dropped,
        /// when dropold is set, or put in the bag.
        /// </summary>
        public void PickItem(ItemThing item, bool dropold = false)
        {
            if (item != null && !item.AtG)
            {
                Bag.RemoveItem(item);
            }
            if (item != null)
            {
                item.PickUp();
            }
            if (ItemInHand != null)
            {
                if (item != null && ItemInHand.def == item.def)
                {
                    ItemInHand.SubCount(-item.Count);
                    ThingMgr.Instance.RemoveThing(item, false, false);
                    view.ChangeItemInHand(ItemInHand.def);
                    return;
                }
                if (dropold)
                {
                    map.DropItem(ItemInHand, Key, false, true, false, false, 0f, false);
                }
                else
                {
                    Bag.AddItem(ItemInHand);
                }
            }
            ItemInHand = item;
            if (view != null)
            {
                view.ChangeItemInHand(ItemInHand != null ? ItemInHand.def : null);
            }
        }

        private void ItemInHandDestroy(Thing t)
        {
            ItemInHand = null;
            view.ChangeItemInHand(null);
        }

        /// <summary>
        /// A count of 0 means all free units. A smaller count splits off a new stack and the rest
        /// stays in hand. The view is cleared when the hand ends up empty or the held item is no
        /// longer valid.
        /// </summary>
        public ItemThing PutDownItem(int count = 0)
        {
            if (ItemInHand == null) { return null; }
            if (count == 0)
            {
                count = ItemInHand.FreeCount;
            }
            GException.G_Assert(count <= ItemInHand.FreeCount, null);
            ItemThing result;
            if (count < ItemInHand.FreeCount)
            {
                result = ItemInHand.Split(count, true);
            }
            else
            {
                result = ItemInHand;
                ItemInHand = null;
            }
            if (ItemInHand == null || !ItemInHand.IsValid)
            {
                ItemInHand = null;
                view.ChangeItemInHand(null);
            }
            return result;
        }
        #endregion

        #region Breeding
        /// <summary>
        /// Taming is possible only on an animal in a coma, when the school has room and the animal
        /// is neither elite nor marked bDaNeng, with a Tame-tagged item and no taming cooldown.
        /// </summary>
        private bool IsBreeding(ItemThing item, Npc feedNpc)
        {
            if (Race.RaceType != g_emNpcRaceType.Animal) { return false; }
            if (!CanChangeCamp()) { return false; }
            if (!CheckHealthState(g_emNpcHealthState.Coma)) { return false; }
            if (item.TagData.CheckTag("Tame") <= 0) { return false; }
            if (PropertyMgr.FindModifier("Modifier_Sys_TameCD") != null) { return false; }
            return true;
        }

        /// <summary>
        /// The cooldown is applied even when the feeder is already in the animal's camp. The chance
        /// is the Tame tag / 1000, times 11 for food the race likes: Tame 50 gives 0.05, or 0.55
        /// with liked food.
        /// </summary>
        private void Breeding(ItemThing item, Npc feedNpc)
        {
            AddModifier("Modifier_Sys_TameCD");
            if (feedNpc.Camp == Camp) { return; }
            float like = 1f;
            if (Race.BreedingLikeTame != null)
            {
                foreach (var tag in Race.BreedingLikeTame)
                {
                    if (item.TagData.CheckTag(tag) > 0)
                    {
                        like = 11f;
                        break;
                    }
                }
            }
            string story = like > 1f ? "Animal_EatLikeFood" : "Animal_EatDisLikeFood";
            NpcMgr.Instance.TriggerNpcStory(story, feedNpc, this, item.GetName(), false, false);
            if (!World.RandomRate(like * GetTameLevelRate(item.TagData.CheckTag("Tame")))) { return; }
            ChangeToBreedingAnimal(feedNpc.Camp);
        }

        private float GetTameLevelRate(int nTameLevel)
        {
            return nTameLevel / 1000f;
        }

        /// <summary>
        /// Records the tame time, moves the animal to the given camp while keeping its earlier camp
        /// in OCamp, and rebuilds behaviours for the new camp.
        /// </summary>
        public void ChangeToBreedingAnimal(XiaWorld.Fight.g_emFightCamp Camp)
        {
            if (BrAnimalData == null) { BrAnimalData = new BrAnimal(); }
            BrAnimalData.TameTime = World.Instance.TolSecondD;
            SetCamp_WithSaveOriCamp(Camp);
            InitBehaviour();
            GameWatch.Instance.Achievement.UnLockAchievement(2051);
        }

        /// <summary>
        /// Only the first call saves the current camp, so later camp changes still restore to the
        /// camp held before the first one.
        /// </summary>
        public void SetCamp_WithSaveOriCamp(XiaWorld.Fight.g_emFightCamp nCamp)
        {
            if (!bOSet)
            {
                bOSet = true;
                OCamp = Camp;
            }
            SetCamp(nCamp);
        }

        /// <summary>
        /// An NPC that left the player's side while a worker drops to Normal rank, and ChangeRank
        /// rebuilds its behaviours. Otherwise the behaviours are rebuilt directly.
        /// </summary>
        public void RestoreCamp()
        {
            if (!bOSet) { return; }
            SetCamp_WithSaveOriCamp(OCamp);
            if (OCamp != XiaWorld.Fight.g_emFightCamp.Player && Rank == g_emNpcRank.Worker)
            {
                ChangeRank(g_emNpcRank.Normal);
            }
            else
            {
                InitBehaviour();
            }
            SchoolMgr.Instance.UpdateCount();
        }

        public void ClearJobAndVisterModifier()
        {
            var vm = PropertyMgr.FindModifier("SysVistorModifier") as Modifier_Vistor;
            if (vm != null)
            {
                vm.Join = true;
            }
            RemoveModifier("SysVistorModifier");
            JobEngine.ClearJob();
        }

        /// <summary>
        /// Taming is tried first when a feeder is given. Items with neither food nor elixir data
        /// cause a mood, 5 damage to the item and a 30% chance of stomach pain, and return false.
        /// </summary>
        public bool EatItem(ItemThing item, Npc feedNpc = null)
        {
            if (IsBreeding(item, feedNpc))
            {
                Breeding(item, feedNpc);
            }
            var food = item.def.Item.Food;
            var elixir = item.def.Item.Elixir;
            if (food == null && elixir == null)
            {
                AddMood("Eat1", string.Empty);
                item.ReduceDamage(5f);
                if (World.RandomRate(0.3f))
                {
                    AddDamage("TheWholeBody", "AbdominalPain", 0.5f);
                }
                return false;
            }
            if (item.TagData.CheckTag("_SHIT") > 0 && IsPlayerThing && !IsVistor)
            {
                GameWatch.Instance.Achievement.UnLockAchievement(2020);
                GameWatch.Instance.BuryingPoint(BuryingPointType.Eat, 1);
            }
            if (food != null)
            {
                // Ordinary food that would push food or water above 160 causes bloating. For
                // example, 50 nutrition at 120 food reaches 170 and triggers it, while food with
                // practice nutrition is exempt.
                if (food.PracticeNutrition <= 0 &&
                    (food.Nutrition + Needs.GetNeedValue(g_emNeedType.Food) > 160f || food.Water + Needs.GetNeedValue(g_emNeedType.Water) > 160f))
                {
                    AddMood("Hungry4", string.Empty);
                    PropertyMgr.BodyData.AddDamage("TheWholeBody", "AbdominalDistention", 1f, true, false, 0f, 0f);
                }
                Needs.AddNeedValue(g_emNeedType.Food, food.Nutrition * GetProperty("NutritionRecoveryConstant"));
                Needs.AddNeedValue(g_emNeedType.Water, food.Water * GetProperty("WaterRecoveryConstant"));
                Needs.AddNeedValue(g_emNeedType.Practice, food.PracticeNutrition * GetProperty("PracticeFoodRecoveryConstant"));
                Needs.AddNeedValue(g_emNeedType.Fun, food.FunAddion);
                if (food.Moods != null)
                {
                    foreach (var mood in food.Moods)
                    {
                        AddMood(mood, item.GetName());
                    }
                }
                if (food.Damages != null)
                {
                    GameDefine.RandomDamage(this, food.Damages, 1f, string.Format(TFMgr.Get("食用了{0}"), item.GetName()), false, 1f);
                }
                if (!string.IsNullOrEmpty(food.Modifier))
                {
                    PropertyMgr.AddModifier(food.Modifier);
                }
                if (food.EatDirectable == 0)
                {
                    AddMood("Eat4", item.GetName());
                }
            }
            float ling = 0f;
            float maxLing = MaxLing;
            // Elixirs marked disciple-only need a disciple. During the lingering phase, only
            // elixirs that allow it take effect.
            if (elixir != null && (elixir.DiscipleOnly <= 0 || IsDisciple) && (elixir.Lingering > 0 || !IsLingering))
            {
                // Strength starts from the stored resistance (1 if none) and is multiplied by 1.2
                // per YouPower level. Resistance 0.8 with YouPower 2 gives 0.8×1.44=1.152.
                float power;
                if (!ElixirFesistance.TryGetValue(item.def.Name, out power))
                {
                    power = 1f;
                }
                if (item.YouPower > 0)
                {
                    power *= Mathf.Pow(1.2f, item.YouPower);
                }
                ling = elixir.Ling * power;
                if (!string.IsNullOrEmpty(elixir.Modifier))
                {
                    PropertyMgr.AddModifier(elixir.Modifier, power, false, 1);
                }
                if (elixir.Fesistance != 1f)
                {
                    if (!ElixirFesistance.ContainsKey(item.def.Name))
                    {
                        ElixirFesistance[item.def.Name] = elixir.Fesistance;
                    }
                    else
                    {
                        ElixirFesistance[item.def.Name] *= elixir.Fesistance;
                    }
                }
                if (elixir.RecoveryLable != null && elixir.RecoveryLable.Count > 0)
                {
                    PropertyMgr.BodyData.AddElixir(item.def, 1f);
                }
                if (elixir.ZhuJi > 0f && Rank != g_emNpcRank.Disciple && IsSmartRace)
                {
                    PropertyMgr.Practice.AddZhuJi(elixir.ZhuJi * power);
                }
                if (elixir.TreeExp > 0 && IsDisciple)
                {
                    PropertyMgr.Practice.AddTreeExp(elixir.TreeExp * power, false);
                }
                if (elixir.BodyType != 0)
                {
                    if (Race.RaceType == g_emNpcRaceType.Wisdom)
                    {
                        var oldType = BodyType;
                        // For Wisdom races, body type shifts by the elixir's value and is kept
                        // between 1 and 3.
                        BodyType = (g_emNpcBodyType)Mathf.Clamp((int)BodyType + elixir.BodyType, 1, 3);
                        if (oldType != BodyType && view != null)
                        {
                            view.needUpdateMod = true;
                        }
                    }
                    else
                    {
                        // Other races age by 10 years per body-type step instead, clamped so age
                        // stays at least 1 and at least 1 year under MaxAge.
                        int years = elixir.BodyType * 10;
                        years = (int)Mathf.Clamp(years, -Age + 1f, Mathf.Max(0f, MaxAge - Age - 1f));
                        if (years != 0)
                        {
                            PropertyMgr.AddAge(years, true);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(elixir.Script))
                {
                    LuaMgr.Instance.NpcDoLua(this, elixir.Script, new Dictionary<string, object>() { { "it", item } });
                }
                if (elixir.Reborn > 0)
                {
                    NpcMgr.Instance.RebornNpc(this, false, elixir.Reborn);
                }
            }
            // Disciples also take in the item's own Ling, scaled by their absorb speed capped at
            // 1.
            if (Rank == g_emNpcRank.Disciple)
            {
                ling += item.LingV * Mathf.Min(1f, GetProperty("LingAbsorbSpeed"));
            }
            // Every full 40% of MaxLing above the maximum adds one spill injury. With MaxLing 1000
            // and 1900 gained, floor(900/400)=2 injuries.
            if (ling > maxLing)
            {
                int injuries = Mathf.FloorToInt((ling - maxLing) / (maxLing * 0.4f));
                for (int i = 0; i < injuries; i++)
                {
                    PropertyMgr.BodyData.AddDamage("TheWholeBody", "LingSpillsInjury", 1f, true, false, 0f, 0f, item.GetName() + TFMgr.Get("内灵气"));
                }
            }
            AddLing(ling);
            return true;
        }

        /// <summary>
        /// Disciples are exempt. count is passed as the modifier stack.
        /// </summary>
        public void AddDissatisfaction(int count = 0)
        {
            if (Rank == g_emNpcRank.Disciple) { return; }
            AddModifier("Dissatisfaction", 1f, false, count);
        }
        #endregion

        #region Behaviour
        /// <summary>
        /// Syncs the job engine's ban for a work kind with the player's job-ban setting in
        /// PropertyMgr.
        /// </summary>
        private void UpdateWorkBan(g_emBehaviourWorkKind kind)
        {
            JobEngine.ChangeBehaviourBan(kind, PropertyMgr.IsJobBan(kind));
        }

        /// <summary>
        /// Player disciples get magic, crafting and care behaviours on top of the common set that
        /// InitBehaviour adds.
        /// </summary>
        private void InitDiscipleBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourRobBody(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourMasterHelp(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourReceiveApprentice(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourAbsorbLing(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourAbsorbGong(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourTeachHim(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourGoMapExplore(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3, g_emProduceKind.RefiningDan));
            JobEngine.AddBehaviour(new BehaviourRefiningFabao(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourPaintCharm(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourMelting(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourMoveThingTo(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourTreatHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourBuryHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourBasePractice(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        private void InitDiscipleVistorBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourBasePractice(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        /// <summary>
        /// Visiting workers get a small work set, each with its ban synced.
        /// </summary>
        private void InitVistorWorkerBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourCleanFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Clean, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Clean);
            JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Rest, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Rest);
            JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Care, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Care);
            JobEngine.AddBehaviour(new BehaviourCarryWater(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Carry);
            JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        /// <summary>
        /// Behaviours are grouped by work kind. UpdateWorkBan runs after each group so the ban for
        /// that kind applies to the whole group.
        /// </summary>
        private void InitWorkerBehaviour()
        {
            var work = g_emBehaviourKind.Work;
            JobEngine.AddBehaviour(new BehaviourBasePractice(g_emBehaviourKind.Need, g_emBehaviourWorkKind.Xiulian, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Xiulian);

            JobEngine.AddBehaviour(new BehaviourCleanFloor(work, g_emBehaviourWorkKind.Clean, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Clean);

            JobEngine.AddBehaviour(new BehaviourMoveToBed(work, g_emBehaviourWorkKind.Rest, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Rest);

            JobEngine.AddBehaviour(new BehaviourFeedHim(work, g_emBehaviourWorkKind.Care, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Care);

            JobEngine.AddBehaviour(new BehaviourSlaughter(work, g_emBehaviourWorkKind.Hunting, 3));
            JobEngine.AddBehaviour(new BehaviourHunting(work, g_emBehaviourWorkKind.Hunting, 3));
            JobEngine.AddBehaviour(new BehaviourExplore(work, g_emBehaviourWorkKind.Hunting, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Hunting);

            JobEngine.AddBehaviour(new BehaviourMoveThingTo(work, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Handwork, 3, g_emProduceKind.Sacrifice));

            JobEngine.AddBehaviour(new BehaviourBuryHim(work, g_emBehaviourWorkKind.Carry, 3));
            JobEngine.AddBehaviour(new BehaviourMoveNpc(work, g_emBehaviourWorkKind.Carry, 3));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Carry, 3, ThingsBag.emBegType.Drive));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Carry, 3, ThingsBag.emBegType.None));
            JobEngine.AddBehaviour(new BehaviourCarryWater(work, g_emBehaviourWorkKind.Carry, 3));
            JobEngine.AddBehaviour(new BehaviourCarry(work, g_emBehaviourWorkKind.Carry, 3));
            JobEngine.AddBehaviour(new BehaviourSacrifice(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.Carry, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Carry);

            JobEngine.AddBehaviour(new BehaviourTreatHim(g_emBehaviourKind.Need, g_emBehaviourWorkKind.Treat, 3));
            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Treat, 3, g_emProduceKind.DrugProduct));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Treat, 3, ThingsBag.emBegType.MakeItem));
            UpdateWorkBan(g_emBehaviourWorkKind.Treat);

            JobEngine.AddBehaviour(new BehaviourMine(work, g_emBehaviourWorkKind.Mine, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Mine);

            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Cooking, 3, g_emProduceKind.Cooking));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Cooking, 3, ThingsBag.emBegType.MakeItem));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Cooking, 3, ThingsBag.emBegType.Drive));
            UpdateWorkBan(g_emBehaviourWorkKind.Cooking);

            JobEngine.AddBehaviour(new BehaviourRemoveFloor(work, g_emBehaviourWorkKind.Build, 3));
            JobEngine.AddBehaviour(new BehaviourDismantle(work, g_emBehaviourWorkKind.Build, 3));
            JobEngine.AddBehaviour(new BehaviourMoveBuilding(work, g_emBehaviourWorkKind.Build, 3));
            JobEngine.AddBehaviour(new BehaviourBuild(work, g_emBehaviourWorkKind.Build, 3));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Build, 3, ThingsBag.emBegType.Build));
            JobEngine.AddBehaviour(new BehaviourFixBuilding(work, g_emBehaviourWorkKind.Build, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Build);

            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Smithing, 3, g_emProduceKind.Smithing));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Smithing, 3, ThingsBag.emBegType.MakeItem));
            UpdateWorkBan(g_emBehaviourWorkKind.Smithing);

            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Sew, 3, g_emProduceKind.Sew));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Sew, 3, ThingsBag.emBegType.MakeItem));
            UpdateWorkBan(g_emBehaviourWorkKind.Sew);

            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Handwork, 3, g_emProduceKind.StoneWork));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Handwork, 3, ThingsBag.emBegType.MakeItem));
            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Handwork, 3, g_emProduceKind.Handwork));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Handwork, 3, ThingsBag.emBegType.MakeItem));
            UpdateWorkBan(g_emBehaviourWorkKind.Handwork);

            JobEngine.AddBehaviour(new BehaviourHarvest(work, g_emBehaviourWorkKind.Plant, 3));
            JobEngine.AddBehaviour(new BehaviourPlant(work, g_emBehaviourWorkKind.Plant, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Plant);

            JobEngine.AddBehaviour(new BehaviourMakeItem(work, g_emBehaviourWorkKind.Cutoff, 3, g_emProduceKind.CutWood));
            JobEngine.AddBehaviour(new BehaviourBagBeg(work, g_emBehaviourWorkKind.Cutoff, 3, ThingsBag.emBegType.MakeItem));
            JobEngine.AddBehaviour(new BehaviourCutoff(work, g_emBehaviourWorkKind.Cutoff, 3));
            UpdateWorkBan(g_emBehaviourWorkKind.Cutoff);

            JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        /// <summary>
        /// Body parts get no behaviours. Outside loading, the old set is cleared first. Wisdom NPCs
        /// that are neither puppets nor zombies are split by rank, visitor state and enemy camp.
        /// Other NPCs fall to the zombie, animal, puppet, special or boss sets, and enemies of
        /// those kinds also get a leave-map behaviour.
        /// </summary>
        public void InitBehaviour()
        {
            if (IsPart) { return; }
            if (!WorldMgr.Instance.IsLoading)
            {
                JobEngine.ClearBehaviour(true);
            }
            RaceDef racedef = NpcMgr.Instance.GetRaceDef(RaceDefName);
            if (racedef.RaceType == g_emNpcRaceType.Wisdom && !IsPuppet && !IsZombie)
            {
                // Joiners only rest and leave the map.
                if (Rank == g_emNpcRank.Joiner)
                {
                    JobEngine.AddBehaviour(new BehaviourTakeRest(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
                }
                else
                {
                    // Enemy NPCs skip the player-side duties (formation, alarm, fire, carry to
                    // bed) and get a leave-map behaviour.
                    bool enemy = Camp == XiaWorld.Fight.g_emFightCamp.Enemy;
                    if (!IsVistor)
                    {
                        if (Rank == g_emNpcRank.Disciple)
                        {
                            JobEngine.AddBehaviour(new BehaviourIamDemon(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                        }
                        JobEngine.AddBehaviour(new BehaviourMoveTo(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                        JobEngine.AddBehaviour(new BehaviourEatItem(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                        JobEngine.AddBehaviour(new BehaviourEquipItem(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    }
                    if (!enemy)
                    {
                        if (!IsVistor)
                        {
                            JobEngine.AddBehaviour(new BehaviourZhenAction(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                        }
                        if (Rank != g_emNpcRank.Disciple)
                        {
                            JobEngine.AddBehaviour(new BehaviourAlarmbell(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                        }
                        JobEngine.AddBehaviour(new BehaviourOutFire(g_emBehaviourKind.Need, g_emBehaviourWorkKind.OutFire, 2));
                        UpdateWorkBan(g_emBehaviourWorkKind.OutFire);
                        JobEngine.AddBehaviour(new BehaviourCarryToBed(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 1));
                    }
                    JobEngine.AddBehaviour(new BehaviourDrinkWater(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    JobEngine.AddBehaviour(new BehaviourEatFood(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    JobEngine.AddBehaviour(new BehaviourTakeRest(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    JobEngine.AddBehaviour(new BehaviourGetFun(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    JobEngine.AddBehaviour(new BehaviourAnimalFollow(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    if (enemy)
                    {
                        JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
                    }
                    else
                    {
                        if (!IsVistor)
                        {
                            JobEngine.AddBehaviour(new BehaviourWalkHelp(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
                            JobEngine.AddBehaviour(new BehaviourSimpleAction(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
                            JobEngine.AddBehaviour(new BehaviourSeach(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
                        }
                        if (Rank == g_emNpcRank.Worker)
                        {
                            if (IsVistor) { InitVistorWorkerBehaviour(); }
                            else { InitWorkerBehaviour(); }
                        }
                        if (Rank == g_emNpcRank.Disciple)
                        {
                            if (IsVistor) { InitDiscipleVistorBehaviour(); }
                            else { InitDiscipleBehaviour(); }
                        }
                    }
                }
            }
            else if (IsZombie)
            {
                InitZombieBehaviour();
            }
            else
            {
                if (Camp == XiaWorld.Fight.g_emFightCamp.Enemy)
                {
                    JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
                }
                if (racedef.RaceType == g_emNpcRaceType.Animal)
                {
                    InitAnimalBehaviour();
                }
                else if (IsPuppet)
                {
                    InitPuppetBehaviour();
                }
                else if (racedef.RaceType == g_emNpcRaceType.Special)
                {
                    InitSpecialBehaviour();
                }
                else if (racedef.RaceType == g_emNpcRaceType.Boss)
                {
                    InitBossBehaviour();
                }
            }
            JobEngine.Inited = true;
        }

        private void InitBossBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        private void InitZombieBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        /// <summary>
        /// Picks the extra behaviour from the race Flag. Other flags add nothing.
        /// </summary>
        private void InitSpecialBehaviour()
        {
            switch (Race.Flag)
            {
                case "Zhuyao":
                    JobEngine.AddBehaviour(new BehaviourNY_Zhuyao(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
                    break;
                case "Jingguai":
                    JobEngine.AddBehaviour(new BehaviourNY_Jingguai(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                    break;
            }
        }

        /// <summary>
        /// Puppets carry, haul and clean. In build mode they also handle formation, simple actions,
        /// harvesting, floor removal and moving buildings.
        /// </summary>
        private void InitPuppetBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourMoveNpc(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
            if (world.GameMode == g_emGameMode.Build)
            {
                JobEngine.AddBehaviour(new BehaviourZhenAction(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
                JobEngine.AddBehaviour(new BehaviourSimpleAction(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
                JobEngine.AddBehaviour(new BehaviourHarvest(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Plant, 3));
                JobEngine.AddBehaviour(new BehaviourRemoveFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
                JobEngine.AddBehaviour(new BehaviourMoveBuilding(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
            }
            JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3, ThingsBag.emBegType.None));
            JobEngine.AddBehaviour(new BehaviourCarry(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
            JobEngine.AddBehaviour(new BehaviourCleanFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Clean, 3));
            JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
        }

        /// <summary>
        /// Animals in the player camp get the free behaviour for breeding animals, and all others
        /// get the plain free behaviour.
        /// </summary>
        private void InitAnimalBehaviour()
        {
            JobEngine.AddBehaviour(new BehaviourEatItem(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourAnimalEatFood(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourAnimalTakeRest(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
            JobEngine.AddBehaviour(new BehaviourAnimalFollow(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
            if (Camp == XiaWorld.Fight.g_emFightCamp.Player)
            {
                JobEngine.AddBehaviour(new BehaviourBAnimalFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
            }
            else
            {
                JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
            }
        }
        #endregion

        #region Property
        public NpcBodyData.NpcDamage AddDamage(string partname, string name, float p = 1f, bool makemood = false, string from = null)
        {
            return PropertyMgr.BodyData.AddDamage(partname, name, p, makemood, false, 0f, 0f, from);
        }

        public NpcMoodMgr.NpcMood AddMood(string name, string ex = "")
        {
            // Only living NPCs of a Wisdom race get moods. Others return null.
            if (Race.RaceType != g_emNpcRaceType.Wisdom || IsDeath) { return null; }
            return PropertyMgr.MoodData.AddMood(name, ex);
        }

        /// <summary>
        /// Yield = butcher efficiency × (1 + drop bonus), scaled down for young animals: an animal
        /// at half of AdultAge gives half. Dropped items get carry priority 1 and a reset creation
        /// time, then elite rewards drop and the NPC schedules its own removal.
        /// </summary>
        public void DoSlaughter(Npc worker)
        {
            if (Race.SlaughterItems != null)
            {
                float rate = worker.GetProperty("ButcherYieldEfficiency") * (1f + GameEventMgr.Instance.GetCurDriver().DropAddp);
                if (Age < Race.AdultAge)
                {
                    rate *= Age / Race.AdultAge;
                }
                var items = map.DropItems(Race.SlaughterItems, worker, Key, rate, true, true, 0f, 0, true, false);
                if (items != null)
                {
                    foreach (var it in items)
                    {
                        Command cmd = it.CheckCommandSingle("Carry", false);
                        if (cmd != null)
                        {
                            cmd.Priority = 1;
                            cmd.ClearCreateTime();
                        }
                    }
                }
            }
            DropEliteAward();
            DestroySelf();
        }

        public NpcRelation.NpcRelationData.FavourLable AddFavour(Npc him, string name, string extxt = null)
        {
            return PropertyMgr.RelationData.AddFavour(him, name, extxt);
        }

        /// <summary>
        /// Dead NPCs get no modifiers and return null. A positive duration overrides the modifier's
        /// default, and 0 keeps the default.
        /// </summary>
        public ModifierBase AddModifier(string name, float scale = 1f, bool makedesc = false, int stack = 1, float duration = 0f)
        {
            if (IsDeath) { return null; }
            var mod = PropertyMgr.AddModifier(name, scale, makedesc, stack);
            if (mod != null && duration > 0f)
            {
                mod.Duration = duration;
            }
            return mod;
        }

        public void RemoveModifier(int id)
        {
            PropertyMgr.RemoveModifier(id, false);
        }

        public void RemoveModifier(string name)
        {
            PropertyMgr.RemoveModifier(name, false);
        }

        public void AddMaxAge(float v)
        {
            PropertyMgr.ModifierProperty("MaxAge", v, 0f, 0f);
        }

        public float GetMagicValueFix(float v)
        {
            return v * GetProperty("NpcFight_SpellPowerAddP");
        }

        /// <summary>
        /// Spreads a modifier to each intact body part. Broken parts are skipped.
        /// </summary>
        public void AddModifier2FightPart(string name, float scale = 1f, bool makedesc = false, int stack = 1, float duration = 0f)
        {
            if (FightParts == null) { return; }
            foreach (var pair in FightParts)
            {
                if (pair.Value.St != 0) { continue; }
                Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                if (part != null)
                {
                    part.AddModifier(name, scale, makedesc, stack, duration);
                }
            }
        }

        public void RmoveModifier2FightPart(string name)
        {
            if (FightParts == null) { return; }
            foreach (var pair in FightParts)
            {
                if (pair.Value.St != 0) { continue; }
                Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                if (part != null)
                {
                    part.RemoveModifier(name);
                }
            }
        }
        #endregion

        #region View
        /// <summary>
        /// Falls back to the logical position without a view or when the bone is missing.
        /// </summary>
        public Vector3 GetBipPosition(string name)
        {
            if (view == null) { return Pos; }
            Transform bip = view.GetBip(name, true);
            if (bip == null) { return Pos; }
            return bip.position;
        }

        /// <summary>
        /// Falls back to the rotate handle when the bone is missing, and to null without a view.
        /// </summary>
        public Transform GetBip(string name)
        {
            if (view == null) { return null; }
            Transform bip = view.GetBip(name, true);
            if (bip == null) { return view.RotHandle; }
            return bip;
        }

        public void DoCastSkill(string skill, int targetkey, int thingid, List<XiaWorld.Fight.FightBody> targets = null, Vector3? missilebegin = null)
        {
            FightBody.DoCastSkill(new SkillCastData { Skill = skill, TargetKey = targetkey, ThingID = thingid }, targets, 0, missilebegin);
        }

        /// <summary>
        /// Turns a Lua list of thing IDs into fight bodies, skipping unknown IDs. An empty table
        /// leaves the target list null.
        /// </summary>
        public void DoCastSkillLua(string skill, int targetkey, int thingid, LuaTable targets = null, Vector3? missilebegin = null)
        {
            List<XiaWorld.Fight.FightBody> bodies = null;
            if (targets != null)
            {
                targets.ForEach<int, int>((index, id) =>
                {
                    if (bodies == null) { bodies = new List<XiaWorld.Fight.FightBody>(); }
                    Thing t = ThingMgr.Instance.FindThingByID(id);
                    if (t != null)
                    {
                        bodies.Add(t.FightBody);
                    }
                });
            }
            DoCastSkill(skill, targetkey, thingid, bodies, missilebegin);
        }

        public GameObject BindEffect(string path, string bip, float autodestory = 0f)
        {
            return EffectPool.Instance.BindEffect(path, this, bip, autodestory, false);
        }

        public GameObject BindEffect(int id, string bip, float autodestory = 0f)
        {
            return EffectPool.Instance.BindEffect(id, this, bip, autodestory, false);
        }
        #endregion

        #region Change
        /// <summary>
        /// Only an intact corpse that is not already a puppet or zombie converts. PuppetFrom keeps
        /// the old camp number. The camp is set to None on both the NPC and the FightBody before
        /// SetCamp moves it to Player. Moods, favours and memories are cleared, and Ling is
        /// emptied.
        /// </summary>
        public void Change2Puppet()
        {
            if (IsPuppet || IsZombie || !IsCorpse) { return; }
            BodyPuppet = true;
            IsCorpse = false;
            CorpseTime = 0f;
            SetSpecialFlag(g_emNpcSpecailFlag.PuppetFrom, (int)Camp);
            Needs.AddNeedValue(g_emNeedType.Food, 100f);
            Needs.AddNeedValue(g_emNeedType.Water, 100f);
            Needs.AddNeedValue(g_emNeedType.Rest, 100f);
            Camp = XiaWorld.Fight.g_emFightCamp.None;
            FightBody.SetCamp(XiaWorld.Fight.g_emFightCamp.None, true);
            SetCamp(XiaWorld.Fight.g_emFightCamp.Player);
            PropertyMgr.MoodData.RemoveAllMood();
            PropertyMgr.RelationData.RemoveAllFavour();
            MemeriesList.Clear();
            AutoWear = false;
            int stage = Mathf.Max(1, PropertyMgr.Practice.LogicStage);
            Rate = stage;
            AddLing(-LingV);
            // Puppet HP scales with the square of the practice stage, with a minimum stage of 1:
            // stage 1 gives 2200, and stage 3 gives 2000+1800=3800. Move speed gains stage×2.
            PropertyMgr.SetPropertyOverwrite("MaxHp", 2000 + 200 * stage * stage);
            PropertyMgr.ModifierProperty("MoveSpeed", stage * 2, 0f, 0f);
            PropertyMgr.BodyData.Revive2PuppetBody();
            BodyColor = 4;
            RestHp();
            InitBehaviour();
            HealthState = g_emNpcHealthState.Normal;
            Nick = TFMgr.Get("傀·") + GetName();
            AddModifier("SysNpcPuppet");
            if (view != null)
            {
                view.fogunit.enabled = true;
                view.needUpdateMod = true;
            }
            InvokeMessageRemoveEven();
        }

        public void InvokeMessageRemoveEven()
        {
            if (MessageRemoveEven != null)
            {
                MessageRemoveEven(this);
            }
        }

        /// <summary>
        /// Same conversion path as Change2Puppet, but into the Enemy camp. It keeps its HP rules,
        /// widens the warning range to 8, and replaces the weapon with the zombie normal attack and
        /// a 10-second attack wait.
        /// </summary>
        public void Change2Zombie()
        {
            if (IsZombie || IsPuppet || !IsCorpse) { return; }
            BodyZombie = true;
            IsCorpse = false;
            CorpseTime = 0f;
            SetSpecialFlag(g_emNpcSpecailFlag.PuppetFrom, (int)Camp);
            Needs.AddNeedValue(g_emNeedType.Food, 100f);
            Needs.AddNeedValue(g_emNeedType.Water, 100f);
            Needs.AddNeedValue(g_emNeedType.Rest, 100f);
            Camp = XiaWorld.Fight.g_emFightCamp.None;
            FightBody.SetCamp(XiaWorld.Fight.g_emFightCamp.None, true);
            SetCamp(XiaWorld.Fight.g_emFightCamp.Enemy);
            PropertyMgr.MoodData.RemoveAllMood();
            PropertyMgr.RelationData.RemoveAllFavour();
            MemeriesList.Clear();
            AutoWear = false;
            Rate = Mathf.Max(1, PropertyMgr.Practice.LogicStage);
            AddLing(-LingV);
            PropertyMgr.BodyData.Revive2PuppetBody();
            BodyColor = 4;
            RestHp();
            InitBehaviour();
            HealthState = g_emNpcHealthState.Normal;
            Nick = TFMgr.Get("尸·") + GetName();
            AddModifier("Sys_Zombie");
            FightBody.SetWarningRange(8f);
            Equip.SetNormalAttackWeapon(ThingMgr.Instance.GetNormalWeapon("Zombie_NormalAttack"));
            Equip.UnEquipItem(g_emEquipType.Weapon, true, 0);
            FightBody.AttackWait = 10f;
            if (view != null)
            {
                view.needUpdateMod = true;
            }
            InvokeMessageRemoveEven();
        }

        /// <summary>
        /// The flag holds the bound puppet's ID. That puppet is killed and the flag cleared.
        /// </summary>
        private void KillBindPuppet()
        {
            int puppetId = CheckSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet);
            if (puppetId <= 0) { return; }
            Npc puppet = ThingMgr.Instance.FindThingByID(puppetId) as Npc;
            if (puppet != null)
            {
                puppet.PropertyMgr.BodyData.Kill(TFMgr.Get("失去控制"), false, false);
            }
            SetSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet, 0);
        }

        /// <summary>
        /// Removes every part NPC, broken ones included, then empties the dictionary.
        /// </summary>
        private void RemoveAllFightParts()
        {
            if (FightParts == null) { return; }
            foreach (var pair in FightParts)
            {
                if (pair.Value == null) { continue; }
                Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                if (part != null)
                {
                    ThingMgr.Instance.RemoveThing(part, false, false);
                }
            }
            FightParts.Clear();
        }

        /// <summary>
        /// Tears down follow links, the bag, modifiers, the Lua helper, jobs, a bound puppet and
        /// body parts, then notifies message listeners.
        /// </summary>
        protected override void OnDestroy()
        {
            ThingMgr.Instance.RemoveYaoShou(this);
            OnDestory_Follow();
            ThingMgr.Instance.CleanNpcMask(this);
            if (Bag != null)
            {
                Bag.RemoveBeg(ThingsBag.emBegType.None, 0);
                Bag.DelAll();
            }
            PropertyMgr.RemoveAllModifier();
            if (_LuaHelper != null)
            {
                _LuaHelper.Destroy();
                _LuaHelper = null;
            }
            JobEngine.Destroy();
            KillBindPuppet();
            RemoveAllFightParts();
            InvokeMessageRemoveEven();
        }

        /// <summary>
        /// Timestamps in world seconds, recorded only while the NPC is in the player camp. The
        /// disciple time also requires discipleship.
        /// </summary>
        public void TryRecordBecomePlayerTime()
        {
            if (Camp != XiaWorld.Fight.g_emFightCamp.Player) { return; }
            BecomePlayerTime = World.Instance.TolSecond;
        }

        public void TryRecordBecomePlayerDiscipleTime()
        {
            if (Camp != XiaWorld.Fight.g_emFightCamp.Player) { return; }
            if (!IsDisciple) { return; }
            BecomePlayerDiscipleTime = World.Instance.TolSecond;
        }

        /// <summary>
        /// Intact parts follow the parent's camp. A pending no-fog flag clears the map's fog once
        /// the NPC belongs to the player.
        /// </summary>
        protected override void OnChangeCamp()
        {
            if (FightParts != null)
            {
                foreach (var pair in FightParts)
                {
                    if (pair.Value == null || pair.Value.St != 0) { continue; }
                    Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                    if (part != null)
                    {
                        part.SetCamp(Camp);
                    }
                }
            }
            if (IsPlayerThing && CheckSpecialFlag(g_emNpcSpecailFlag.NoFog_Wait4Use) > 0)
            {
                map.SetNoFog();
            }
            TryRecordBecomePlayerTime();
            TryRecordBecomePlayerDiscipleTime();
        }
        #endregion

        #region Step
        /// <summary>
        /// The fabao slot refresh runs before the LockStep check, so it happens even for locked
        /// NPCs. Self-destroy, hidden or absent NPCs and body parts are handled before normal
        /// updates.
        /// </summary>
        protected override void OnStep(float dt)
        {
            if (checkFabaoCount)
            {
                Equip.OnPropertyModify("NpcFight_FabaoNum");
                checkFabaoCount = false;
            }
            if (LockStep) { return; }
            if (SelfDestroyFlag)
            {
                JobEngine.InterruptJob("SelfDestroy", false);
                map.Things.RemoveNpc(this);
                ThingMgr.Instance.RemoveThing(this, true, false);
                return;
            }
            if (!AtG || IsHide || ParentID > 0) { return; }
            // Corpses decay faster when warm: each second removes 1 + 0.03×temperature, so at 20°
            // a 1800-second corpse lasts 1125 seconds. Frozen ground or places with at least 500
            // Ling stop the warmth bonus.
            if (IsCorpse)
            {
                if (CorpseTime > 0f)
                {
                    float temperature = map.GetTemperature(Key);
                    float heat = temperature;
                    if (temperature < 0f || map.GetLing(Key) >= 500f)
                    {
                        heat = 0f;
                    }
                    CorpseTime -= dt * (1f + heat * 0.03f);
                    if (CorpseTime <= 0f)
                    {
                        // An unburied player human, or a puppet or zombie that came from camp 1,
                        // upsets the player's NPCs. Fertility rises around the spot unless the
                        // race is a puppet. NPCs outside the player are removed, and player NPCs
                        // are only lifted off the map.
                        if (IsPlayerThing && Race.RaceType == g_emNpcRaceType.Wisdom &&
                            ((!IsPuppet && !IsZombie) || CheckSpecialFlag(g_emNpcSpecailFlag.PuppetFrom) == 1))
                        {
                            world.AddMood2AllPlayerNpc("NotBury", GetName());
                        }
                        ThingMgr.Instance.AddDust(Key);
                        if (Race.RaceType != g_emNpcRaceType.Puppet)
                        {
                            GridMgr.Inst.DoAroundKey(Key, 2, (i, k) =>
                            {
                                map.AddFertilityAddtion(k, 0.2f);
                                return true;
                            });
                        }
                        PickUp();
                        InvokeMessageRemoveEven();
                        if (!IsPlayerThing)
                        {
                            ThingMgr.Instance.RemoveThing(this, false, false);
                        }
                    }
                }
                return;
            }
            // A lingering NPC becomes a corpse when its countdown ends. Its job engine keeps
            // stepping meanwhile.
            if (IsDeath)
            {
                if (CorpseTime > 0f)
                {
                    CorpseTime -= dt;
                    if (CorpseTime <= 0f)
                    {
                        ChangeToCorpse(false);
                        return;
                    }
                }
                if (JobEngine != null && !IsPart)
                {
                    JobEngine.Step(dt);
                }
                return;
            }
            // Races with an elite form get a daily roll to turn elite. A success removes this NPC,
            // hence the validity check.
            if (Race.JYRace != null)
            {
                CheckIfMakeSelfToEliteEnemey();
                if (!IsValid) { return; }
            }
            // Passive animals outside the player camp that sit in the dark with no job skip their
            // update.
            if (!IsPlayerThing && IsPassiveAttacker && InDark && JobEngine.CurJob == null) { return; }
            // Hibernating wild animals may vanish on cold winter steps, out of the light, with a
            // 10% roll, and are queued to return at their spawn grid.
            if (Race.WinterHide > 0 && !IsPlayerThing && world.Weather.GetSeason() == g_emSeason.Winter &&
                world.Weather.GetSeasonV() < 0.7f && World.RandomRate(0.1f) && !map.IsInLight(Key))
            {
                map.AddAnimalCall(Race.Name, BornGrid);
                DestroySelf();
                return;
            }
            if (Fun != null)
            {
                Fun.Step(dt);
            }
            if (staykey == 0 && !IsMoving)
            {
                stayt += dt;
                if (stayt >= 1f)
                {
                    staykey = Key;
                    map.AddNodeWalkCost(Key, 16);
                }
            }
            // Passive Ling gain builds up in addling and is applied once it passes 1, to avoid
            // many tiny additions.
            if (DynamicLing > 0f && !HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOLING))
            {
                addling += DynamicLing * dt;
                if (addling > 1f)
                {
                    AddLing(addling);
                    addling = 0f;
                }
            }
            if (Equip != null)
            {
                Equip.Step(dt);
            }
            m_cFeeling.Step(dt);
            PropertyMgr.Step(dt);
            if (Needs != null && !GameMain.Instance.NoNeed)
            {
                Needs.Step(dt);
            }
            if (JobEngine != null)
            {
                JobEngine.Step(dt);
            }
            // Stuck detection runs only for a root, non-boss NPC that can act, has not moved since
            // its last render, and is in a connected room or none. Three seconds with no job, or
            // outside a building on a blocked grid or after 60 idle seconds, start a walk to a
            // walkable grid. A key outside the grid is reset to a remembered or random walkable
            // key.
            if (Key == LastRenderKey && CanDoAction && (AtRoom == null || AtRoom.IsConnected) &&
                Race.RaceType != g_emNpcRaceType.Boss && !IsPart)
            {
                var job = JobEngine.CurJob;
                if (InBuilding == null && (job == null || (job.jobdef != null && job.jobdef.Name == "JobFree")))
                {
                    m_fStopTime2 += dt;
                }
                if (job == null || (InBuilding == null && (!map.CheckGridWalkAble(Key, false) || m_fStopTime2 > 60f)))
                {
                    m_fStopTime += dt;
                    if (m_fStopTime >= 3f)
                    {
                        if (GridMgr.Inst.KeyVaild(Key))
                        {
                            JobEngine.BeginJob(new JobGoToWalkable());
                        }
                        else
                        {
                            if (LastWalkable == 0)
                            {
                                LastWalkable = map.GetRandomWalkAbleKeyinLifeArea();
                            }
                            SetPostion(LastWalkable, false, true, true);
                        }
                    }
                }
            }
            if (NpcInHand != null)
            {
                NpcInHand.SetPostion(Pos, true);
            }
            // A pending defection (flag 1) has a 0.5% chance per step during sleep hours. Setting
            // the flag to 2 first stops it from firing again.
            if (CheckSpecialFlag(g_emNpcSpecailFlag.WaitDefection) == 1 &&
                SchoolMgr.Instance.GetTimePlanning() == g_emTimePlanning.Sleep && World.RandomRate(0.005f))
            {
                SetSpecialFlag(g_emNpcSpecailFlag.WaitDefection, 2);
                NpcDefection();
            }
            // Puppets that are not free lose 1 HP per second.
            if (IsPuppet && !HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISFREE))
            {
                AddPuppetHP(-1f * dt);
            }
            if (!NoFristLostActionForce && !CanDoAction)
            {
                NoFristLostActionForce = true;
                MessageMgr.Instance.CheckThingConditionRemoveSpecial(this);
            }
        }

        /// <summary>
        /// A key is acceptable when its temperature is within the NPC's tolerance and, if it guards
        /// an area, the key is inside that area. Keys of 0 or less are rejected.
        /// </summary>
        public bool CheckKeyStayOK(int key)
        {
            if (key <= 0) { return false; }
            float temperature = map.GetTemperature(key);
            if (temperature > GetProperty("ToleranceTMax") || temperature < GetProperty("ToleranceTMin")) { return false; }
            if (GuardAreaId > 0 && !AreaMgr.Instance.FindAreaByID(GuardAreaId).GridInArea(key)) { return false; }
            return true;
        }

        /// <summary>
        /// Order matters: the event fires while the NPC still has its player rank. It becomes a
        /// Friend-camp joiner, gives up its bed and practice place, starts leaving, and costs the
        /// school 50 base score.
        /// </summary>
        public void NpcDefection()
        {
            EventMgr.Instance.EventTrigger(g_emEvent.NpcDefection, this);
            ChangeRank(g_emNpcRank.Joiner);
            SetCamp(XiaWorld.Fight.g_emFightCamp.Friend);
            SetBed(null);
            SetPracticePlace(null);
            JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobLeaveMap", null));
            view.fogunit.enabled = false;
            SchoolMgr.Instance.BaseScore -= 50f;
            GameEventMgr.Instance.TriggerEvent(10010, this, null, null, false, 0);
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool, null);
        }
        #endregion

        #region Death
        /// <summary>
        /// Marks the part broken, drains half of the part's MaxLing from the parent (which kills it
        /// at 0), and sets the "&lt;part&gt;_Broken" temp value in the fight driver. The part's
        /// last attacker is passed to the fight-driver event.
        /// </summary>
        public void BodyPartBroken(Npc part)
        {
            int lastHit = part.FightBody.LastHit;
            string partName = null;
            foreach (var pair in FightParts)
            {
                if (pair.Value.ID == part.ID)
                {
                    partName = pair.Key;
                    pair.Value.St = 1;
                    break;
                }
            }
            AddLing(-0.5f * part.MaxLing);
            if (LingV <= 0f)
            {
                PropertyMgr.BodyData.Kill(null, false, false);
            }
            if (!string.IsNullOrEmpty(Race.PartBrokenEffect))
            {
                EffectPool.Instance.GetEffect(Race.PartBrokenEffect, part.ViewPos, 5f, false);
            }
            SetFightDriverTempData(partName + "_Broken", 1f);
            view.SendMessage2ViewHelper("CutBodyPart", partName);
            Npc killer = lastHit > 0 ? ThingMgr.Instance.FindThingByID(lastHit) as Npc : null;
            EventMgr.Instance.FightDriverEventTrigger(g_emFightDriverEvent.BodyPartBroken, this, 0f, 0f, partName, null, killer, 0);
        }

        /// <summary>
        /// A dying part may drop its items, notifies its parent and removes itself. A root NPC ends
        /// a boss fight, lands, stops its job, and then either starts a 300-second lingering
        /// countdown (for ordinary disciples whose race allows lingering) or becomes a corpse at
        /// once.
        /// </summary>
        public void DoDeath(bool god = false)
        {
            DoDeath_Follow();
            if (IsPart)
            {
                Npc parent = ThingMgr.Instance.FindThingByID(ParentID) as Npc;
                if (FightPartDef.DropItems != null && parent != null && parent.PartHasDrop(ID))
                {
                    var drops = map.DropItems(FightPartDef.DropItems, this, Key, 1f, false, true, 0f, 0, true, true);
                    if (drops != null)
                    {
                        foreach (var it in drops)
                        {
                            FlyLineRender.Fly(ViewPos, it.Pos, 0.3f, null, null, null, "Effect/System/FlyLine");
                        }
                    }
                }
                if (parent != null)
                {
                    parent.BodyPartBroken(this);
                }
                ThingMgr.Instance.RemoveThing(this, false, false);
                return;
            }
            if (IsBoss)
            {
                map.BossFightEnd();
            }
            LeaveFlying();
            if (JobEngine.CurJob != null)
            {
                JobEngine.InterruptJob("DoDeath", false);
            }
            if (IsDisciple && CorpseTime <= 0f && !IsPuppet && !IsZombie && Race.RaceType != g_emNpcRaceType.Boss && Race.NoLingering <= 0)
            {
                CorpseTime = 300f;
            }
            else
            {
                ChangeToCorpse(false);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
            if (IsPlayerThing)
            {
                RemoveCommand("TreatHim", false);
                if (Rank == g_emNpcRank.Disciple && !IsVistor && !IsPuppet && !IsZombie)
                {
                    SchoolMgr.Instance.DiscipleCount--;
                }
            }
            if (Race.RaceType == g_emNpcRaceType.Animal && !IsPlayerThing && Race.Revive > 0 && !IsEliteEnemy)
            {
                map.AddAnimalCall(Race.Name, BornGrid);
            }
            DropAllAwardItem();
            RemoveGuardArea();
            PlayAnimation("Die", false, 0f);
            DropOneOffDrop();
            if (view != null)
            {
                view.CloseShield();
            }
            KillBindPuppet();
            if (IsPlayerThing)
            {
                SchoolMgr.Instance.CheckSchoolKill();
            }
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(16, this);
                MsgMgr.Instance.RemoveMsg(8, this);
                MsgMgr.Instance.RemoveMsg(4, this);
                MsgMgr.Instance.RemoveMsg(5, this);
            }
            else
            {
                InvokeMessageRemoveEven();
                if (IsPlayerThing && !IsVistor)
                {
                    MessageMgr.Instance.AddMessage(25, new List<Thing>() { this }, null, -1, 0, 0);
                }
            }
            RemoveAllFightParts();
            if (bDaNeng)
            {
                GameWatch.Instance.Achievement.UnLockAchievement(2050);
            }
        }

        /// <summary>
        /// Runs once per NPC. A god death (isgod) skips death counters, corpse state, the corpse
        /// timer and crystal drops, but still frees the bed and jobs and raises NpcGod instead of
        /// NpcDeath.
        /// </summary>
        public void ChangeToCorpse(bool isgod = false)
        {
            if (IsCorpse) { return; }
            IsGod = isgod;
            if (FightBody != null)
            {
                FightBody.OnPickUp();
            }
            if (IsPlayerThing && !IsVistor && !IsPuppet && !IsZombie && IsSmartRace)
            {
                if (Rank == g_emNpcRank.Worker && !HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, -1);
                }
                else
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDisciple, -1);
                }
                if (!isgod)
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDie, 1);
                    GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Die_Count, 1f);
                }
                if (IsDisciple)
                {
                    if (!isgod)
                    {
                        GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.DiscipleDie_Count, 1f);
                    }
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Die, 2);
                }
                else
                {
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Die, 1);
                }
            }
            // Enemies killed by someone (LastHit set) count as kills, and attackers add
            // (stage+1)×2 to school score. A disciple at stage 4 gives 10, and a non-disciple
            // gives 2.
            if (!IsPlayerThing && FightBody != null && FightBody.LastHit > 0)
            {
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Kill_Count, 1f);
                if (IsDisciple)
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.KillDisciple, 1);
                    GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.KillDisciple_Count, 1f);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Kill, 2);
                }
                else if (Race.RaceType == g_emNpcRaceType.Wisdom)
                {
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.KillNormal, 1);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Kill, 1);
                }
                else if (Race.RaceType == g_emNpcRaceType.Animal)
                {
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Kill, 3);
                }
                if (EnemyType == XiaWorld.Fight.g_emEnemyType.Attacker)
                {
                    int stage = Rank == g_emNpcRank.Disciple ? PropertyMgr.Practice.LogicStage : 0;
                    SchoolMgr.Instance.BaseScore += (stage + 1) * 2;
                }
            }
            if (!isgod)
            {
                IsCorpse = true;
            }
            SetBed(null);
            SetPracticePlace(null);
            JobEngine.ClearJob();
            PlayAnimation("Die", false, 0f);
            if (!isgod && !IsBoss)
            {
                CorpseTime = 1800f;
            }
            // Dying in a room with bad feng shui may leave a crystal: 10% for Bad, 50% for
            // VeryBad, and certainty for worse ranks. The flag stops DropSoulCrystal from dropping
            // a second one.
            if (Race.RaceType == g_emNpcRaceType.Wisdom && AtRoom != null && AtRoom.FengShui >= g_emFengshuiRank.Bad &&
                !HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL) && !isgod)
            {
                float rate = 0f;
                g_emFengshuiRank fs = AtRoom.FengShui;
                if (fs == g_emFengshuiRank.Bad) { rate = 0.1f; }
                if (fs == g_emFengshuiRank.VeryBad) { rate = 0.5f; }
                if (fs > g_emFengshuiRank.VeryBad) { rate = 1f; }
                if (World.RandomRate(rate))
                {
                    SetSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL, 1);
                    DropCrystalItem("Item_SoulCrystalYou");
                }
            }
            // Disciples roll stage²/1000 for a soul crystal (stage 5 gives 2.5%), and zombies
            // always get one.
            if ((IsDisciple || IsZombie) && Race.RaceType == g_emNpcRaceType.Wisdom && !isgod)
            {
                int stage = PropertyMgr.Practice.LogicStage;
                if (IsZombie || World.RandomRate(stage * stage / 1000f))
                {
                    DropSoulCrystal();
                }
            }
            if (view != null)
            {
                view.OnChangeToCorpse();
            }
            PropertyMgr.ClearNormalModifier();
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
            EventMgr.Instance.EventTrigger(isgod ? g_emEvent.NpcGod : g_emEvent.NpcDeath, this);
            if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
            {
                Wnd_GameMain.Instance.MiniMap.RemoveNpc(ID);
            }
            // Races that leave no body get a 0.1-second timer, so the corpse is cleared almost
            // immediately.
            if (Race.LeaveBody == 0)
            {
                CorpseTime = 0.1f;
            }
        }

        private void DropCrystalItem(string name)
        {
            ItemThing crystal = ItemRandomMachine.RandomItem(name, null, 0, 12, -1f, 1);
            if (crystal != null)
            {
                crystal.Author = GetName();
                map.DropItem(crystal, Key, true, true, true, true, 0f, false);
            }
        }

        /// <summary>
        /// Drops at most one crystal. The first roll uses mood below 100 and the second mood above
        /// 100: mood 60 gives a 40% chance of the first kind, mood 150 skips it and gives 50% for
        /// the second, and whatever remains gives the third kind.
        /// </summary>
        public void DropSoulCrystal()
        {
            if (HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL)) { return; }
            SetSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL, 1);
            float mood = PropertyMgr.MoodData.RealMoodValue;
            float youRate = Mathf.Max(0f, 100f - mood) * 0.01f;
            float lingRate = Mathf.Max(0f, mood - 100f) * 0.01f;
            if (World.RandomRate(youRate))
            {
                DropCrystalItem("Item_SoulCrystalYou");
            }
            else if (World.RandomRate(lingRate))
            {
                DropCrystalItem("Item_SoulCrystalLing");
            }
            else
            {
                DropCrystalItem("Item_SoulCrystalNing");
            }
        }
        #endregion


        #region Jobs

        /// <summary>
        /// Any move resets both stuck timers.
        /// </summary>
        protected override void OnMoved()
        {
            m_fStopTime = 0;
            m_fStopTime2 = 0;
        }

        /// <summary>
        /// Reports 1 when the bed gives the NPC a room, 0 otherwise.
        /// </summary>
        public float GetMyRoomSatisfiedValue()
        {
            var r = this.MyRoom;
            if (this.MyRoom == null)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Returns true when it started looking for a job, or when the NPC is step-locked. Dead,
        /// corpse, absent, part and dormant dark-dwelling NPCs return false.
        /// </summary>
        public bool JobStep(float dt)
        {
            if (LockStep) { return true; }
            if (IsCorpse || AtG == false || IsDeath) { return false; }
            if (IsPart) { return false; }

            if (!IsPlayerThing && IsPassiveAttacker && InDark && JobEngine.CurJob == null) { return false; }
            if (JobEngine != null && JobEngine.CurJob == null)
            {
                JobEngine.FindAndStartJob();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only runs with a view and on the ground. With checkact, an NPC that cannot animate keeps
        /// its current animation.
        /// </summary>
        public void PlayAnimation(string name, bool checkact = true, float nt = 0f)
        {
            if (view != null && AtG == true)
            {
                if (!IsValid || string.IsNullOrEmpty(name)) { return; }
                if (checkact == false || CanDoAni)
                {
                    view.PlayAnimation(name, nt);
                    CurAni = name;
                }


            }
        }

        /// <summary>
        /// Lists the display names of all parts, broken or not, each followed by a comma. It
        /// returns null when the NPC has no parts.
        /// </summary>
        public string GetFightPartBorkenTxt()
        {
            if (this.FightParts != null)
            {
                System.String sb = string.Empty;
                foreach (var p in this.FightParts)
                {
                    var d = this.Race.GetPart(p.Key);
                    sb += d.Name + ",";
                }

                return sb;
            }
            return null;
        }
        #region Tick and Render

        /// <summary>
        /// The first draw creates the view, plays the saved animation again and cuts off parts
        /// already broken. An NPC inside a building is moved to its workspace, except in teach
        /// mode.
        /// </summary>
        public override void OnDraw(bool frist)
        {
            if (frist)
            {
                if (view == null)
                {
                    view = GameObject.Instantiate(Resources.Load("Npc") as GameObject).GetComponent<NpcView>();
                    view.Init(this);
                    if (CurAni != null)
                    {
                        PlayAnimation(CurAni, true, CurAni.ToLower() == "die" ? 1 : 0);
                    }
                    if (this.FightParts != null)
                    {
                        foreach (var p in this.FightParts)
                        {
                            if (p.Value.St == 1)
                            {
                                this.view.SendMessage2ViewHelper("CutBodyPart", p.Key);
                            }
                        }
                    }
                }
                if (InBuilding != null && m_nWorkSpaceIndex > 0 && !GameMain.Instance.TeachMode)
                {
                    Pos = InBuilding.GetWorkSpacePos(m_nWorkSpaceIndex);
                }

            }

            view.SetPostion(Pos);
            if (SelectObj != null)
            {
                SelectObj.transform.position = Pos;
            }
        }
        public override void Render(float dt)
        {
            if (view != null && AtG && !IsHide)
            {
                view.Render(dt);
            }
        }
        #endregion

        /// <summary>
        /// A custom name set on the Thing wins over the generated name in PropertyMgr.
        /// </summary>
        public override string GetName()
        {
            string txt = string.Empty;
            if (!string.IsNullOrEmpty(m_szName))
            {
                txt = m_szName;
            }
            else
            {
                txt = PropertyMgr.Name;
            }
            return txt;
        }
        public override string GetNameSuffix()
        {
            if (npcPregnant != null && npcPregnant.IsPregnant)
            {
                return TFMgr.Get("怀孕中");
            }
            return base.GetNameSuffix();
        }
        //计算吃东西的数值
        public int GetFoodEquilibrium()
        {
            // Returns the index of the first biome food-consumption speed that the NPC's automatic
            // recovery matches or exceeds, or 4 if none does.
            var consume = map.Biomedef.Needs.Food.SubSpeed;
            var constant = GetProperty("NutritionConsumeConstant");
            var recover = GetProperty("NutritionWaterAutoRecover");
            for (int i = 0; i < consume.Length; ++i)
            {
                float consumeItem = consume[i] * constant;
                if (recover >= consumeItem)
                    return (i);
            }
            return (4);
        }

        /// <summary>
        /// Transfers the attacker's properties into this body, revives a corpse, applies the story
        /// for the level, and moves the body into the attacker's camp as a disciple. Level 0 also
        /// stacks the snatch modifier one higher than the attacker's. The attacker's old body
        /// becomes a corpse, and non-Wisdom hosts lose their practice cloud.
        /// </summary>
        public void BeRobBody(Npc from, int level = 0)
        {
            if (IsCorpse)
            {
                this.IsCorpse = false;
            }
            PropertyMgr.BeRobBody(from.PropertyMgr);
            if (Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                // 强夺
                if (level == 0)
                {
                    PropertyMgr.EffectStory(NpcMgr.Instance.GetStory(100000), false);
                }
                else
                {
                    PropertyMgr.EffectStory(NpcMgr.Instance.GetStory(100001), false);
                }

                SetCamp(from.Camp);
                if (FightBody.IsAttacker)
                {
                    FightBody.IsAttacker = false;
                    EventMgr.Instance.EventTrigger(g_emEvent.NpcPutDown, this);
                }
            }

            SetCamp(from.Camp);
            ChangeRank(g_emNpcRank.Disciple);
            if (level == 0)
            {
                int st = 0;
                if (level == 0)
                {
                    var mod = from.PropertyMgr.FindModifier("Gong_SnatchBody");
                    if (mod != null)
                    {
                        st = mod.Stack;
                    }
                    AddModifier("Gong_SnatchBody", 1, false, 1 + st);
                }
            }
            SubSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR, 1);
            var vm = this.PropertyMgr.FindModifier("SysVistorModifier") as Modifier_Vistor;
            if (vm != null)
            {
                vm.Join = true;
            }
            this.RemoveModifier("SysVistorModifier");
            this.SetCamp(from.Camp);


            from.ChangeToCorpse();

            if (Race.RaceType != g_emNpcRaceType.Wisdom)
            {
                this.PropertyMgr.Practice.KillCloud();
                AddSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE, 1);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }
        /// <summary>
        /// Removes the held item, unequips everything and clears the bag. The NPC itself is removed
        /// on the next OnStep through SelfDestroyFlag.
        /// </summary>
        public void DestroySelf()
        {
            if (ItemInHand != null)
            {
                ThingMgr.Instance.RemoveThing(ItemInHand, false, false);
                ItemInHand = null;
            }
            SelfDestroyFlag = true;
            Equip.UnEquipAll(false);
            Bag.RemoveBeg();
            Bag.DelAll();
        }


        /// <summary>
        /// Lifting the NPC off the map also lifts its intact parts and hides its view and minimap
        /// marker.
        /// </summary>
        protected override void OnPickUp()
        {
            JobEngine.InterruptJob("PickUp", false);
            if (FightParts != null)
            {
                foreach (var pair in FightParts)
                {
                    if (pair.Value == null || pair.Value.St != 0) { continue; }
                    Npc part = ThingMgr.Instance.FindThingByID(pair.Value.ID) as Npc;
                    if (part != null)
                    {
                        part.PickUp();
                    }
                }
            }

            if (view != null) view.PickUp();
            if (IsPlayerThing) NpcMgr.Instance.CheckWorkFree();
            if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
            {
                Wnd_GameMain.Instance.MiniMap.RemoveNpc(ID);
            }
        }
        public void SetVisable(bool b)
        {
            if (view != null)
            {
                view.SetVisable(b);
            }
        }
        /// <summary>
        /// Hides the NPC while it explores elsewhere: it stops working, leaves its containing
        /// thing, removes its fight body from the map and will draw again from scratch later.
        /// </summary>
        public void EnterMapExplore()
        {
            AddSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE);
            this.ClearDraw();
            DoStopWorking();
            if (SpaceThing != null)
            {
                if (Count > 0) SpaceThing.PickOutThing(Count);
                SpaceThing = null;
            }
            if (FightBody != null)
            {
                FightBody.OnPickUp();
            }
            Hide = true;
            m_bFrishRender = false;
            if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
            {
                Wnd_GameMain.Instance.MiniMap.RemoveNpc(ID);
            }
        }

        /// <summary>
        /// Takes on another NPC's special flags and properties while clearing elixir resistance,
        /// fabao, skills and, on request, memories, and returns to a normal living state.
        /// </summary>
        public void Reborn(Npc from, bool memery = false)
        {
            TargetMode = 0;
            SpecialFlag = from.SpecialFlag;
            ElixirFesistance.Clear();
            FightBody.RecallFaBao(true, XiaWorld.Fight.g_emFaBaoMode.None);
            FightBody.Skills.Clear();
            PropertyMgr.Reborn(from);
            if (memery) { MemeriesList.Clear(); }
            DieCause = null;
            IsCorpse = false;
            CorpseTime = 0;
            HealthState = g_emNpcHealthState.Normal;
        }

        /// <summary>
        /// Back on the map, the current toil is finished. An NPC with a gold level and no gold
        /// title yet triggers the gold-title story once. Otherwise there is a 0.1% chance of the
        /// random-title story.
        /// </summary>
        public void LeaveMapExplore()
        {
            Hide = false;
            RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE);
            SetPostion(Key, true, true);
            if (JobEngine.CurJob != null && JobEngine.CurJob.GetCurToil() != null)
            {
                JobEngine.CurJob.GetCurToil().FinishToil(true);
            }
            view.fogunit.enabled = false;
            if (PropertyMgr.Practice.GoldLevel > 0 && CheckSpecialFlag(g_emNpcSpecailFlag.FLAG_GLODTITLE) == 0)
            {
                SetSpecialFlag(g_emNpcSpecailFlag.FLAG_GLODTITLE, 1);
                MapStoryMgr.Instance.TriggerStorySelection("Story_TitleGold", this);
            }
            else
            {
                if (World.RandomRate(0.001f))
                {
                    MapStoryMgr.Instance.TriggerStorySelection("Story_TitleRandom", this);
                }
            }

        }

        /// <summary>
        /// Skipped while loading. Key listeners are told first, then everything after returns early
        /// for keys out of the light, including the release of the idle walk-cost mark.
        /// </summary>
        protected override void OnChangeKey(int old)
        {
            if (WorldMgr.Instance.IsLoading) { return; }

            if(EventOnChangeKey != null){ EventOnChangeKey(Key);}
            
            if (!map.IsInLight(Key)) return;
            stayt = 0;

            if (this.staykey > 0)
            {
                map.AddNodeWalkCost(staykey, -16);
                this.staykey = 0;
            }

            // Footstep effects show only at quality level 1 or higher.
            if (IsFlying == false && QualitySettings.GetQualityLevel() > 0)
            {
                var snow = map.Snow.GetSnow(Key);
                if (snow < 200 && map.Terrain.GetTerrain(Key).IsWater)
                {
                    EffectPool.Instance.GetEffect(100001, Pos, 3.0f);
                }
                else if (snow >= 120)
                {
                    EffectPool.Instance.GetEffect(100002, Pos, 5.0f);
                }
            }

            // Walking across dusty terrain may load up to DustPower dust, which is shed on floors
            // with a 60% chance per step, one unit at a time. Terrain with negative DustPower
            // wipes it. The move-lock map effect moves from the old grid to the new one.
            if (IsFlying == false)
            {
                TerrainDef def = map.Terrain.GetTerrain(Key);
                if (def.DustPower > 0)
                {
                    if (World.RandomRate(0.1f))
                    {
                        Dust = def.DustPower;
                    }

                    if (World.RandomRate(0.0001f)) ThingMgr.Instance.AddDust(Key);
                }
                else if (def.IsFloor > 0)
                {
                    if (Dust > 0)
                    {
                        if (World.RandomRate(0.6f))
                        {
                            Dust--;
                            ThingMgr.Instance.AddDust(Key);
                        }
                    }
                    else if (World.RandomRate(0.001f)) ThingMgr.Instance.AddDust(Key);
                }

                if (def.DustPower < 0) Dust = 0;

                if (old > 0)
                {
                    map.Effect.AddEffect(old, g_emMapEffectKind.MoveLock, 1f, 0, true);
                }
                map.Effect.AddEffect(Key, g_emMapEffectKind.MoveLock, 1f, 0, false);
            }
            // Player NPCs walking in their life area add the grid to the walkable cache.
            if (IsFlying == false && IsPlayerThing && IsInAreaLife)
            {
                map.AddWalkAbleCache(Key);
            }
            //有些玩家修炼的灵兽会误切中阻挡格，现在暂时加到地块切换里
            if (IsFlying == false && IsEliteEnemy && this.FightBody.IsFighting)
            {
                CutRemovePlantInCollider();
            }
        }

        /// <summary>
        /// Clears plants inside the collider footprint at the current key: mines are removed, while
        /// living tall plants are cut and dead ones removed.
        /// </summary>
        public void CutRemovePlantInCollider()
        {
            if (this.ColliderData == null)
            {
                return;
            }
            var os = this.ColliderData.GetObstacle(Key);
            if (os != null)
            {
                for (int i = 0; i < os.Count; ++i)
                {
                    int key = os[i];

                    if (!this.map.CheckKeyVaild(key)) continue;
                    var pf = this.map.Things.GetThingAtGrid(key, g_emThingType.Plant) as PlantThing;
                    if (pf == null) continue;
                    switch (pf.def.Plant.Kind)
                    {
                        case g_emPlantKind.Mine:
                            {
                                ThingMgr.Instance.RemoveThing(pf as PlantThing);
                            }
                            break;
                        case g_emPlantKind.HighPlant:
                            {
                                if (pf.def.Plant.Kind == g_emPlantKind.HighPlant &&
                                pf.PlantState != g_emPlantState.HarvestedDie)
                                {
                                    pf.View.CutEnd();
                                }
                                if (!pf.IsAlive)
                                {
                                    ThingMgr.Instance.RemoveThing(pf as PlantThing);
                                }
                                else
                                {
                                    pf.CutRemove();
                                }
                            }
                            break;
                    }

                }
            }
        }

        public override string GetDebugLog()
        {
            return base.GetDebugLog() + string.Format("\n Needs: Food.{0}\nRest.{1}\nFun.{2}",
               Needs.GetNeedValue(g_emNeedType.Food), Needs.GetNeedValue(g_emNeedType.Rest),
               Needs.GetNeedValue(g_emNeedType.Fun));
        }
        #endregion


        #region NpcElite


        /// <summary>
        /// True whenever elite data exists, which MakeSelfToEliteEnemy creates.
        /// </summary>
        public bool IsEliteEnemy
        {
            get
            {
                return EliteEnemyData != null;
            }
        }

        public int EliteEnemyFabaoCount
        {
            get
            {
                if (EliteEnemyData == null)
                    return 0;
                return EliteEnemyData.nFabaoCount;
            }
        }

        /// <summary>
        /// Reads true for non-elites. The setter needs elite data and throws without it.
        /// </summary>
        public bool EliteEnemyStayInMap
        {
            get
            {
                if (EliteEnemyData == null)
                    return true;
                return EliteEnemyData.stayInMap;
            }
            set
            {
                EliteEnemyData.stayInMap = value;
            }
        }

        /// <summary>
        /// Animals that are neither attackers nor elite, which OnStep and JobStep let sleep in the
        /// dark.
        /// </summary>
        public bool IsPassiveAttacker //被动攻击
        {
            get
            {

                return Race.RaceType == g_emNpcRaceType.Animal && FightBody.IsAttacker == false &&
                    IsEliteEnemy == false;
            }
        }

        public bool AttackWhenInCastFabao
        {
            get
            {
                return IsEliteEnemy;
            }
        }

        public bool IsWarningAttacker
        {
            get
            {
                return Camp == XiaWorld.Fight.g_emFightCamp.Enemy && (Race.RaceType == g_emNpcRaceType.Wisdom
                    || (IsEliteEnemy && !EliteEnemyStayInMap));
            }
        }

        public bool IsAbsorbLing
        {
            get
            {
                return IsPlayerThing || IsEliteEnemy;
            }
        }
        /// <summary>
        /// Stores a special drop key on an elite, with an empty string meaning none. On a non-elite
        /// it logs an error instead.
        /// </summary>
        public void SetEliteExtraDrop(string extraDrop)
        {
            if (EliteEnemyData != null)
                EliteEnemyData.ExtDropKey = string.IsNullOrEmpty(extraDrop) ? null : extraDrop;
            else
                GException.G_LogProcessError(false, TFMgr.Get("额外掉落需要在精英怪上才能生效"));
        }

        /// <summary>
        /// Runs the one-time extra drop, then each race drop table whose stage range contains the
        /// elite's practice stage.
        /// </summary>
        private void DropEliteAward() //掉落奖励等等
        {
            if (!IsEliteEnemy)
                return;
            if (EliteEnemyData.ExtDropKey != null)
            {
                SpNpcMgr.Instance.SpDrop(EliteEnemyData.ExtDropKey, this);
                EliteEnemyData.ExtDropKey = null;
            }
            if (Race.EliteDrops != null)
            {
                var rl = PropertyMgr.Practice.LogicStage;
                foreach (var mdy in Race.EliteDrops)
                {
                    if (rl >= mdy.MinJinJie && rl <= mdy.MaxJinJie)
                        map.DropItems(mdy.DropItems, this, Key, 1f, false, true, 0.0f, 0);
                }
            }
        }


        /// <summary>
        /// Saved day tracker, so the elite roll happens at most once per day across saves.
        /// </summary>
        [JsonProperty]
        XiaWorld.ThingStep.DayCheck DayC;

        public void CheckIfMakeSelfToEliteEnemey()
        {
            if (DayC == null) { DayC = new XiaWorld.ThingStep.DayCheck(); }
            if (DayC.Check(1) == false) { return; }
            float nLingMap = map.Ling.GetLing(Key);
            // The chance grows with local Ling and shrinks tenfold per existing elite: Ling 500
            // with no elites gives 0.001×11=1.1%, and with one elite gives 0.11%. Below 390 Ling
            // the value is negative and the roll cannot succeed.
            float Prop = 0.001f * (1f + (nLingMap - 400f) / 10f) /
                Mathf.Pow(10, ThingMgr.Instance.GetYaoShouCount());


            if (!World.RandomRate(Prop))
            {
                return;
            }

            MakeEliteEnemyFromSelf();
        }

        /// <summary>
        /// Spawns the race's elite form at this grid as a passive guardian with a radius-3 guard
        /// area, keeping its attack timers for later reset, then removes this NPC.
        /// </summary>
        public void MakeEliteEnemyFromSelf()
        {

            var elite = NpcMgr.Instance.CreateEliteEnemy(this.Race.JYRace, this.Key, this.map, 0, 0, -1);
            elite.CreateGuardArea(3);
            elite.EliteEnemyStayInMap = true;
            elite.FightBody.IsAttacker = false;
            elite.FightBody.ResetAttackWait = elite.FightBody.AttackWait;
            elite.FightBody.ResetAttackTime = elite.FightBody.AttackTime;
            EffectPool.Instance.GetEffect(51, GridMgr.Inst.Grid2Pos(this.Key), 3.0f);
            MessageMgr.Instance.AddMessage(56, new List<Thing>() { elite }, this.Race.DisplayName);
            ThingMgr.Instance.RemoveThing(this, false, false);
            GameWatch.Instance.Achievement.UnLockAchievement(2052);
        }

        /// <summary>
        /// Base stats come from the NPC's attributes. Ling = 40×(3×Physique + 0.8×Intelligence +
        /// 1.5×Perception) × (0.75 + 0.015 × a random value from 0 to Luck×10), so all attributes
        /// at 5 give 1060 times a factor from 0.75 up. Attack = 0.1×(5P+2I+3Per), which is 5 for
        /// the same NPC.
        /// </summary>
        public void MakeSelfToEliteEnemy(int nPowerLevel = 0, float scale = -1)
        {
            if (GException.G_LogProcessError(!IsDisciple))
                return;
            if (GException.G_LogProcessError(!IsEliteEnemy))
            {
                return;
            }
            this.ScaleAddIM = 1;
            if (this.view != null)
            {
                this.view.needUpdateMod = true;
            }

            nPowerLevel = Mathf.Clamp(nPowerLevel, 0, GameDefine.MaxEnemyLevel);
            this.EliteEnemyData = new EliteEnemy { nPowerLevel = nPowerLevel };


            float Intelligence = PropertyMgr.Intelligence, Luck = PropertyMgr.Luck,
                Physique = PropertyMgr.Physique, Perception = PropertyMgr.Perception;
            PropertyMgr.ModifierProperty("YaoShou_BaseLing", 0, 0,
                40f * (Physique * 3f + Intelligence * 0.8f + Perception * 1.5f) *
                (0.75f + 0.015f * World.RandomRange(0, Luck * 10f)));
            PropertyMgr.ModifierProperty("YaoShou_BaseAttack", 0, 0,
                0.1f * (Physique * 5f + Intelligence * 2f + Perception * 3f));

            float logintelligence = World.RandomRange(1f, Intelligence),
                logluck = World.RandomRange(1f, Luck);
            PropertyMgr.ModifierProperty("YaoShou_BaseFabaoNum", 0, 0,
                Mathf.Floor(0.1f * (logintelligence + logluck)));

            // The practice stage is set from the power level, one below the level mapping, then
            // modifiers and fabao follow, and the elite is filled to full Ling as an active
            // attacker.
            PropertyMgr.Practice.Up2Disciple("Gong_YaoShou", ElitePowerLevel2GLevel(nPowerLevel) - 1);


            AddEliteModifier(EliteEnemyData.nPowerLevel, scale);
            UpdateEliteFabao();


            FightBody.AutoNext = true;
            FightBody.IsAttacker = true;
            FightBody.AttackWait = World.RandomRange(30f, 35f);
            FightBody.AttackTime = 120f;
            EnemyType = XiaWorld.Fight.g_emEnemyType.Attacker;
            TargetMode = 2;

            SetCamp(XiaWorld.Fight.g_emFightCamp.Enemy);
            AddLing(MaxLing - LingV);
            ClearJobAndVisterModifier();
            InitBehaviour();
            if (Race.Collider != null) { InitCollider(Race.Collider); }
            ThingMgr.Instance.RecordYaoShou(this);
            CutRemovePlantInCollider();
        }

        /// <summary>
        /// Moves the power level by nAdd within the allowed range, raises the practice stage to
        /// match, swaps the level modifiers, and recreates fabao only when the stage changed.
        /// </summary>
        public void IncreaseEliteLevel(int nAdd)
        {
            if (GException.G_LogProcessError(IsEliteEnemy))
                return;
            int nLastPL = EliteEnemyData.nPowerLevel;
            int nResultPL = Mathf.Clamp(nLastPL + nAdd, 0, GameDefine.MaxEnemyLevel);
            EliteEnemyData.nPowerLevel = nResultPL;

            int nOldGLevel = this.PropertyMgr.Practice.LogicStage;
            int nDestGLevel = ElitePowerLevel2GLevel(nResultPL);
            for (int i = this.PropertyMgr.Practice.LogicStage; i < nDestGLevel; ++i)
                this.PropertyMgr.Practice.UpgradeStage(true);

            RemoveEliteModifier(nLastPL);
            AddEliteModifier(nResultPL);
            UpdateEliteFabao(nOldGLevel != nDestGLevel);

            MessageMgr.Instance.AddMessage(58, new List<Thing>() { this }, this.Race.DisplayName);
        }

        /** 精英怪等级相关函数**/
        public static int ElitePowerLevel2GLevel(int nPowerLevel)
        {
            // Power 0 maps to stage 1 and power 11 to 12, with higher values capped at 12.
            return Mathf.Clamp(nPowerLevel + 1, 1, 12);
        }
        public static int GLevel2ElitePower(int nGLevel)
        {
            return nGLevel;
        }
        /// <summary>
        /// Removes the per-level modifier added for this power level.
        /// </summary>
        void RemoveEliteModifier(int nPowerLevel)
        {
            int nlvel = ElitePowerLevel2GLevel(nPowerLevel);
            var m = PropertyMgr.FindModifier("Modifier_Yaoshou_FixGlv" + nlvel);
            if (m != null)
                PropertyMgr.RemoveModifier(m);
        }
        /// <summary>
        /// With no scale given, the scale comes from the power-level table times a random 0.5–1.5,
        /// or is 1 outside the table. The difficulty coefficient is applied in every case.
        /// </summary>
        void AddEliteModifier(int nPowerLevel, float scale = -1)
        {
            if (scale <= 0)
            {
                float[] PL2ModityScale = GameDefine.YaoShouPowerLevel2ModifyScale;
                if (nPowerLevel < 0 || nPowerLevel >= PL2ModityScale.Length)
                    scale = 1f;
                else
                    scale = PL2ModityScale[nPowerLevel] * World.RandomRange(0.5f, 1.5f);
            }
            scale *= GameEventMgr.Instance.GetCurDriver().FightDifficultCoefficient;

            int nlevel = ElitePowerLevel2GLevel(nPowerLevel);
            AddModifier("Modifier_Yaoshou_Glv" + nlevel, scale);
            AddModifier("Modifier_Yaoshou_FixGlv" + nlevel);
        }
        /// <summary>
        /// Elites below stage 7 get no fabao, stages 7–9 get one, and stage 10 and up get the floor
        /// of their fabao-count property. With removeNowFabao, active fabao and bagged fabao items
        /// are destroyed first. Missing fabao are then created from the race's normal attack and
        /// added to the bag at full Ling.
        /// </summary>
        public void UpdateEliteFabao(bool removeNowFabao = false)
        {
            int nGLevel = this.PropertyMgr.Practice.LogicStage;
            int nMaxCount = 0;
            if (nGLevel >= 10)
            {
                nMaxCount = (int)Mathf.Floor(this.PropertyMgr.GetProperty("YaoShou_BaseFabaoNum"));
            }
            else if (nGLevel >= 7)
            {
                nMaxCount = 1;
            }
            var lt = Bag.m_lisItems;
            if (removeNowFabao)
            {
                while (FightBody.FabaoID > 0)
                    FightMgr.Instance.FabaoMgr.GetFaBao(FightBody.FabaoID).KillSelf();
                for (int i = lt.Count - 1; i >= 0; i--)
                {
                    ItemThing it = lt[i];
                    if (it.Fabao == null)
                        continue;

                    Bag.RemoveItem(it);
                    ThingMgr.Instance.RemoveThing(it);
                }
            }
            ItemThing atkit = ThingMgr.Instance.GetNormalWeapon(this.Race.NormalAttack);
            int fabaoCount = 0;
            for (int i = lt.Count - 1; i >= 0; i--)
            {
                ItemThing it = lt[i];
                if (it.Fabao == null)
                    continue;

                fabaoCount++;
            }
            for (int i = fabaoCount; i < nMaxCount; ++i)
            {
                ItemThing item = ThingMgr.Instance.AddItemThing(0, "FightFaBao", map, 1, false);
                item.InitFabao(nGLevel, atkit.def, null, item.GetName(), g_emItemLable.FightFabao, 0, null, atkit.ElementKind);
                item.Fabao.OName = atkit.GetName();
                item.SetName(ThingMgr.Instance.RandomFabaoName(atkit));
                Bag.AddItem(item);
                item.AddLing(item.MaxLing);
            }
            EliteEnemyData.nFabaoCount = nMaxCount;

        }
        /// <summary>
        /// A Wisdom NPC cannot change camp once the school's worker plus disciple count reaches the
        /// school level's maximum. Elites and bDaNeng NPCs never can.
        /// </summary>
        public bool CanChangeCamp()//控制阵营以及控制状态
        {
            if (Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                var sum = SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumWorker) +
                    SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple);
                var max = GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level);
                if (sum >= max)
                {
                    return false;
                }
            }
            return !IsEliteEnemy && !bDaNeng;
        }
        public void Test_IncreaseEliteLevel() // 用于测试增加精英怪等级。
        {
        }
        /// <summary>
        /// Guard areas are created once per NPC. A second attempt asserts and returns. The area
        /// covers the keys within the radius and is marked as enemy-owned when the NPC is an enemy.
        /// </summary>
        private void CreateGuardArea(int radius)
        {
            if (GuardAreaId > 0)
            {
                GException.G_Assert(false, "Try Create Another GuardArea. npcid:[" + ID + "] npcname:[" + GetName() + "]");
                return;
            }
            var guardarea = AreaMgr.Instance.CreateArea("Guard", Key, map) as AreaGuard;
            GridMgr.Inst.DoAroundKey(Key, radius, (idx, node) =>
                                     {
                                         guardarea.AddGrid(node);
                                         return true;
                                     });

            if (IsEnemyThing)
            {
                guardarea.IsEnemyArea = true;
            }
            else
            {
                guardarea.IsEnemyArea = false;
            }

            guardarea.AddGuard(this);
        }

        /// <summary>
        /// Unregisters from the guard area when the NPC has one.
        /// </summary>
        public void RemoveGuardArea()
        {
            if (GuardAreaId <= 0) { return; }
            var guardarea = AreaMgr.Instance.FindAreaByID(GuardAreaId) as AreaGuard;
            guardarea.RemoveGuard(this);
        }
        #endregion NpcElite



        /// <summary>
        /// Saved under the short key "EED".
        /// </summary>
        [JsonProperty("EED")]
        EliteEnemy EliteEnemyData;
        [JsonProperty]
        public int GuardAreaId;



        /// <summary>
        /// A runtime reference resolved from FollowID after load.
        /// </summary>
        public Npc followNpc;//外部获得
        [JsonProperty]
        public int FollowID;//用来跨存档存储

        /// <summary>
        /// Follower holds IDs of NPCs that chose this NPC as their target. Following is the ordered
        /// queue actually walking behind it, where each entry follows the one before it.
        /// </summary>
        [JsonProperty]
        public List<int> Follower;
        [JsonProperty]
        public List<int> Following;

        /// <summary>
        /// Leaves the queue and the target's follower list. It assumes followNpc is set whenever
        /// FollowID is non-zero.
        /// </summary>
        public void ClearFollow()
        {
            if (FollowID == 0)
                return;
            StopFollowing();
            FollowID = 0;
            followNpc.Follower.Remove(ID);
            followNpc = null;
        }
        /// <summary>
        /// Only valid player NPCs can be followed. An earlier target is cleared first, so an NPC
        /// has at most one.
        /// </summary>
        public void SetFollow(Npc npcToFollow)
        {
            ClearFollow();
            if (npcToFollow == null)
                return;
            if (!npcToFollow.IsPlayerThing || !npcToFollow.IsValid)
                return;

            FollowID = npcToFollow.ID;
            if (npcToFollow.Follower == null)
                npcToFollow.Follower = new List<int>();
            npcToFollow.Follower.Add(ID);
            followNpc = npcToFollow;
        }

        public void StartFollowing()
        {
            if (followNpc.Following == null)
                followNpc.Following = new List<int>();
            if (!followNpc.Following.Contains(ID))
                followNpc.Following.Add(ID);
        }
        /// <summary>
        /// When the NPC leaves the middle of the queue, the NPC that took its place has its follow
        /// job interrupted so it picks up its new leader.
        /// </summary>
        public void StopFollowing()
        {
            if (followNpc.Following == null)
                return;

            int index = followNpc.Following.FindIndex(delegate (int v) { return v == ID; });
            if (index < 0)
                return;

            followNpc.Following.RemoveAt(index);
            if (followNpc.Following.Count > index)
            {
                Npc leader = ThingMgr.Instance.FindThingByID(followNpc.Following[index]) as Npc;
                if (leader.JobEngine.CurJob is JobFollow)
                    leader.JobEngine.InterruptJob("prev cancel follow", true);
            }

            if (JobEngine.CurJob is JobFollow)
                JobEngine.InterruptJob("StopFollowing", true);
        }

        /// <summary>
        /// Queue [7, 9, 12]: NPC 7 follows this NPC, 9 follows 7, and 12 follows 9. An ID not in
        /// the queue returns null.
        /// </summary>
        public Npc FindFollowTarget(int followerID)
        {
            if (Following == null)
                return null;
            int index = Following.FindIndex(delegate (int v) { return v == followerID; });
            if (index < 0)
                return null;
            if (index == 0)
                return this;
            return ThingMgr.Instance.FindThingByID(Following[index - 1]) as Npc;
        }

        private void OnAfterLoad_Follow()
        {
            if (FollowID > 0)//主角ID
                followNpc = ThingMgr.Instance.FindThingByID(FollowID) as Npc;
        }

        /// <summary>
        /// Death and destruction release this NPC's own target and every NPC following it,
        /// iterating backwards because ClearFollow removes entries from Follower.
        /// </summary>
        private void DoDeath_Follow()
        {
            ClearFollow();
            if (Follower != null)
                for (int i = Follower.Count - 1; i >= 0; --i)
                    (ThingMgr.Instance.FindThingByID(Follower[i]) as Npc).ClearFollow();
        }

        private void OnDestory_Follow()
        {
            ClearFollow();
            if (Follower != null)
                for (int i = Follower.Count - 1; i >= 0; --i)
                    (ThingMgr.Instance.FindThingByID(Follower[i]) as Npc).ClearFollow();
        }
        /// <summary>
        /// Special drop keys that are used up when the NPC dies.
        /// </summary>
        [JsonProperty]
        public List<string> OneOffDrops;
        [JsonProperty]
        public bool bDaNeng;
        [JsonProperty]
        public List<string> DNModifiers;
        [JsonProperty]
        public List<float> DNModifierScales;
        /// <summary>
        /// The workspace slot inside InBuilding, with -1 meaning none.
        /// </summary>
        [JsonProperty]
        private int m_nWorkSpaceIndex = -1;
        /// <summary>
        /// Each key is dropped once, then the list is cleared.
        /// </summary>
        public void DropOneOffDrop()
        {
            if (OneOffDrops == null) return;

            foreach (var d in OneOffDrops)
            {
                SpNpcMgr.Instance.SpDrop(d, this);
            }
            OneOffDrops = null;
        }

        /// <summary>
        /// Fighting is possible unless the target flies and this NPC is grounded and cannot fly. In
        /// that case only a bow lets it reach.
        /// </summary>
        public bool CheckFightFly(Npc target)
        {
            if (this.IsFlying) return true;
            if (!target.IsFlying) return true;
            if (CanFly) return true;

            ItemThing defaultItem = Equip.GetWeapon();

            if (defaultItem != null && defaultItem.def.Item.Equip.WeaponKind == g_emWeaponKind.Bow)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tint of the buff icon that stands for the worn clothes (Panel_ThingInfo): the clothes'
        /// colour as the model wears it; white without clothes or when they keep their own art.
        /// </summary>
        public Color ArmorIconColor
        {
            get { return Equip?.GetEquip(g_emEquipType.Clothes)?.GetEquptColor() ?? Color.white; }
        }

        /// <summary>
        /// Tint of the buff icon that stands for the held weapon, as ArmorIconColor for clothes.
        /// </summary>
        public Color WeaponIconColor
        {
            get { return Equip?.GetEquip(g_emEquipType.Weapon)?.GetEquptColor() ?? Color.white; }
        }
    }
}
