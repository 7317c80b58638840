/*
 * Gives Lua scripts a handle on one Npc, through queries and story-driven effects. Reads pass
 * straight through to the NPC or its PropertyMgr. Most effects also append a line through
 * GameDefine.AddTempDescLine, so a running story text collects what happened. Several effects
 * apply only to disciples and return silently otherwise. TriggerStory and AddMsg do nothing while
 * the inherited test flag is set. TriggerStory uses the secret and place fields to pick the story
 * location and then raises jump.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XLua;

namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    public class NpcLuaHelper : ThingLuaHelperBase
    {
        public Npc npcObj { get; private set; }
        /// <summary>
        /// When set, its Place overrides the place field as the location passed to TriggerStory.
        /// </summary>
        public SecretData secret;
        public string place;
        /// <summary>
        /// Set to true by TriggerStory once a story selection has been triggered.
        /// </summary>
        public bool jump;
        public NpcLuaHelper(Npc npc)
        {
            npcObj = npc;
        }

        /// <summary>
        /// Routes the base-class thing operations to this helper's NPC.
        /// </summary>
        protected override Thing thing
        {
            get { return npcObj; }
        }

        /// <summary>
        /// A hidden NPC cannot drop things onto the map, so the item is added to its award items
        /// instead, and the drop options are ignored.
        /// </summary>
        protected override void DropItem(ItemThing item, bool beFound = false, bool needcarry = true, bool noself = false, bool needclick = false,
            float carrywait = 0)
        {
            if (!npcObj.IsHide)
                base.DropItem(item, beFound, needcarry, noself, needclick, carrywait);
            else
                npcObj.AddAwardItem(item);
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// A level of 0 means "derive it": the school score is mapped through
        /// SchoolScore2EnemeyLevel and 2 is added. The five fb values are packed into one array.
        /// The joiner request is always queued, but it is dropped into play only when the NPC is
        /// not hidden.
        /// </summary>
        public void GrabJoiners(int count, int level, float fb1 = 0, float fb2 = 0, float fb3 = 0, float fb4 = 0, float fb5 = 0)
        {
            if (level == 0)
                level = (int) GameDefine.GetValueByMap(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score) + 2;
            float[] fb = { fb1, fb2, fb3, fb4, fb5 };
            npcObj.AddGrabJoiner(new Npc.GrabJoiner { count = count, fb = fb, level = level });
            if (npcObj.IsHide == false)
            {
                npcObj.DropGrabJoiner();
            }
        }

        /// <summary>
        /// 五感
        /// </summary>
        public void AddGongBySense()
        {

            // Only disciples get the sense step. It records the name of the gong the NPC currently
            // practises.
            if (!npcObj.IsDisciple)
                return;
            npcObj.AddStep(new XiaWorld.ThingStep.BelongSenseStep { gong = npcObj.PropertyMgr.Practice.Gong.Name });

        }

        /// <summary>
        /// bSaveNow4Store chooses whether the original camp is saved before the change, but only
        /// for Wisdom races. Animals are handled by ChangeToBreedingAnimal. Other race types change
        /// nothing, and they also skip the SchoolMgr count update.
        /// </summary>
        public void SetCamp(XiaWorld.Fight.g_emFightCamp camp, bool bSaveNow4Store)
        {
            // Leaving the Enemy camp removes any pending condition messages tied to this NPC.
            if(camp != XiaWorld.Fight.g_emFightCamp.Enemy && npcObj.Camp == XiaWorld.Fight.g_emFightCamp.Enemy)
            {
                MessageMgr.Instance.CheckThingConditionRemove(npcObj);
            }

            switch (npcObj.Race.RaceType)
            {
                case g_emNpcRaceType.Animal:
                    npcObj.ChangeToBreedingAnimal(camp);
                    break;
                case g_emNpcRaceType.Wisdom:
                    if (bSaveNow4Store)
                    {
                        npcObj.SetCamp_WithSaveOriCamp(camp);
                    }                
                    else
                    {
                        npcObj.SetCamp(camp);
                    }

                 
                    // Jobs and visitor modifiers are cleared before the rank is adjusted for the
                    // new camp.
                    npcObj.ClearJobAndVisterModifier();
                    if (camp ==  XiaWorld.Fight.g_emFightCamp.Player)
                    {
                        // Joining the player: a non-disciple with LogicStage 0 becomes a Worker.
                        // Anyone else is made a Disciple, or, if already one, has its behaviour
                        // re-initialised. Then the master rank is adjusted.
                        if (npcObj.Rank != g_emNpcRank.Disciple && npcObj.PropertyMgr.Practice.LogicStage == 0)
                            npcObj.ChangeRank(g_emNpcRank.Worker, true, false, true);  // 玩家会员强制变成 后勤
                        else
                        {
                            if (npcObj.Rank != g_emNpcRank.Disciple)
                                npcObj.ChangeRank(g_emNpcRank.Disciple, true, false, true); // 玩家会员强制变成 弟子
                            else
                                npcObj.InitBehaviour();
                            npcObj.PropertyMgr.Practice.AdjustSetCampNpcMasterRank();
                        }
                    }
                    else
                    {
                        // Joining any other camp demotes a Worker to Normal. Other ranks only have
                        // their behaviour re-initialised.
                        if (npcObj.Rank == g_emNpcRank.Worker)
                            npcObj.ChangeRank(g_emNpcRank.Normal, true, false, true);
                        else
                            npcObj.InitBehaviour();
                    }

                    SchoolMgr.Instance.UpdateCount();
                    break;
            }
        }

        /// <summary>
        /// Scores how similar two NPCs are. story_count counts the target's backstories whose ID
        /// this NPC also has; a repeated ID in the target counts again. feature_count counts the
        /// target's visible features (HideInUI not above 0) that this NPC also has visibly,
        /// excluding features that come from a shared backstory. Example: one shared story and two
        /// shared non-story features, with sameStoryValue 10 and sameFeatureValue 5, gives 2*5 +
        /// 1*10 = 20. A null target gives 0.
        /// </summary>
        public float GetBlackStoryAndFeatureValue(Npc target, float sameStoryValue, float sameFeatureValue)
        {
            if (target == null)
                return 0;
            NpcPropertyMgr my = npcObj.PropertyMgr;
            NpcPropertyMgr others = target.PropertyMgr;
            HashSet<string> hash_story_flag = new HashSet<string>();
            HashSet<string> hash_my_feature = new HashSet<string>();
            HashSet<int> hash_story_ids = new HashSet<int>();
            int story_count = 0;
            for (int i = my.BackStory.Length - 1; i >= 0; i--)
            {
                NpcBackstoryData story = my.BackStory[i];
                if (story == null)
                {
                    continue;
                }
                hash_story_ids.Add(story.ID);
            }

            for (int i = others.BackStory.Length - 1; i >= 0; i--)
            {
                NpcBackstoryData story = others.BackStory[i];
                if (story == null)
                {
                    continue;
                }
                if (hash_story_ids.Contains(story.ID) == false)
                {
                    continue;
                }
                story_count++;
                // Features supplied by a shared backstory are collected here, so they are not
                // counted a second time as shared features below.
                string[] features = story.Features;
                for(int k = 0, kmax = features.Length; k < kmax; k++)
                {
                    string feature = features[k];
                    if (string.IsNullOrEmpty(feature))
                        continue;
                    hash_story_flag.Add(feature);
                }
            }

            int feature_count = 0;
            List<NpcFeatureDef> features_list = my.FeatureList;
            for(int i = features_list.Count - 1; i >= 0; i--)
            {
                NpcFeatureDef feature = features_list[i];
                if (feature == null)
                    continue;
                if (feature.HideInUI > 0)
                    continue;
                string name = feature.Name;
                hash_my_feature.Add(name);
            }

            features_list = others.FeatureList;
            for (int i = features_list.Count - 1; i >= 0; i--)
            {
                NpcFeatureDef feature = features_list[i];
                if (feature == null)
                    continue;
                if (feature.HideInUI > 0)
                    continue;
                string name = feature.Name;
                // The exclusion is by feature name only.
                if (hash_story_flag.Contains(name))
                    continue;
                if (hash_my_feature.Contains(name) == false)
                    continue;
                feature_count++;
            }

            return feature_count * sameFeatureValue + story_count * sameStoryValue;
        }

        /// <summary>
        /// Returns false for a null target, otherwise defers to the relation data.
        /// </summary>
        public bool IsFamily(Npc target)
        {
            if (target == null)
                return false;
            return npcObj.PropertyMgr.RelationData.IsFamily(target);
        }
        
        /// <summary>
        /// The getters from here to GetGElementKind read values directly from the NPC, its
        /// PropertyMgr or its Practice data, without any processing.
        /// </summary>
        public float GetPhysique()
        {
            return npcObj.PropertyMgr.Physique;
        }
        
        public float GetPerception()
        {
            return npcObj.PropertyMgr.Perception;
        }
        
        public float GetCharisma()
        {
            return npcObj.PropertyMgr.Charisma;
        }
        
        public float GetIntelligence()
        {
            return npcObj.PropertyMgr.Intelligence;
        }
        
        public float GetLuck()
        {
            return npcObj.PropertyMgr.Luck;
        }
        
        public float GetAge()
        {
            return npcObj.Age;
        }
        
        /// <summary>
        /// Enums are returned as int so Lua receives plain numbers.
        /// </summary>
        public int GetSex()
        {
            return (int)npcObj.Sex;
        }
        
        public int GetDaoHang()
        {
            return npcObj.PropertyMgr.Practice.GetDaoHang(false);
        }
        
        public int GetGoldLevel()
        {
            return npcObj.PropertyMgr.Practice.GoldLevel;
        }
        
        public float GetGoldValue()
        {
            return npcObj.PropertyMgr.Practice.GoldLing;
        }

        public float GetMood()
        {
            return npcObj.PropertyMgr.MoodData.CurMoodValue;
        }

        public bool IsDisciple()
        {
            return npcObj.IsDisciple;
        }

        public float GetGodPenalty()
        {
            return npcObj.PropertyMgr.Practice.GetPenalty();
        }

        public bool CheckFeature(string name)
        {
            return npcObj.PropertyMgr.CheckFeature(name);
        }

        /// <summary>
        /// The skill name must parse to a g_emNpcSkillType through GameUlt.String2Enum; the same
        /// applies to GetSillLove.
        /// </summary>
        public int GetSkillLevel(string name)
        {
            return npcObj.PropertyMgr.SkillData.GetSkillLevel(GameUlt.String2Enum<g_emNpcSkillType>(name));
        }

        public int GetSillLove(string name)
        {
            return npcObj.PropertyMgr.SkillData.GetSkillLove(GameUlt.String2Enum<g_emNpcSkillType>(name));
        }

        public int GetGLevel()
        {
            return npcObj.PropertyMgr.Practice.LogicStage;
        }

        public int GetGRank()
        {
            return (int)npcObj.PropertyMgr.Practice.GongStateLevel;
        }

        public int GetGElementKind()
        {
            return (int)npcObj.PropertyMgr.Practice.Gong.ElementKind;
        }

        /// <summary>
        /// Checked by the NPC's ID against NpcMgr's hot list.
        /// </summary>
        public bool IsHotNpc()
        {
            return NpcMgr.Instance.IsHotNpc(npcObj.ID);
        }

        public void Kill()
        {
            
        }

        /// <summary>
        /// An empty source defaults to the localized experience text. The injury line is added only
        /// when a damage record is actually returned, and it names the part's display name.
        /// </summary>
        public void AddDamage(string name, string partname, float p = 0.5f, string from = null)
        {
            if (string.IsNullOrEmpty(from))
                from = TFMgr.Get("历练");
            NpcBodyData.NpcDamage dmg = npcObj.AddDamage(partname, name, p, false, from);
            if (dmg != null)
            {
                NpcBodyData.NpcBodyPart part = npcObj.PropertyMgr.BodyData.GetPart(partname);
                GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}的{1}受伤了!"), npcObj.GetName(), part.def.DisplayName));
            }
        }

        /// <summary>
        /// kind is cast straight to g_emBodyPartKind. If no part of that kind is found, or no
        /// damage results, nothing happens and no text is added.
        /// </summary>
        public void AddDamageRandomPart(int kind, string name, float p = 0.5f, string from = null)
        {
            if (string.IsNullOrEmpty(from))
                from = TFMgr.Get("历练");
            g_emBodyPartKind pp = (g_emBodyPartKind) kind;  
            NpcBodyData.NpcBodyPart part = npcObj.PropertyMgr.BodyData.RandomPart(pp);
            if (part != null)
            {
                NpcBodyData.NpcDamage dmg = npcObj.PropertyMgr.BodyData.AddDamage(part, name, p, true, false, 0f, 0f, from);
                if (dmg != null)
                {
                    GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}的{1}受伤了!"), npcObj.GetName(), part.def.DisplayName));
                }
            }
        }

        /// <summary>
        /// A null cache is logged as an error and ignored. The number of hits is drawn by
        /// World.RandomRange(1, maxcount + 1); with the default maxcount of 1 that is
        /// RandomRange(1, 2). One generic injury line is added however many hits were applied.
        /// </summary>
        public void AddDamgeFromCache(List<NpcDamagePackUnit> cache, int maxcount = 1, float p = 0.5f, string from = null)
        {
            if (cache == null)
            {
                KLog.Err("Cache is null");
                return;
            }
            int count = World.RandomRange(1, maxcount + 1);
            for (int i = 0; i < count; i++)
                GameDefine.RandomDamage(npcObj, cache, p, from, false, 1f);
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}受伤了!"), npcObj.GetName()));
        }

        public void AddMemery(string name)
        {
            npcObj.AddMemery(name, 0);
        }

        public string ParseNpcStory(string txt)
        {
            return GMyUBB.inst.ParseStory(txt, npcObj, null, null);
        }

        /// <summary>
        /// The modifier is added with a scale of 1. With lockjob, it records the current job ID,
        /// and a current ID of 0 is stored as -1 so the lock is never left at 0. Its description,
        /// if any, is added to the story text, and the modifier (possibly null) is returned.
        /// </summary>
        public ModifierBase AddModifier(string name, bool lockjob = false)
        {
            ModifierBase mb = npcObj.AddModifier(name, 1f, true, 1, 0f);
            if (lockjob && mb != null)
            {
                mb.LockJobID = npcObj.JobEngine.CurJobID;
                if (mb.LockJobID == 0)
                    mb.LockJobID = -1;
            }
            if (mb != null && !string.IsNullOrEmpty(mb.ModifierDesc))
                GameDefine.AddTempDescLine(mb.ModifierDesc);
            return mb;
        }

        /// <summary>
        /// Does nothing until the school is created. The value is scaled by 1 +
        /// ExperiencePrestigeAddP + a title bonus of (level*2 - 1)/10. Example: title level 3 gives
        /// 0.5, so v = 10 with a property of 0.2 becomes 10 * 1.7 = 17.
        /// </summary>
        public void AddSchoolScore(int type, float v)
        {
            if (!SchoolMgr.Instance.Created)
                return;
            float textmulty = 0;
            Npc.NpcTitle title = npcObj.GetCurTitle();
            if (title != null && title.level > 0)
            {
                textmulty = (title.level * 2 - 1) / 10f;
            }
            v = v* (1 + npcObj.GetProperty("ExperiencePrestigeAddP") +  textmulty);
            // Type 1 adds to the base score, 2 to the good score and 3 to the bad score. Type 0
            // trips an assertion. Any other type adds to no score, yet the prestige line is still
            // written.
            switch (type)
            {
                case 0:
                    GException.G_Assert(false, null);
                    break;
                case 1:
                    SchoolMgr.Instance.BaseScore += v;
                    break;
                case 2:
                    SchoolMgr.Instance.GoodScore += v;
                    break;
                case 3:
                    SchoolMgr.Instance.BadScore += v;
                    break;
            }
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}点 门派声望"), v));
        }

        /// <summary>
        /// Uses the same prestige property scaling as AddSchoolScore, but without the title bonus.
        /// The school's data is fetched only to name it in the text.
        /// </summary>
        public void AddSchoolRelation(int id, float value)
        {
            value = value * (1 + npcObj.GetProperty("ExperiencePrestigeAddP"));
            SchoolMgr.Instance.AddSchoolRelation(id, value);
            SchoolData data = SchoolGlobleMgr.Instance.GetSchoolData(id);
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{1}点 [{0}]好感度"), data.Name, value));
        }

        public void AddPracticeResource(string typename, float v)
        {
            // Only disciples receive practice resources. typename must parse to
            // g_emPracticeResourceType, which also indexes the display text.
            if (npcObj.Rank != g_emNpcRank.Disciple)
                return;
            g_emPracticeResourceType type = GameUlt.String2Enum<g_emPracticeResourceType>(typename);
            npcObj.PropertyMgr.Practice.AddResource(type, v);
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}点 {1}"), v, GameDefine.PracticeResourcTxts[type]));
        }

        public void AddTitle(string name, string desc = null, int level = 4)
        {
            // Text is added only when AddTitle returns a positive result. The title is added as
            // Normal, with level 4 by default.
            if (npcObj.AddTitle(name, 0, g_emNpcTitleType.Normal, level, desc, false) > 0)
                GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}获得称号 [{1}]"), npcObj.GetName(), name));
        }

        public void AddRandomTitle(int mode = -1, string desc = null, int level = 4)
        {
            // The title name comes from NpcMgr.RandomTitle for this NPC and mode, and then follows
            // the same path as AddTitle.
            string name = NpcMgr.Instance.RandomTitle(npcObj, mode);
            if (npcObj.AddTitle(name, 0, g_emNpcTitleType.Normal, level, desc, false) > 0)
                GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}获得称号 [{1}]"), npcObj.GetName(), name));
        }

        public void TriggerStory(string name)
        {
            if (!test)
            {
                // The story location is the secret's Place when a secret is set, otherwise the
                // place field.
                MapStoryMgr.Instance.TriggerStorySelection(name, npcObj, secret != null ? secret.Place : place, secret, null, null, null);
                jump = true;
            } 
        }

        public void AddMsg(string txt, params object[] objs)
        {
            if (!test)
            {
                // txt is formatted with objs first, and then run through GetFixedStory for this
                // NPC before it is added.
                GameDefine.AddTempDescLine(GameDefine.GetFixedStory(npcObj, string.Format(txt, objs), null, null, null));
            }
        }

        public string GetGongName()
        {
            GongDef def = npcObj.PropertyMgr.Practice.Gong;
            if (def != null)
                return def.Name;
            return null;
        }

        /// <summary>
        /// Empty results are normalised to null for Lua.
        /// </summary>
        public string GetRandomEsotericName()
        {
            string name = npcObj.PropertyMgr.Practice.RandomLearnedEsoteric();
            if (string.IsNullOrEmpty(name))
                return null;
            return name;
        }

        public bool IsLearnedEsoteric(string name)
        {
            return npcObj.PropertyMgr.Practice.CheckIsLearnedEsoteric(name);
        }

        /// <summary>
        /// Only disciples learn. With no name, a random Esoterica item is rolled using minrate and
        /// maxrate and its esoterica is learned. Otherwise the named system esoterica is learned.
        /// Either way, the learned display name is reported.
        /// </summary>
        public void LearnEsoteric(string name, bool dontAddDaoHang = false, int minrate = 0, int maxrate = 12)
        {
            if (npcObj.Rank != g_emNpcRank.Disciple)
                return;
            string pre_name = null;
            if (string.IsNullOrEmpty(name))
            {
                ItemThing item = ItemRandomMachine.RandomItem(g_emItemLable.Esoterica, minrate, maxrate, 0f, g_emSeason.None, null);
                EsotericaData data = EsotericaMgr.Instance.GetEsoterica(item.EsotericaID);
                npcObj.PropertyMgr.Practice.LearnEsotericaEx(item.EsotericaID, 0f, true, dontAddDaoHang);
                pre_name = data.DisplayName;
            }
            else
            {
                EsotericaData data = EsotericaMgr.Instance.GetSysEsoterica(name);
                npcObj.PropertyMgr.Practice.LearnEsotericaEx(name, 0f, true, dontAddDaoHang);
                pre_name = data.DisplayName;
            }
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{1}习得秘籍：《{0}》"), pre_name, npcObj.GetName()));
        }

        /// <summary>
        /// Only disciples learn. The int arguments are cast to element, esoterica and gong-stage
        /// enums. A customized esoterica item is created on the NPC's map and its esoterica is
        /// learned immediately.
        /// </summary>
        public void LearnEsotericCustomize(string namePrefix, int nKind, 
         int nEsoericaType, bool dontAddDaoHang = false, float valueCoe = 2f, int difficulty = 1, 
             int gongLevel = 0, string valueDesc = null)
        {
            if (npcObj.Rank != g_emNpcRank.Disciple)
                return;
            g_emElementKind eKind = (g_emElementKind)nKind;
            g_emEsotericaType eType = (g_emEsotericaType)nEsoericaType;

            ItemThing item = ThingMgr.Instance.AddEsotericaItemCustomize(0, npcObj.map, namePrefix, eKind, eType, valueCoe, difficulty, (g_emGongStageLevel)gongLevel, valueDesc);
            EsotericaData data = EsotericaMgr.Instance.GetEsoterica(item.EsotericaID);
            npcObj.PropertyMgr.Practice.LearnEsotericaEx(item.EsotericaID, 0f, true, dontAddDaoHang);
            string name = data.DisplayName;
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{1}习得秘籍：《{0}》"), name, npcObj.GetName()));
        }

        public float GetTreeExp()
        {
            return npcObj.PropertyMgr.Practice.TreeExp;
        }

        public void AddTreeExp(float v)
        {
            // The text reports the value returned by AddTreeExp, formatted with no decimals,
            // rather than the amount requested.
            v = npcObj.PropertyMgr.Practice.AddTreeExp(v, false);
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{1}获得参悟经验：{0:F0}点"), v, npcObj.GetName()));
        }

        public int CheckItemEquptCount(string name, string tag = null, int tmin = 1, int tmax = 999)
        {
            return npcObj.Equip.CheckEquptCount(name, tag, tmin, tmax);
        }

        /// <summary>
        /// Effects can be bound by resource path or by numeric ID. autodestory is passed through to
        /// EffectPool.
        /// </summary>
        public GameObject BindEffect(string path, string bip, float autodestory = 0)
        {
            return EffectPool.Instance.BindEffect(path, npcObj, bip, autodestory, false);
        }
        
        public GameObject BindEffect(int id, string bip, float autodestory = 0)
        {
            return EffectPool.Instance.BindEffect(id, npcObj, bip, autodestory, false);
        }

        /// <summary>
        /// Returns 0 when no gong with that name exists; otherwise returns the five-base efficiency
        /// of the gong for this NPC.
        /// </summary>
        public float GetMatchingWithGong(string name)
        {
            GongDef gd = PracticeMgr.Instance.GetGongDef(name);
            if (gd != null)
                return NpcPractice.GetFiveBaseEfficiency(gd, npcObj);
            return 0;
        }

        public bool IsLearnedMagic(string name)
        {
            return npcObj.PropertyMgr.Practice.CheckMagic(name);
        }

        public float GetProperty(string name)
        {
            return npcObj.GetProperty(name);
        }

        /// <summary>
        /// Adds a flat part (addv) and a percentage part (addp) to the named property; the two
        /// remaining arguments are passed as 0.
        /// </summary>
        public void ModifierProperty(string name, float addv = 0, float addp = 0)
        {
            npcObj.PropertyMgr.ModifierProperty(name, addv, addp, 0f, 0f);
        }

        /// <summary>
        /// Acts only for a disciple currently touching a bottleneck. Only Chance or Explore
        /// bottlenecks are broken here, and text is added only when BrokenNeck reports success.
        /// </summary>
        public void NeckBroken()
        {
            if (npcObj.Rank != g_emNpcRank.Disciple || npcObj.PropertyMgr.Practice.TouchNeck == false)
                return;
            GongStageNeck curneck = npcObj.PropertyMgr.Practice.CurNeck;
            if (curneck != null)
            {
                if (curneck.Kind == g_emGongBottleNeckType.Chance || curneck.Kind == g_emGongBottleNeckType.Explore)
                {
                    if (npcObj.PropertyMgr.Practice.BrokenNeck(false))
                    {
                        GameDefine.AddTempDescLine(string.Format(TFMgr.Get("[{0}]瓶颈已突破"), curneck.DisplayName));
                    }
                }
            }
        }

        /// <summary>
        /// Non-disciples always report false. For disciples this returns the TouchNeck flag.
        /// </summary>
        public bool IsTouchNeck()
        {
            if (npcObj.Rank != g_emNpcRank.Disciple || npcObj.PropertyMgr.Practice.TouchNeck == false)
                return false;
            return npcObj.PropertyMgr.Practice.TouchNeck;
        }

    }
}
