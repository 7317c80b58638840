/*
 * Implements the shared lifecycle of a timed, stackable NPC modifier described by a ModifierDef.
 * Init binds the def and an optional Lua helper. Enter applies every effect to the owner and
 * records the ids of created damages, moods, child modifiers and favour labels, so that Leave can
 * later reverse them. UpdateStack and UpdateStackData add or remove one def's worth of per-stack
 * effects for each stack gained or lost. Step expires stacks by time, job, room or a locked thing,
 * and applies material and effect overrides once the NPC view exists. GetSaveData, LoadSaveData
 * and AfterLoad persist the def identity and the Lua state across saves.
 */
#define ASSERTS_AND_ERRORS
#pragma warning disable 1591

namespace XiaWorld.Modifier
{
    using XLua;
    using XiaWorld.Modifier;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Newtonsoft.Json;
    
    
    /// <summary>
    /// Abstract base for modifiers on an NPC. Subclasses hook in through OnInit, OnEnter, OnLeave,
    /// OnStackChange, OnStep and OnAfterLoad. With MemberSerialization.OptIn, only members marked
    /// JsonProperty are serialized. Mgr, def, helper, ApplyView and the material caches are
    /// therefore not stored, and they come back null, false or empty after deserialization.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [Newtonsoft.Json.JsonObjectAttribute(MemberSerialization=Newtonsoft.Json.MemberSerialization.OptIn)]
    public abstract class ModifierBase : XiaWorld.SaveLoad.SLClassDataAddion<XiaWorld.SaveLoad.SL_Modifier>
    {

        /// <summary>
        /// Ids of NPCs that already received the favour labels during Enter. OnNpcFristMeet skips
        /// any NPC in this list, so a label is not applied twice to the same NPC.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<int> EnterNpcList = new System.Collections.Generic.List<int>();

        /// <summary>
        /// Multiplier applied to numeric effects: BaseFive values, property additions, damage
        /// values and map properties. Skill levels, skill exp and flags are not scaled. Enter only
        /// applies hair and NpcModPath changes when Scale is positive.
        /// </summary>
        [JsonPropertyAttribute()]
        public float Scale = 1;

        /// <summary>
        /// One game-time timestamp per stack, oldest first. Step measures expiry from AddTimes[0]
        /// and removes that entry whenever a stack expires.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<float> AddTimes = new System.Collections.Generic.List<float>();

        /// <summary>
        /// Ids of damages created by Enter and UpdateStackData. Leave removes each one, and a stack
        /// decrease pops them from the end.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<int> lisDamages;

        /// <summary>
        /// Ids of moods added by this modifier. UpdateTime refreshes them, and a stack decrease
        /// removes them from the front.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<int> lisMoods;

        /// <summary>
        /// Ids of child modifiers spawned from def.Modifiers. Leave removes each one through
        /// Mgr.RemoveModifier.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<int> lisModifier;

        /// <summary>
        /// Favour labels that other NPCs received toward the owner. Leave uses them to remove those
        /// labels.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<ModifierBase.LableData> lisGiveLables;

        /// <summary>
        /// Favour labels the owner received toward other NPCs. Leave uses them to remove those
        /// labels.
        /// </summary>
        [JsonPropertyAttribute()]
        public System.Collections.Generic.List<ModifierBase.LableData> lisGetLables;

        /// <summary>
        /// Per-instance override for the display name. GetName falls back to def.DisplayName when
        /// this is null or empty.
        /// </summary>
        [JsonPropertyAttribute()]
        public string Name;

        [JsonPropertyAttribute()]
        public string Desc;

        /// <summary>
        /// Per-instance duration override. Zero means use the def's duration, as resolved by
        /// GetDuration.
        /// </summary>
        [JsonPropertyAttribute()]
        public float Duration;

        [JsonPropertyAttribute()]
        public int ID;

        /// <summary>
        /// When nonzero, Step expires a stack as soon as the owner's current job id differs from
        /// this value.
        /// </summary>
        [JsonPropertyAttribute()]
        public int LockJobID;

        [JsonPropertyAttribute()]
        public bool FightModifier;

        /// <summary>
        /// Hair id saved before Enter changed the hair. Leave restores it only when it is greater
        /// than zero.
        /// </summary>
        [JsonPropertyAttribute()]
        public int OldHair;

        /// <summary>
        /// When nonzero, Step expires a stack whenever the owner is not in the room with this id.
        /// </summary>
        [JsonPropertyAttribute()]
        public int BindRoom;

        /// <summary>
        /// When positive, Step expires a stack once the thing with this id can no longer be found
        /// or is dead.
        /// </summary>
        [JsonPropertyAttribute()]
        public int LockThingID;

        /// <summary>
        /// Set by DoApplyView. It is not serialized, so after a load Step re-applies the view
        /// overrides on its next tick.
        /// </summary>
        public bool ApplyView;

        /// <summary>
        /// Original material float values, captured before DoApplyView overwrote them. Leave writes
        /// them back.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, float> MatFloatChange = new System.Collections.Generic.Dictionary<string, float>();

        private System.Collections.Generic.Dictionary<string, Color> MatColorChange = new System.Collections.Generic.Dictionary<string, Color>();

        /// <summary>
        /// Effect objects bound to the NPC view by DoApplyView. Leave unbinds and destroys them.
        /// </summary>
        private System.Collections.Generic.List<GameObject> EffectObjs = new System.Collections.Generic.List<GameObject>();

        /// <summary>
        /// Save record kept between LoadSaveData and AfterLoad so that AfterLoad can restore the
        /// Lua state. AfterLoad clears it afterwards.
        /// </summary>
        private XiaWorld.SaveLoad.SL_Modifier _data;

        protected ModifierBase()
        {
        }

        /// <summary>
        /// Definition that drives all effects. It is set by Init or LoadSaveData, and most methods
        /// dereference it without a null check.
        /// </summary>
        public XiaWorld.ModifierDef def
        {
            get;
            private set;
        }

        /// <summary>
        /// Property manager of the owning NPC. It is assigned in Enter or AfterLoad, so methods
        /// that use Mgr.me need one of those to have run first.
        /// </summary>
        public XiaWorld.NpcPropertyMgr Mgr
        {
            get;
            private set;
        }

        /// <summary>
        /// Set to true on modifiers that another modifier spawned in Enter through def.Modifiers.
        /// </summary>
        [JsonPropertyAttribute()]
        public bool IsAdditional
        {
            get;
            set;
        }

        /// <summary>
        /// Cleared by Kill, or by Step when the stack count reaches zero or a single remaining
        /// stack expires. Step does nothing while this is false.
        /// </summary>
        [JsonPropertyAttribute()]
        public bool IsVaild
        {
            get;
            protected set;
        }

        /// <summary>
        /// Current stack count. Init sets it to 1, and UpdateStack keeps it between 0 and
        /// def.MaxStack.
        /// </summary>
        [JsonPropertyAttribute()]
        public int Stack
        {
            get;
            private set;
        }

        /// <summary>
        /// True once Enter has finished. OnNpcFristMeet ignores events while it is false.
        /// </summary>
        [JsonPropertyAttribute()]
        public bool IsEnter
        {
            get;
            private set;
        }

        /// <summary>
        /// Lua-side script object created from def.LuaClassName. It receives Enter, Step,
        /// UpdateStack, Leave and save/load calls.
        /// </summary>
        public XiaWorld.Modifier.ModifierHelper helper
        {
            get;
            private set;
        }

        /// <summary>
        /// Text summary of the applied effects. Enter builds it only when called with makedesc
        /// true, and resets it to null otherwise.
        /// </summary>
        public string ModifierDesc
        {
            get;
            private set;
        }

        public string GetName()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            return def.DisplayName;
        }

        /// <summary>
        /// Refreshes the newest stack by setting its timestamp to the current game time, which
        /// delays that stack's expiry. The oldest entry, which drives Step, changes only when there
        /// is a single stack. The method also asks the mood manager to update every recorded mood.
        /// </summary>
        public void UpdateTime()
        {
            if (AddTimes.Count > 0)
            {
                AddTimes[AddTimes.Count - 1] = World.Instance.TolSecond;
            }
            if (lisMoods != null)
            {
                System.Collections.Generic.List<int>.Enumerator enumerator = lisMoods.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        int id = enumerator.Current;
                        Mgr.MoodData.UpdateMood(id);
                    }
                }
                finally
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the per-instance description override, or def.Desc when the override is null or
        /// empty.
        /// </summary>
        public string GetDesc()
        {
            if (!string.IsNullOrEmpty(Desc))
            {
                return Desc;
            }
            return def.Desc;
        }

        /// <summary>
        /// Duration is resolved in priority order: a nonzero instance Duration, then zero if there
        /// is no def, then a nonzero def.Duration, and finally a value computed from
        /// def.DurationProperty for the owner. The last branch requires Mgr to be set. A result of
        /// zero or below means the stack never expires by time.
        /// </summary>
        public float GetDuration()
        {
            if (Duration != 0)
            {
                return Duration;
            }
            if (def == null)
            {
                return 0;
            }
            if (def.Duration != 0)
            {
                return def.Duration;
            }
            return GameDefine.GetValueFromSting(def.DurationProperty, Mgr.me);
        }

        /// <summary>
        /// Stores the owner id when Mgr is set, along with exactly one def identity: the feature
        /// name first, then the experience name, and otherwise the def name. LoadSaveData resolves
        /// the def in the same priority order. The Lua helper's state is saved as a string.
        /// </summary>
        public override XiaWorld.SaveLoad.SL_Modifier GetSaveData()
        {
            XiaWorld.SaveLoad.SL_Modifier result = new XiaWorld.SaveLoad.SL_Modifier();
            if (Mgr != null)
            {
                result.OwnerID = Mgr.me.ID;
            }
            if (!string.IsNullOrEmpty(def.FromFeature))
            {
                result.FromFeature = def.FromFeature;
            }
            else
            {
                if (!string.IsNullOrEmpty(def.FromExperience))
                {
                    result.FromExperience = def.FromExperience;
                }
                else
                {
                    result.DefName = def.Name;
                }
            }
            if (helper != null)
            {
                result.LuaSave = helper.GetSaveData();
            }
            return result;
        }

        /// <summary>
        /// Resolves def from the save record without touching the owner. AfterLoad must be called
        /// afterwards to attach the manager and consume the stored record.
        /// </summary>
        public override void LoadSaveData(XiaWorld.SaveLoad.SL_Modifier data)
        {
            if (!string.IsNullOrEmpty(data.FromFeature))
            {
                def = ModifierMgr.Instance.GetDefFromFeature(XiaWorld.NpcMgr.Instance.FeatureMgr.GetDef(data.FromFeature));
            }
            else
            {
                if (!string.IsNullOrEmpty(data.FromExperience))
                {
                    def = ModifierMgr.Instance.GetDefFromExperience(XiaWorld.NpcMgr.Instance.ExperienceMgr.GetDef(data.FromExperience));
                }
                else
                {
                    def = ModifierMgr.Instance.GetDef(data.DefName);
                }
            }
            _data = data;
        }

        /// <summary>
        /// Second phase of loading. Effects are not re-applied here; the loaded fields are expected
        /// to describe an already-applied state. A def that could not be resolved kills the
        /// modifier and returns before the Lua state is read.
        /// </summary>
        public void AfterLoad(XiaWorld.NpcPropertyMgr mgr)
        {
            Mgr = mgr;
            if (def == null)
            {
                Kill();
                return;
            }
            // The helper is recreated only when the def names a Lua class. Its saved state is
            // restored from _data, which LoadSaveData must have set.
            if (!string.IsNullOrEmpty(def.LuaClassName) && helper == null)
            {
                helper = ModifierMgr.Instance.GetModifierScript(def.LuaClassName);
                if (!string.IsNullOrEmpty(_data.LuaSave))
                {
                    helper.LoadData(this, Mgr.me, _data.LuaSave);
                }
            }
            // Drops the save record so that it is used only once.
            _data = null;
            OnAfterLoad();
            // Registers the first-meet handler again, because event registrations are not part of
            // the saved data.
            XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.FristMeet, OnNpcFristMeet);
        }

        protected virtual void OnAfterLoad()
        {
        }

        /// <summary>
        /// Prepares a fresh modifier with one stack, valid and not yet entered. It must run before
        /// Enter, which reads def. The helper is created only if one does not already exist.
        /// </summary>
        public void Init(XiaWorld.ModifierDef _def)
        {
            IsVaild = true;
            Stack = 1;
            def = _def;
            IsEnter = false;
            if (!string.IsNullOrEmpty(def.LuaClassName) && helper == null)
            {
                helper = ModifierMgr.Instance.GetModifierScript(def.LuaClassName);
            }
            OnInit();
        }

        /// <summary>
        /// Applies a signed change to Stack and reports the actual delta to UpdateStackData. Gains
        /// are capped at def.MaxStack, and losses are floored at zero. For example, with MaxStack 3
        /// and Stack 1, a call with +5 yields a delta of +2, Stack becomes 3, and two timestamps
        /// are added. With Stack 2, a call with -5 leaves Stack at 0 and a delta of -2. Losses do
        /// not trim AddTimes; Step removes those entries.
        /// </summary>
        public void UpdateStack(int stack)
        {
            if (stack == 0)
            {
                return;
            }
            int old = Stack;
            // Caps the requested increase at the remaining room below MaxStack. Negative requests
            // always pass this cap when Stack is at most MaxStack.
            stack = Mathf.Min(def.MaxStack - Stack, stack);
            Stack += stack;
            Stack = Mathf.Max(0, Stack);
            // Recomputes the change as the difference actually applied, after the zero floor.
            stack = Stack - old;
            UpdateStackData(stack);
            // Subclasses receive the previous count and can read the new one from Stack.
            OnStackChange(old);
            if (stack > 0)
            {
                for (int i = 0; i < stack; i++)
                {
                    AddTimes.Add(World.Instance.TolSecond);
                }
            }
        }

        /// <summary>
        /// Handler for the first-meet event. Objs[0] is the NPC that the owner met. Favour labels
        /// from the def are applied to that NPC in both directions, just as Enter applied them to
        /// the NPCs present at the time.
        /// </summary>
        private void OnNpcFristMeet(XiaWorld.Thing t, params object[] objs)
        {
            if (!IsEnter)
            {
                return;
            }
            if (t != Mgr.me)
            {
                return;
            }
            XiaWorld.Npc npc = ((XiaWorld.Npc)(objs[0]));
            // Skips the owner itself, and any NPC that is invalid, dead, a corpse, in a tomb, not
            // of the Wisdom race, or already covered by Enter.
            if ((((((((npc == t) || !npc.IsValid) || npc.IsDeath) || npc.IsCorpse) || npc.InTomb)
                        || (npc.Race.RaceType != XiaWorld.g_emNpcRaceType.Wisdom)) || EnterNpcList.Contains(npc.ID)))
            {
                return;
            }
            if (def.GiveFavours != null)
            {
                for (int i = 0; i < def.GiveFavours.Count; i++)
                {
                    string name = def.GiveFavours[i];
                    // Gives the met NPC a favour label toward the owner. A null result means no
                    // label was created, and nothing is recorded for Leave.
                    XiaWorld.NpcRelation.NpcRelationData.FavourLable lable = npc.PropertyMgr.RelationData.AddFavour(Mgr.me, name, null);
                    if (lable != null)
                    {
                        if (lisGiveLables == null)
                        {
                            lisGiveLables = new System.Collections.Generic.List<ModifierBase.LableData>();
                        }
                        lisGiveLables.Add(new ModifierBase.LableData(lable));
                    }
                }
            }
            if (def.GetFavours != null)
            {
                for (int i = 0; i < def.GetFavours.Count; i++)
                {
                    string name = def.GetFavours[i];
                    // This is the opposite direction: the owner gains a label toward the met NPC.
                    XiaWorld.NpcRelation.NpcRelationData.FavourLable lable = Mgr.me.PropertyMgr.RelationData.AddFavour(npc, name, null);
                    if (lable != null)
                    {
                        if (lisGetLables == null)
                        {
                            lisGetLables = new System.Collections.Generic.List<ModifierBase.LableData>();
                        }
                        lisGetLables.Add(new ModifierBase.LableData(lable));
                    }
                }
            }
        }

        /// <summary>
        /// Applies every effect of the def for the first stack, and records what Leave needs to
        /// undo it. Init must have run. Passing makedesc true also builds ModifierDesc, one line
        /// per nonzero effect.
        /// </summary>
        public void Enter(XiaWorld.NpcPropertyMgr mgr, bool makedesc = false)
        {
            // Timestamp for the initial stack. UpdateStack adds one timestamp for each additional
            // stack.
            AddTimes.Add(World.Instance.TolSecond);
            XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.FristMeet, OnNpcFristMeet);
            Mgr = mgr;
            ModifierDesc = null;
            if (def.ModScale != 0)
            {
                Mgr.me.ScaleAdd += def.ModScale;
            }
            // For a player-owned NPC, fog is cleared on its map immediately. Otherwise a waiting
            // flag is set on the NPC.
            if (def.NoFog > 0)
            {
                if (Mgr.me.IsPlayerThing)
                {
                    Mgr.me.map.SetNoFog();
                }
                else
                {
                    Mgr.me.AddSpecialFlag(XiaWorld.g_emNpcSpecailFlag.NoFog_Wait4Use, 1);
                }
            }
            // Hair changes apply only to Human NPCs with a positive Scale. The default hair id is
            // 8, or 6 for females. A def.Hair of 1 replaces the default hair with a random one,
            // and -1 forces the default. In both cases the previous id goes into OldHair so that
            // Leave can restore it.
            if (((def.Hair != 0) && (Mgr.me.Race.Name == "Human")) && (Scale > 0))
            {
                int hairID = 8;
                if (((mgr.me.Sex == XiaWorld.g_emNpcSex.Female)))
                {
                    hairID = 6;
                }
                if (((def.Hair == 1) && (mgr.me.HairID == hairID)))
                {
                    OldHair = hairID;
                    mgr.me.HairID = World.RandomRange(1, ((mgr.me.Sex == XiaWorld.g_emNpcSex.Male) ? 11 : 6));
                    if (mgr.me.view != null)
                    {
                        mgr.me.view.needUpdateMod = true;
                    }
                }
                if (((def.Hair == -1) && (mgr.me.HairID != hairID)))
                {
                    OldHair = mgr.me.HairID;
                    mgr.me.HairID = hairID;
                    if (mgr.me.view != null)
                    {
                        mgr.me.view.needUpdateMod = true;
                    }
                }
            }
            if (((!string.IsNullOrEmpty(def.NpcModPath) && (Mgr.me.Race.Name == "Human")) && (Scale > 0)))
            {
                Mgr.me.AddNpcModPath(def.NpcModPath);
                if (Mgr.me.view != null)
                {
                    Mgr.me.view.needUpdateMod = true;
                }
            }
            // BaseFive is a comma-separated list of floats. Position i maps to base property type
            // i. For example, "1,0,-2" with Scale 2 adds +2 to type 0 and -4 to type 2. Values are
            // parsed with the invariant culture, so a dot is the decimal separator.
            if (!string.IsNullOrEmpty(def.BaseFive))
            {
                string[] splits = def.BaseFive.Split(new char[] {
                            ','});
                for (int i = 0; i < splits.Length; i++)
                {
                    float v = float.Parse(splits[i], System.Globalization.CultureInfo.InvariantCulture);
                    Mgr.BaseData.AddAddion(((XiaWorld.g_emNpcBasePropertyType)(i)), (v * this.Scale), 0);
                    if ((makedesc && (v != 0)))
                    {
                        ModifierDesc = (ModifierDesc + string.Format("{0}{1}  {2:F1}\n", ((v >= 0) ? "+" : string.Empty), XiaWorld.GameDefine.GetBasePropertyName(((XiaWorld.g_emNpcBasePropertyType)(i))), (v * this.Scale)));
                    }
                }
            }
            // Each property entry carries four additions, all scaled by Scale: AddV, AddP, BAddV
            // and BAddP. Leave and UpdateStackData use the same four fields.
            if (def.Properties != null)
            {
                for (int i = 0; i < def.Properties.Count; i++)
                {
                    ModifierPropertyData mpd = def.Properties[i];
                    if (makedesc)
                    {
                        ModifierDesc = (ModifierDesc + (PropertyMgr.Instance.GetPropertyAddtionDesc(mpd.Name, mgr.me, (mpd.AddV * this.Scale), (mpd.AddP * this.Scale), (mpd.BAddV * this.Scale), (mpd.BAddP * this.Scale)) + "\n"));
                    }
                    Mgr.ModifierProperty(mpd.Name, (mpd.AddV * this.Scale), (mpd.AddP * this.Scale), (mpd.BAddV * this.Scale), (mpd.BAddP * this.Scale));
                }
            }
            // Skill level, exp and level-over additions use the raw def values without Scale. Each
            // one is applied only when it is nonzero.
            if (def.Skills != null)
            {
                for (int i = 0; i < def.Skills.Count; i++)
                {
                    ModifierSkillData skill = def.Skills[i];
                    if (skill.Level != 0)
                    {
                        Mgr.SkillData.AddSkillLevelAddion(skill.Name, skill.Level);
                        if (makedesc)
                        {
                            ModifierDesc = (ModifierDesc + string.Format(TFMgr.Get("{0}{1}  {2}等级\n"), ((skill.Level >= 0) ? "+" : string.Empty), skill.Level, XiaWorld.GameDefine.GetSkillName(skill.Name, (mgr.me.Rank == XiaWorld.g_emNpcRank.Disciple))));
                        }
                    }
                    if (skill.Exp != 0)
                    {
                        Mgr.SkillData.AddSkillExp(skill.Name, skill.Exp);
                        if (makedesc)
                        {
                            ModifierDesc = (ModifierDesc + string.Format(TFMgr.Get("{0}{1}  {2}经验\n"), ((skill.Exp >= 0) ? "+" : string.Empty), skill.Exp, XiaWorld.GameDefine.GetSkillName(skill.Name, (mgr.me.Rank == XiaWorld.g_emNpcRank.Disciple))));
                        }
                    }
                    if (skill.LevelOver != 0)
                    {
                        Mgr.SkillData.AddSkillLevelOverAddion(skill.Name, skill.LevelOver);
                        if (makedesc)
                        {
                            ModifierDesc = (ModifierDesc + string.Format(TFMgr.Get("{0}{1}  {2}等级(提高上限)\n"), ((skill.LevelOver >= 0) ? "+" : string.Empty), skill.LevelOver, XiaWorld.GameDefine.GetSkillName(skill.Name, (mgr.me.Rank == XiaWorld.g_emNpcRank.Disciple))));
                        }
                    }
                }
            }
            if (((def.BanJobs != null) && (def.BanJobs.Count > 0)))
            {
                for (int i = 0; i < def.BanJobs.Count; i++)
                {
                    XiaWorld.g_emBehaviourWorkKind kind = def.BanJobs[i];
                    bool ban = Mgr.BanJob(kind, true);
                }
            }
            if (def.BanBodyParts != null)
            {
                for (int i = 0; i < def.BanBodyParts.Count; i++)
                {
                    string bparts = def.BanBodyParts[i];
                    Mgr.BodyData.CutPart(bparts, false, null);
                }
            }
            // Child modifiers are added with this modifier's Scale and flagged as additional.
            // Their ids are collected so that Leave can remove them.
            if (def.Modifiers != null)
            {
                lisModifier = new System.Collections.Generic.List<int>();
                for (int i = 0; i < def.Modifiers.Count; i++)
                {
                    string am = def.Modifiers[i];
                    XiaWorld.Modifier.ModifierBase editm = Mgr.AddModifier(am, Scale, false, 1);
                    editm.IsAdditional = true;
                    lisModifier.Add(editm.ID);
                }
            }
            if (def.GlobleModifiers != null)
            {
                for (int i = 0; i < def.GlobleModifiers.Count; i++)
                {
                    string gm = def.GlobleModifiers[i];
                    World.Instance.map.AddGlobleModifier(gm);
                }
            }
            // Damages are created at Value times Scale, and their ids are kept for Leave and for
            // stack decreases. A null damage is skipped.
            if (def.Damages != null)
            {
                lisDamages = new System.Collections.Generic.List<int>();
                for (int i = 0; i < def.Damages.Count; i++)
                {
                    ModifierDamageData damageData = def.Damages[i];
                    XiaWorld.NpcBodyData.NpcDamage dama = Mgr.BodyData.AddDamage(damageData.Part, damageData.Damage, (damageData.Value * this.Scale), false, false, 0, 0);
                    if (dama != null)
                    {
                        lisDamages.Add(dama.ID);
                    }
                }
            }
            if (def.Moods != null)
            {
                lisMoods = new System.Collections.Generic.List<int>();
                for (int i = 0; i < def.Moods.Count; i++)
                {
                    string md = def.Moods[i];
                    XiaWorld.NpcMoodMgr.NpcMood mood = Mgr.me.AddMood(md, string.Empty);
                    if (mood != null)
                    {
                        lisMoods.Add(mood.ID);
                    }
                }
            }
            // Every live NPC other than the owner receives each listed favour label toward the
            // owner. Each such NPC is added to EnterNpcList, which keeps OnNpcFristMeet from
            // applying the labels again later.
            if (def.GiveFavours != null)
            {
                for (int i = 0; i < def.GiveFavours.Count; i++)
                {
                    string name = def.GiveFavours[i];
                    for (int j = 0; j < XiaWorld.ThingMgr.Instance.NpcList.Count; j++)
                    {
                        XiaWorld.Npc npc = XiaWorld.ThingMgr.Instance.NpcList[j];
                        if ((((((npc == null) || !npc.IsValid) || (npc == mgr.me)) || npc.IsDeath) || npc.IsCorpse)
                                    || npc.InTomb)
                        {
                            continue;
                        }

                        if (!EnterNpcList.Contains(npc.ID))
                        {
                            EnterNpcList.Add(npc.ID);
                        }
                        XiaWorld.NpcRelation.NpcRelationData.FavourLable lable = npc.PropertyMgr.RelationData.AddFavour(mgr.me, name, null);
                        if (lable != null)
                        {
                            if (lisGiveLables == null)
                            {
                                lisGiveLables = new System.Collections.Generic.List<ModifierBase.LableData>();
                            }
                            lisGiveLables.Add(new ModifierBase.LableData(lable));
                        }
                    }
                }
            }
            // Mirror of the previous block: the owner gains each listed favour label toward every
            // live NPC.
            if (def.GetFavours != null)
            {
                for (int i = 0; i < def.GetFavours.Count; i++)
                {
                    string name = def.GetFavours[i];
                    for (int j = 0; j < XiaWorld.ThingMgr.Instance.NpcList.Count; j++)
                    {
                        XiaWorld.Npc npc = XiaWorld.ThingMgr.Instance.NpcList[j];
                        if (((((!npc.IsValid || (npc == mgr.me)) || npc.IsDeath) || npc.IsCorpse) || npc.InTomb))
                        {
                            continue;
                        }

                        if (!EnterNpcList.Contains(npc.ID))
                        {
                            EnterNpcList.Add(npc.ID);
                        }
                        XiaWorld.NpcRelation.NpcRelationData.FavourLable lable = mgr.me.PropertyMgr.RelationData.AddFavour(npc, name, null);
                        if (lable != null)
                        {
                            if (lisGetLables == null)
                            {
                                lisGetLables = new System.Collections.Generic.List<ModifierBase.LableData>();
                            }
                            lisGetLables.Add(new ModifierBase.LableData(lable));
                        }
                    }
                }
            }
            // Special flags, world flags and map properties are counters increased by one stack's
            // worth here. Leave subtracts Stack times the same amount.
            if (def.SpecialFlags != null)
            {
                for (int i = 0; i < def.SpecialFlags.Count; i++)
                {
                    XiaWorld.g_emNpcSpecailFlag sflag = def.SpecialFlags[i];
                    Mgr.me.AddSpecialFlag(sflag, 1);
                }
            }
            if (def.WorldFlags != null)
            {
                for (int i = 0; i < def.WorldFlags.Count; i++)
                {
                    XiaWorld.g_emWorldFlag sflag = def.WorldFlags[i];
                    mgr.me.world.AddFlag(sflag, 1);
                }
            }
            if (def.MapProperties != null)
            {
                for (int i = 0; i < def.MapProperties.Count; i++)
                {
                    MapPropertyData propD = def.MapProperties[i];
                    mgr.me.map.AddMapProperty(propD.Name, (propD.Value * this.Scale));
                }
            }
            // The Lua helper runs after all data-driven effects are in place, followed by the
            // subclass hook. IsEnter is set only after both have run.
            if (helper != null)
            {
                helper.Enter(this, mgr.me);
            }

            OnEnter();
            IsEnter = true;
            // The boolean argument is false on entry and true in Leave.
            XiaWorld.EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.ModifierEvent, Mgr.me, new object[] {
                        def.Name,
                        false});
            // When the def has no positive MaxStack, the first-meet handler registered above is
            // removed again. As a result, such modifiers do not give favours to NPCs met later.
            if (def.MaxStack <= 0)
            {
                XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.FristMeet, OnNpcFristMeet);
            }
            XiaWorld.EventMgr.Instance.FightDriverEventTrigger(XiaWorld.g_emFightDriverEvent.ModifierAdd, Mgr.me, 0, 0, def.Name);
        }

        /// <summary>
        /// Reverses Enter and all stack changes by subtracting each per-stack effect Stack times.
        /// For example, with BaseFive value 2, Scale 1.5 and three stacks, Enter adds 3,
        /// UpdateStack(+2) adds 6, and Leave subtracts 2 × 1.5 × 3 = 9. Effects that were recorded
        /// by id are removed id by id. Without a def, nothing is undone.
        /// </summary>
        public void Leave()
        {
            if (def == null)
            {
                return;
            }
            if (def.ModScale != 0)
            {
                Mgr.me.ScaleAdd -= def.ModScale;
            }
            if (OldHair > 0)
            {
                Mgr.me.HairID = OldHair;
                if (Mgr.me.view != null)
                {
                    Mgr.me.view.needUpdateMod = true;
                }
            }
            if (((!string.IsNullOrEmpty(def.NpcModPath) && (Mgr.me.Race.Name == "Human")) && (Scale > 0)))
            {
                Mgr.me.RemoveNpcModPath(def.NpcModPath);
                if (Mgr.me.view != null)
                {
                    Mgr.me.view.needUpdateMod = true;
                }
            }
            if (!string.IsNullOrEmpty(def.BaseFive))
            {
                string[] splits = def.BaseFive.Split(new char[] {
                            ','});
                for (int i = 0; i < splits.Length; i++)
                {
                    float v = float.Parse(splits[i], System.Globalization.CultureInfo.InvariantCulture);
                    // Negating the per-stack value and multiplying by Stack cancels both the Enter
                    // addition and any UpdateStackData additions.
                    Mgr.BaseData.AddAddion(((XiaWorld.g_emNpcBasePropertyType)(i)), ((((-v * Scale) 
                                        * Stack)
                                        + 0)), 0);
                }
            }
            if (def.Properties != null)
            {
                for (int i = 0; i < def.Properties.Count; i++)
                {
                    ModifierPropertyData mpd = def.Properties[i];
                    Mgr.ModifierProperty(mpd.Name, (((-mpd.AddV * Scale) 
                                        * Stack)
                                        + 0), (((-mpd.AddP * Scale) 
                                        * Stack)
                                        + 0), (((-mpd.BAddV * Scale) 
                                        * Stack)
                                        + 0), (((-mpd.BAddP * Scale) 
                                        * Stack)
                                        + 0));
                }
            }
            if (def.Skills != null)
            {
                for (int i = 0; i < def.Skills.Count; i++)
                {
                    ModifierSkillData skill = def.Skills[i];
                    // Level is subtracted for every skill, including those with a zero level.
                    // Subtracting zero leaves the total unchanged.
                    Mgr.SkillData.AddSkillLevelAddion(skill.Name, (((-skill.Level * Stack)) + 0));
                    if (skill.LevelOver != 0)
                    {
                        Mgr.SkillData.AddSkillLevelOverAddion(skill.Name, (((-skill.LevelOver * Stack)) + 0));
                    }
                }
            }
            if (((def.BanJobs != null) && (def.BanJobs.Count > 0)))
            {
                for (int i = 0; i < def.BanJobs.Count; i++)
                {
                    XiaWorld.g_emBehaviourWorkKind kind = def.BanJobs[i];
                    bool ban = Mgr.BanJob(kind, false);
                }
            }
            if (def.BanBodyParts != null)
            {
                for (int i = 0; i < def.BanBodyParts.Count; i++)
                {
                    string bparts = def.BanBodyParts[i];
                    Mgr.BodyData.RevivePart(bparts);
                }
            }
            if (lisModifier != null)
            {
                for (int i = 0; i < lisModifier.Count; i++)
                {
                    int am = lisModifier[i];
                    Mgr.RemoveModifier(am, false);
                }
            }
            if (def.GlobleModifiers != null)
            {
                for (int i = 0; i < def.GlobleModifiers.Count; i++)
                {
                    string gm = def.GlobleModifiers[i];
                    World.Instance.map.RemoveGlobleModifier(gm);
                }
            }
            if (lisDamages != null)
            {
                for (int i = 0; i < lisDamages.Count; i++)
                {
                    int dama = lisDamages[i];
                    Mgr.BodyData.RemoveDamage(dama);
                }
            }
            if (lisMoods != null)
            {
                for (int i = 0; i < lisMoods.Count; i++)
                {
                    int mood = lisMoods[i];
                    Mgr.MoodData.RemoveMood(mood);
                }
            }
            if (lisGiveLables != null)
            {
                for (int i = 0; i < lisGiveLables.Count; i++)
                {
                    ModifierBase.LableData lable = lisGiveLables[i];
                    // Labels are located through the NPC id stored in LableData. An NPC that no
                    // longer exists is skipped, along with its label.
                    XiaWorld.Npc npc = XiaWorld.ThingMgr.Instance.FindThingByID(lable.OwnerID) as XiaWorld.Npc;
                    if (npc != null)
                    {
                        npc.PropertyMgr.RelationData.RemoveFavour(Mgr.me, lable.Name);
                    }
                }
            }
            if (lisGetLables != null)
            {
                for (int i = 0; i < lisGetLables.Count; i++)
                {
                    ModifierBase.LableData lable = lisGetLables[i];
                    XiaWorld.Npc npc = XiaWorld.ThingMgr.Instance.FindThingByID(lable.OwnerID) as XiaWorld.Npc;
                    if (npc != null)
                    {
                        Mgr.me.PropertyMgr.RelationData.RemoveFavour(npc, lable.Name);
                    }
                }
            }
            if (def.SpecialFlags != null)
            {
                for (int i = 0; i < def.SpecialFlags.Count; i++)
                {
                    XiaWorld.g_emNpcSpecailFlag sflag = def.SpecialFlags[i];
                    Mgr.me.SubSpecialFlag(sflag, Stack);
                }
            }
            if (def.WorldFlags != null)
            {
                for (int i = 0; i < def.WorldFlags.Count; i++)
                {
                    XiaWorld.g_emWorldFlag sflag = def.WorldFlags[i];
                    Mgr.me.world.AddFlag(sflag, (-1 * Stack));
                }
            }
            if (def.MapProperties != null)
            {
                for (int i = 0; i < def.MapProperties.Count; i++)
                {
                    MapPropertyData propD = def.MapProperties[i];
                    Mgr.me.map.AddMapProperty(propD.Name, ((-propD.Value * Scale) 
                                        * Stack));
                }
            }
            // The follow-up modifier is added after this one's effects are removed, at scale 1
            // with a single stack.
            if (!string.IsNullOrEmpty(def.EndModifier))
            {
                Mgr.me.AddModifier(def.EndModifier, 1, false, 1, 0);
            }
            // Restores the original material values and removes the bound effects. This happens
            // only if DoApplyView ran and the view is still initialized. Otherwise the caches are
            // left untouched.
            if (ApplyView && Mgr.me != null && Mgr.me.view != null && Mgr.me.view.inited)
            {
                if (MatFloatChange.Count > 0)
                {
                    foreach (var item in MatFloatChange)
                    {
                        Mgr.me.view.SetMatValue(item.Key, item.Value);
                    }
                    MatFloatChange.Clear();
                }
                if (MatColorChange.Count > 0)
                {
                    foreach (var item in MatColorChange)
                    {
                        Mgr.me.view.SetMatValue(item.Key, item.Value);
                    }
                    MatColorChange.Clear();
                }
                if (EffectObjs.Count > 0)
                {
                    if (Mgr.me.view != null)
                    {
                        Mgr.me.view.RemoveBindObj(EffectObjs);
                    }
                    foreach (var item in EffectObjs)
                    {
                        UnityEngine.Object.Destroy(item);
                    }
                    EffectObjs.Clear();
                }
            }
            // The helper gets its Leave call before it is destroyed. It is then cleared so that a
            // later Init or AfterLoad can create a new one.
            if (helper != null)
            {
                helper.Leave(this, Mgr.me);
                helper.Destory();
                helper = null;
            }
            OnLeave();
            // Unregisters the first-meet handler, so that no favours are applied after the
            // modifier has left.
            XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.FristMeet, OnNpcFristMeet);
            XiaWorld.EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.ModifierEvent, Mgr.me, new object[] {
                        def.Name,
                        true});
            XiaWorld.EventMgr.Instance.FightDriverEventTrigger(XiaWorld.g_emFightDriverEvent.ModifierRemove, Mgr.me, 0, 0, def.Name);
        }

        /// <summary>
        /// Adds (positive scount) or removes (negative scount) one def's worth of per-stack effects
        /// for each stack changed. Favours, child modifiers, hair, banned jobs and body parts are
        /// applied once in Enter and are not stacked. Skill exp is also not stacked.
        /// </summary>
        private void UpdateStackData(int scount)
        {
            if (!string.IsNullOrEmpty(def.BaseFive))
            {
                string[] splits = def.BaseFive.Split(new char[] {
                            ','});
                for (int i = 0; i < splits.Length; i++)
                {
                    float v = float.Parse(splits[i], System.Globalization.CultureInfo.InvariantCulture);
                    Mgr.BaseData.AddAddion(((XiaWorld.g_emNpcBasePropertyType)(i)), ((((v * Scale) 
                                        * scount)
                                        + 0)), 0);
                }
            }
            if (def.Properties != null)
            {
                for (int i = 0; i < def.Properties.Count; i++)
                {
                    ModifierPropertyData mpd = def.Properties[i];
                    Mgr.ModifierProperty(mpd.Name, (((mpd.AddV * Scale) 
                                        * scount)
                                        + 0), (((mpd.AddP * Scale) 
                                        * scount)
                                        + 0), (((mpd.BAddV * Scale) 
                                        * scount)
                                        + 0), (((mpd.BAddP * Scale) 
                                        * scount)
                                        + 0));
                }
            }
            if (def.Damages != null)
            {
                // Each stack adds one full set of def.Damages. A decrease pops up to one full set
                // of ids per stack from the end of lisDamages.
                for (int i = 0; i < Mathf.Abs(scount); i++)
                {
                    if (scount > 0)
                    {
                        for (int j = 0; j < def.Damages.Count; j++)
                        {
                            ModifierDamageData damageData = def.Damages[j];
                            XiaWorld.NpcBodyData.NpcDamage dama = Mgr.BodyData.AddDamage(damageData.Part, damageData.Damage, (damageData.Value * this.Scale), false, false, 0, 0);
                            if (dama != null)
                            {
                                lisDamages.Add(dama.ID);
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < def.Damages.Count && lisDamages.Count > 0; j++)
                        {
                            int disease = lisDamages[(lisDamages.Count - 1)];
                            Mgr.BodyData.RemoveDamage(disease);
                            lisDamages.RemoveAt((lisDamages.Count - 1));
                        }
                    }
                }
            }
            if (def.Skills != null)
            {
                for (int i = 0; i < def.Skills.Count; i++)
                {
                    ModifierSkillData skill = def.Skills[i];
                    Mgr.SkillData.AddSkillLevelAddion(skill.Name, ((skill.Level * scount)
                                        + 0));
                    if (skill.LevelOver != 0)
                    {
                        Mgr.SkillData.AddSkillLevelOverAddion(skill.Name, ((skill.LevelOver * scount)
                                        + 0));
                    }
                }
            }
            // Moods are added once per stack per listed mood. Removal takes -scount ×
            // def.Moods.Count ids from the front of the list; for example, two listed moods and
            // scount -1 remove the two oldest ids. Damages, by contrast, are removed from the end.
            if (def.Moods != null)
            {
                if (scount > 0)
                {
                    for (int i = 0; i < def.Moods.Count; i++)
                    {
                        string md = def.Moods[i];
                        for (int j = 0; j < scount; j++)
                        {
                            XiaWorld.NpcMoodMgr.NpcMood mood = Mgr.me.AddMood(md, string.Empty);
                            if (mood != null)
                            {
                                if (lisMoods == null)
                                {
                                    lisMoods = new System.Collections.Generic.List<int>();
                                }
                                lisMoods.Add(mood.ID);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < -scount * def.Moods.Count; i++)
                    {
                        if (((lisMoods != null) 
                                    && (lisMoods.Count > 0)))
                        {
                            Mgr.me.PropertyMgr.MoodData.RemoveMood(lisMoods[0]);
                            lisMoods.RemoveAt(0);
                        }
                    }
                }
            }
            if (def.SpecialFlags != null)
            {
                for (int i = 0; i < def.SpecialFlags.Count; i++)
                {
                    XiaWorld.g_emNpcSpecailFlag sflag = def.SpecialFlags[i];
                    Mgr.me.AddSpecialFlag(sflag, scount);
                }
            }
            if (def.WorldFlags != null)
            {
                for (int i = 0; i < def.WorldFlags.Count; i++)
                {
                    XiaWorld.g_emWorldFlag sflag = def.WorldFlags[i];
                    Mgr.me.world.AddFlag(sflag, scount);
                }
            }
            if (def.MapProperties != null)
            {
                for (int i = 0; i < def.MapProperties.Count; i++)
                {
                    MapPropertyData propD = def.MapProperties[i];
                    Mgr.me.map.AddMapProperty(propD.Name, ((propD.Value * Scale) 
                                        * scount));
                }
            }
            // The Lua helper receives the signed delta, not the new total.
            if (helper != null)
            {
                helper.UpdateStack(this, Mgr.me, scount);
            }
        }

        /// <summary>
        /// Per-tick update. It does nothing while the world is loading or the modifier is invalid.
        /// The helper and the subclass run their step first, so they can change Stack before the
        /// validity check. At most one stack expires per call.
        /// </summary>
        public void Step(float dt)
        {
            if (XiaWorld.WorldMgr.Instance.IsLoading)
            {
                return;
            }
            if (!IsVaild)
            {
                return;
            }
            if (helper != null)
            {
                helper.Step(this, Mgr.me, dt);
            }
            OnStep(dt);
            // A modifier with no stacks left, or with no def, becomes invalid without running the
            // expiry checks below.
            if (((Stack == 0) || (def == null)))
            {
                IsVaild = false;
                return;
            }
            bool lockThingHaveRemove = false;
            if (LockThingID > 0)
            {
                XiaWorld.Thing lock_tmp_thing = XiaWorld.ThingMgr.Instance.FindThingByID(LockThingID);
                if ((lock_tmp_thing == null || lock_tmp_thing.IsDeath))
                {
                    lockThingHaveRemove = true;
                }
            }
            // A stack ends when any of the following holds: the owner is not doing the locked job,
            // the owner is outside the bound room, the oldest timestamp is older than the
            // duration, or the locked thing is gone. For example, with a duration of 10 and stacks
            // added at 0 and 4, the first stack expires at time 10 and the second at time 14.
            float realDuration = GetDuration();
            if ((((((LockJobID != 0) && (LockJobID != Mgr.me.JobEngine.CurJobID))
                        || ((BindRoom != 0) && ((Mgr.me.AtRoom == null) || (Mgr.me.AtRoom.ID != BindRoom))))
                        || ((realDuration > 0) && ((World.Instance.TolSecond - AddTimes[0]) >= realDuration)))
                        || lockThingHaveRemove))
            {
                // The last stack is not removed through UpdateStack. Instead the modifier is only
                // marked invalid, and its effects stay until Leave runs.
                if (Stack == 1)
                {
                    IsVaild = false;
                }
                else
                {
                    UpdateStack(-1);
                }
                // Drops the timestamp of the expired stack so that the next oldest entry drives
                // the following expiry.
                AddTimes.RemoveAt(0);
            }
            // View overrides wait until the NPC view exists and is initialized. They are applied
            // once per instance.
            if ((!ApplyView && Mgr.me != null && Mgr.me.view != null && Mgr.me.view.inited))
            {
                DoApplyView();
            }
        }

        /// <summary>
        /// Applies material overrides and bound effects from the def to the owner's view, and
        /// caches the original values so that Leave can restore them. Callers must make sure the
        /// view exists; Step checks this before calling.
        /// </summary>
        public void DoApplyView()
        {
            ApplyView = true;
            if (def.MaterialDatas != null)
            {
                NpcView view = Mgr.me.view;
                foreach (XiaWorld.MaterialData mdat in def.MaterialDatas)
                {
                    // An entry without a Color string overrides a float parameter with Value.
                    // Otherwise the color is parsed from the HTML-style string. In both cases the
                    // current value is read first and cached under the material name.
                    if (string.IsNullOrEmpty(mdat.Color))
                    {
                        float v = view.GetMatFloatValue(mdat.Name);
                        MatFloatChange[mdat.Name] = v;
                        view.SetMatValue(mdat.Name, mdat.Value);
                    }
                    else
                    {
                        Color v = view.GetMatColorValue(mdat.Name);
                        MatColorChange[mdat.Name] = v;
                        view.SetMatValue(mdat.Name, GameUlt.HtmlString2Color(mdat.Color));
                    }
                }
            }
            if (def.EffectBind != null)
            {
                NpcView view = Mgr.me.view;
                foreach (XiaWorld.EffectBind ebin in def.EffectBind)
                {
                    // The effect binds to the named bone, or to "Root" when Bip is null or empty.
                    // Only objects that were actually created are tracked for cleanup.
                    GameObject go = view.BindMod(ebin.Path, (string.IsNullOrEmpty(ebin.Bip) ? "Root" : ebin.Bip), true, true, null, false);
                    if (go != null)
                    {
                        EffectObjs.Add(go);
                    }
                }
            }
        }

        /// <summary>
        /// Only marks the modifier invalid, and does so only once. Applied effects remain until
        /// Leave is called.
        /// </summary>
        public void Kill()
        {
            if (!IsVaild)
            {
                return;
            }
            IsVaild = false;
        }

        /// <summary>
        /// Returns the elapsed fraction of the oldest stack's duration, together with that
        /// duration. For example, with a duration of 20 and 5 seconds elapsed, it returns (0.25,
        /// 20). Modifiers without a positive duration return (0, -1).
        /// </summary>
        public UnityEngine.Vector2 GetCurDuration()
        {
            Vector2 v = new UnityEngine.Vector2(0, -1);
            float dur = GetDuration();
            if (dur > 0)
            {
                v.x = ((World.Instance.TolSecond - AddTimes[0]) 
                            / dur);
                v.y = dur;
            }
            return v;
        }

        // Called when the mod is create
        protected virtual void OnInit()
        {
        }

        // Called when the mod is applyed
        protected virtual void OnEnter()
        {
        }

        // Called when the mod is removed
        protected virtual void OnLeave()
        {
        }

        // Called when the mod's stack change
        protected virtual void OnStackChange(int old)
        {
        }

        // Called when logic step
        protected virtual void OnStep(float dt)
        {
        }

        /// <summary>
        /// Minimal record of a favour label: its def name and the id of an NPC. Leave uses this id
        /// to find the NPC whose relation data holds the label.
        /// </summary>
        public class LableData
        {

            public string Name;

            public int OwnerID;

            public LableData()
            {
            }

            public LableData(XiaWorld.NpcRelation.NpcRelationData.FavourLable lable)
            {
                this.Name = lable.def.Name;
                // Stores the id of the NPC referenced by the label, rather than a reference to the
                // NPC object.
                this.OwnerID = lable.npc.Get<Npc>().ID;
            }
        }
    }
}
