/*
 * Central combat registry: it loads the damage-pack tables from FightDef.xml with a per-language
 * text overlay, owns the skill-template, missile and fabao sub-managers, and passes Save, Load,
 * AfterLoad and Destroy to them in a fixed order. Fighting bodies live in per-camp lists that
 * AddFightBody, ChangeCamp and RemoveFightBody maintain and that the query methods filter by body
 * type, validity against an npc and optional C# or Lua predicates or scores. MeleeDamage and
 * SkillDamageApply turn a hit into damage, healing or timed modifiers on the target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using XiaWorld;
using XLua;

namespace XiaWorld.Fight
{
    [LuaCallCSharp]
    public class FightMgr : IManagerModule
    {
        /// <summary>
        /// Set by Init and cleared by Destroy, so it is null before the first Init and after
        /// Destroy.
        /// </summary>
        public static FightMgr Instance { get; private set; }
        private KTabObject FightDamage;
        public FightSkilTemplate SkillTemplate = new FightSkilTemplate();
        public MissileMgr MissileMgr = new MissileMgr();
        public FabaoMgr FabaoMgr = new FabaoMgr();
        public override bool PreInit { get { return true; } }
        public override string Desc
        {
            get
            {
                return TFMgr.Get("术法与法宝");
            }
        }

        /// <summary>
        /// Fighting bodies grouped by (int)camp. A camp's list is created on its first
        /// AddFightBody, so a camp that never had a body has no entry and GetFightBodys returns
        /// null for it.
        /// </summary>
        private Dictionary<int, List<FightBody>> m_mapFightBodyList = new Dictionary<int, List<FightBody>>();
        /// <summary>
        /// One SkillHelper per skill name, filled lazily by GetSkillScript and released in Destroy.
        /// </summary>
        private Dictionary<string, SkillHelper> mapSkillScripts = new Dictionary<string, SkillHelper>();
        public FightMgr()
        {
        }
        public override void Init()
        {
            // Instance is set before the sub-managers initialise, so anything they reach through
            // FightMgr.Instance during Init already finds this object.
            FightMgr.Instance = this;
            InitFightDef();
            SkillTemplate.Init();
            this.MissileMgr.Init();
            this.FabaoMgr.Init();
        }
        void InitFightDef()
        {
            // Damages is static, so the XML is parsed once and reused by later FightMgr instances;
            // a settings reload rebuilds the table from scratch.
            if (Damages == null || GameWatch.Instance.ReloadSettings )
            {
                Damages = new Dictionary<string, FightDamagesDef>();
                // A failed read or parse is only logged, and Damages keeps whatever entries were
                // added before the failure, possibly none.
                try
                {
                    //fight
                    string xmlstr = GFileUtil.ReadTXT("Settings/Fight/FightDef.xml");

                    XmlSerializer fightdefserializer = new XmlSerializer(typeof(FightDamagesDefs));
                    StringReader fightdeffilereader = new StringReader(xmlstr);
                    FightDamagesDefs fightdefs = (FightDamagesDefs)fightdefserializer.Deserialize(fightdeffilereader);
                    foreach(var i in fightdefs.FightDamages)
                    {
                        Damages[i.Name] = i;
                    }
                }catch(Exception e)
                {
                    KLog.Err(e.ToString());
                }
            
                // Languages other than cn overlay translated text onto existing entries by Name;
                // names missing from Damages are ignored.
                if (TFMgr.Instance.Language != "cn")
                {
                    string f = string.Format("Language/{0}/Settings/Fight/FightDef.xml", TFMgr.Instance.Language);
                    string txt = GFileUtil.ReadTXT(f);
                    if (!string.IsNullOrEmpty(txt))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(XmlTexts));
                        StringReader sr = new StringReader(txt);

                        XmlTexts back = xs.Deserialize(sr) as XmlTexts;
                        if (back != null)
                        {
                            foreach (var v in back.texts)
                            {

                                FightDamagesDef target = null;
                                if (Damages.TryGetValue(v.Name, out target))
                                {
                                    GameUlt.FillText(target, v);
                                }
                            }
                        }
                    }
                }
            }

        }
        public override void Save(SaveLoad.SL_GAME data)
        {
            SkillTemplate.Save(data);
            MissileMgr.Save(data);
            FabaoMgr.Save(data);
        }
        public override System.Collections.IEnumerator Load(SaveLoad.SL_GAME data)
        {
            yield return SkillTemplate.Load(data);
            yield return MissileMgr.Load(data);
            yield return FabaoMgr.Load(data);
        }
        public override void AfterLoad(SaveLoad.SL_GAME data)
        {
            SkillTemplate.AfterLoad(data);
            MissileMgr.AfterLoad(data);
            FabaoMgr.AfterLoad(data);
        }
        #region FightBody相关

        /// <summary>
        /// Returns the live registry list, not a copy, or null for a camp that never had a body.
        /// </summary>
        public List<FightBody> GetFightBodys( g_emFightCamp camp )
        {
            List<FightBody> back = null;
            m_mapFightBodyList.TryGetValue((int)camp,out back);
            return back;
        }
        /// <summary>
        /// Checks run in order: BodyType, then FB_IsVaild against npc, then func, then luafunc, so
        /// the predicates only see valid bodies and Lua is skipped once func rejects. An unknown
        /// camp gives an empty list, never null.
        /// </summary>
        public List<Thing> GetFightBody(Npc npc,g_emFightCamp camp, g_emFightBodyType type, Func<Thing, bool> func = null ,LuaFunction luafunc = null)
        {
            List<Thing> back = new List<Thing>();

            List<FightBody> list = GetFightBodys(camp);
            if (list == null)
            {
                return back;
            }
            foreach(var i in list)
            {
                if(i.BodyType== type )
                {
                    if(i.FB_IsVaild(npc) ){
                        if (func == null || func(i.BindThing))
                        {
                            if (luafunc == null || luafunc.Func<Thing, bool>(i.BindThing))
                            {
                                back.Add(i.BindThing);
                            }
                        }
                    }
                }

            }
            return back;
        }
        /// <summary>
        /// The score is the sum of the func and luafunc results, and only a strictly higher score
        /// replaces the pick, so scores 3, 7, 7 select the second body. With neither scorer every
        /// valid body scores 0 and the first one wins.
        /// </summary>
        public Thing GeSortFightBody(Npc npc, g_emFightCamp camp, g_emFightBodyType type, Func<Thing, float> func = null, LuaFunction luafunc = null)
        {
            List<FightBody> list = GetFightBodys(camp);
            if( list == null)
            {
                return null;
            }
            Thing back = null;
            float max = float.MinValue;
            foreach(var i in list )
            {
                if( i.BodyType == type )
                {
                    if( i.FB_IsVaild(npc) )
                    {
                        float ret = 0;
                        if( func != null)
                        {
                            ret += func(i.BindThing);
                        }
                        if( luafunc != null )
                        {
                            ret += luafunc.Func<Thing, float>(i.BindThing);
                        }
                        if( ret > max )
                        {
                            back = i.BindThing;
                            max = ret;
                        }
                    }
                }
            }
            return back;
        }
        /// <summary>
        /// Filters the same way as GetFightBody, then picks one match by random index; null when
        /// nothing matches.
        /// </summary>
        public Thing GetRandomFightBody(Npc npc, g_emFightCamp camp, g_emFightBodyType type, Func<Thing, bool> func = null, LuaFunction luafunc = null)
        {
            List<Thing> List = new List<Thing>();

            List<FightBody> list = GetFightBodys(camp);
            if (list == null)
            {
                return null;
            }
            foreach (var i in list)
            {
                if (i.BodyType == type)
                {
                    if (i.FB_IsVaild(npc))
                    {
                        if (func == null || func(i.BindThing))
                        {
                            if (luafunc == null || luafunc.Func<Thing, bool>(i.BindThing))
                            {
                                List.Add(i.BindThing);
                            }
                        }
                    }
                }
            }
            if (List.Count > 0)
            {
                return List[World.RandomRange(0, List.Count)];
            }
            return null;
        }
        #endregion

        public override void Step(float dt)
        {
            this.MissileMgr.Step(dt);
            this.FabaoMgr.Step(dt);
        }
        /// <summary>
        /// Lua skill scripts are released first, then the sub-managers, and Instance is cleared
        /// last.
        /// </summary>
        public override void Destroy()
        {
            foreach (var kv in mapSkillScripts)
            {
                kv.Value.Destory();
            }
            mapSkillScripts.Clear();
            SkillTemplate.Destroy();
            this.MissileMgr.Destroy();
            this.FabaoMgr.Destroy();
            FightMgr.Instance = null;
        }
        public FightSkillDef GetSkillDef(string name)
        {
            return SkillTemplate.GetDef(name);
        }
        static Dictionary<string,FightDamagesDef> Damages = null;

        /// <summary>
        /// These lookups use the dictionary indexer, so the entries FaBao, Skill, Jin, Mu, Shui,
        /// Huo and Tu must have been loaded from FightDef.xml.
        /// </summary>
        public List<NpcDamagePackUnit> GetFightDamages_Fabao()
        {
            return Damages["FaBao"].Packs;

        }

        public List<NpcDamagePackUnit> GetFightDamages_Skill()
        {
            return Damages["Skill"].Packs;
        }

        /// <summary>
        /// Each of the five element kinds maps to the entry of the same name; any other kind yields
        /// null.
        /// </summary>
        public List<NpcDamagePackUnit> GetFightDamages_Element(g_emElementKind kind)
        {
            switch(kind)
            {
                case g_emElementKind.Jin:
                    return Damages["Jin"].Packs;
                case g_emElementKind.Mu:
                    return Damages["Mu"].Packs;
                case g_emElementKind.Shui:
                    return Damages["Shui"].Packs;
                case g_emElementKind.Huo:
                    return Damages["Huo"].Packs;
                case g_emElementKind.Tu:
                    return Damages["Tu"].Packs;
            }
            return null;
        }
        #region FightBody操作
        /// <summary>
        /// There is no duplicate check, so adding a body twice lists it twice, and RemoveFightBody
        /// then drops only one copy.
        /// </summary>
        public void AddFightBody(FightBody body)
        {
            List<FightBody> FightBodys = null;
            if (!m_mapFightBodyList.TryGetValue((int)body.Camp, out FightBodys))
            {
                FightBodys = new List<FightBody>();
                m_mapFightBodyList[(int)body.Camp] = FightBodys;
            }
            FightBodys.Add(body);
        }
        /// <summary>
        /// body.Camp must already hold the new camp, because AddFightBody files the body under
        /// body.Camp. oldcamp names the list to leave, and None means the body was in no list.
        /// </summary>
        public void ChangeCamp(FightBody body,g_emFightCamp oldcamp)
        {
            if (oldcamp != g_emFightCamp.None)
            {
                m_mapFightBodyList[(int)oldcamp].Remove(body);;
            }
            AddFightBody(body);
        }
        /// <summary>
        /// Looks up the list by body.Camp, so call it before the body's camp changes. An unknown
        /// camp does nothing.
        /// </summary>
        public void RemoveFightBody(FightBody body)
        {
            List<FightBody> FightBodys = null;
            if (!m_mapFightBodyList.TryGetValue((int)body.Camp, out FightBodys))
                return;
            m_mapFightBodyList[(int)body.Camp].Remove(body);
        }
        #endregion

        /// <summary>
        /// The Lua lookup in SkillHelper.Init runs only on the first request for a name. The helper
        /// is cached even when that lookup logged an error.
        /// </summary>
        public SkillHelper GetSkillScript(string name)
        {
            SkillHelper back = null;
            if (!mapSkillScripts.TryGetValue(name, out back))
            {
                back = new SkillHelper();
                back.Init(name);
                mapSkillScripts[name] = back;

            }

            return back;
        }

        /// <summary>
        /// The cooldown is multiplied by one plus NpcFight_SpellCoolDownAddP; for example, CD 10
        /// with -0.2 gives 8. A null npc gets the base CD.
        /// </summary>
        public float GetSkillCD(FightSkillDef def, Npc npc)
        {
            return def.CD * (npc != null ? (1f + npc.GetProperty("NpcFight_SpellCoolDownAddP")) : 1f);
        }
        public float GetSkillCD(string name, Npc npc)
        {
            FightSkillDef def = GetSkillDef(name);
            return GetSkillCD(def, npc);
        }

        /// <summary>
        /// Scales SingTime the same way with NpcFight_SpellCastTimeAddP; for example, SingTime 2
        /// with 0.5 gives 3.
        /// </summary>
        public float GetSkillCastTime(string name, Npc npc)
        {
            FightSkillDef def = GetSkillDef(name);
            return def.SingTime * (npc!=null ? (1f + npc.GetProperty("NpcFight_SpellCastTimeAddP")):1f);
        }
        /// <summary>
        /// Order of a strike: hit roll, finishing a near-death npc, dodge roll, weapon damage,
        /// skill damage and wound roll on npc targets, then the weapon sound. A miss or a dodge
        /// still calls ReduceDamage with 0 and npc as the source.
        /// </summary>
        public void MeleeDamage(FightBody Target, Npc npc, FightSkillDef skilldef, bool noEffect = false, float addv = 0f)
        {
            if (skilldef == null || Target == null || Target.BindThing == null || npc == null)
            {
                return;
            }
            // The effect plays before the validity check, so it shows even when the strike is then
            // dropped.
            if (skilldef.HitEffect > 0 && !noEffect)
            {
                var bomb = EffectPool.Instance.GetEffect(skilldef.HitEffect, Target.BindThing.ViewHitPos, 5);
            }
            if (Target == null || !Target.FB_IsVaild(npc, false))
            {
                return;
            }
            ItemThing weapon = null;
            if (npc != null)
            {
                weapon = npc.Equip.GetWeapon();
            }
            // Hit chance is floored at 0.3: a property value of 0.1 becomes 0.3, while 0.8 stays
            // 0.8.
            float per = npc != null ? npc.GetProperty("NpcFight_BaseHitChance") : 1f;
            per = Mathf.Max(0.3f, per);
            if (World.RandomRate(per))
            {
                float dodge = 0;
                if (Target.BindThing.ThingType == g_emThingType.Npc)
                {
                    Npc NpcTarget = Target.BindThing as Npc;
                    //濒死者不再闪避
                    if (NpcTarget != null && NpcTarget.HealthState != g_emNpcHealthState.Normal && NpcTarget.HealthState != g_emNpcHealthState.Demon && !NpcTarget.IsDeath)
                    {
                        //二次斩杀
                        NpcTarget.PropertyMgr.BodyData.Kill(null);
                        return;
                    }
                    dodge = NpcTarget.GetProperty("NpcFight_BaseDodgeChance");
                }
                if (!World.RandomRate(dodge))
                {
                    if (weapon != null)
                    {
                        float dps;
                        // Elite attackers take weapon damage from YaoShou_BaseAttack. Others scale
                        // Equip.Damage by 1 + Rate*0.1*quality value and a 0.8-1.2 roll; for
                        // example, Damage 20, Rate 2 and quality value 1.5 give 26, rolled to
                        // 20.8-31.2.
                        if (npc.IsEliteEnemy)
                            dps = npc.GetProperty("YaoShou_BaseAttack");
                        else
                        {
                            dps = weapon.def.Item.Equip.Damage * (1f + weapon.Rate * 0.1f * weapon.GetQualityEquipValue())
                            * XiaWorld.World.RandomRange(0.8f, 1.2f);
                        }
                        Target.BindThing.ReduceDamage(dps, npc);
                        var bomb = EffectPool.Instance.GetEffect(10001, Target.BindThing.ViewHitPos, 2);
                    }
                    if (Target.BindThing != null && Target.BindThing.ThingType == g_emThingType.Npc)
                    {
                        // The skill hit's bonus is a 0-0.2 roll plus the same weapon term. A wound
                        // roll from the weapon's AtkDamage follows only when ReduceDamage returns
                        // true and a weapon exists, and it is attributed to the attacker, adding
                        // the weapon name for non-normal weapons.
                        if (Target.BindThing.ReduceDamage(skilldef, npc, XiaWorld.World.RandomRange(0, 0.2f) +
                            (weapon != null ? weapon.Rate * 0.1f * weapon.GetQualityEquipValue() : 0),
                            (weapon == null || weapon.IsNormalWeapon) ? null : weapon.GetName(), addv) && weapon != null)
                        {
                            XiaWorld.GameDefine.RandomDamage(Target.BindThing as Npc, weapon.def.Item.Equip.AtkDamage, XiaWorld.World.RandomRange(0, 0.2f) +
                            weapon.Rate * 0.1f * weapon.GetQualityEquipValue(), string.Format("{0}{1}", npc.GetName(), (weapon.IsNormalWeapon ? null : TFMgr.Get("的") + weapon.GetName())));
                        }
                    }
                    string hitsound = weapon != null ? FightDefine.GetHitSound(weapon.def.Item.Equip.WeaponKind) : null;
                    if (!string.IsNullOrEmpty(hitsound))
                    {
                        if (npc.view != null)
                        {
                            npc.view.PlayAudio(hitsound);
                        }
                    }
                }
                else
                {
                    Target.BindThing.ReduceDamage(0, npc);
                }

            }
            else
            {
                Target.BindThing.ReduceDamage(0, npc);
            }
        }
        /// <summary>
        /// Acts by skilldef.Kind: Damage hurts and may start fire, Health adds Ling, and Fabao,
        /// Skill and Sheild add timed fight modifiers. skilldef must be non-null, and the modifier
        /// branches expect an Npc target.
        /// </summary>
        public void SkillDamageApply(FightBody Target, Npc npc, FightSkillDef skilldef, bool noEffect = false, float addv = 0f)
        {
            if (Target == null )
            {
                return;
            }
            if (skilldef.HitEffect > 0 && !noEffect)
            {
                var bomb = EffectPool.Instance.GetEffect(skilldef.HitEffect, Target.BindThing.ViewPos, 5);
            }
            if (skilldef.Kind == g_emFightSkillKind.Damage)
            {
                // Unlike MeleeDamage, only Normal health avoids the finish here, so a Demon-state
                // npc is finished as well.
                if (Target.BindThing.ThingType == g_emThingType.Npc)
                {
                    Npc NpcTarget = Target.BindThing as Npc;
                    //濒死者不再受到术法伤害
                    if (NpcTarget != null && NpcTarget.HealthState != g_emNpcHealthState.Normal && !NpcTarget.IsDeath)
                    {
                        //二次斩杀
                        NpcTarget.PropertyMgr.BodyData.Kill(null);
                        return;
                    }
                }
            
                // When ReduceDamage returns true on an npc, two wound packs are rolled, the
                // generic Skill pack and the pack of the skill's element, both credited to the
                // caster and the skill name.
                if (Target.BindThing.ReduceDamage(skilldef, npc, 1, null, addv) && Target.BindThing.ThingType == g_emThingType.Npc)
                {
                    GameDefine.RandomDamage(Target.BindThing as Npc, GetFightDamages_Skill(), 1, string.Format(TFMgr.Get("{0}释放的{1}"), npc.GetName(), skilldef.DisplayName));
                    GameDefine.RandomDamage(Target.BindThing as Npc, GetFightDamages_Element(skilldef.Element), 1,  string.Format(TFMgr.Get("{0}释放的{1}"), npc.GetName(), skilldef.DisplayName));
                }

                // Fire skills have a 20% chance to start fire at the target's key on the caster's
                // map, unless the target is a flying npc.
                if (skilldef.Element == g_emElementKind.Huo)
                {
                    if (Target == null || Target.BindThing == null || Target.Npc == null || !Target.Npc.IsFlying)
                    {
                        if (World.RandomRate(0.2f))
                        {
                            if (npc != null)
                            {
                                npc.map.Spread.AddFireAtKey(Target.BindThing.Key, 1);
                            }
                        }
                    }
                }
            }
            else if (skilldef.Kind == g_emFightSkillKind.Health)
            {
                Npc pnpc = Target.BindThing as Npc;
                // A broken-neck npc can only heal itself; heals from anyone else are ignored.
                if (pnpc != null && pnpc.IsBrokenNeck && Target.BindThing != npc) return;
                // Example: Value 10 plus addv 2 with spell power bonus 0.5 gives 18 Ling. This needs
                // a non-null npc.
                Target.BindThing.AddLing((skilldef.Value +addv)* (1 + npc.GetProperty("NpcFight_SpellPowerAddP")));
            }
            else if (skilldef.Kind == g_emFightSkillKind.Fabao)
            {
                // Value plus addv sets the strength and Value2 the duration; for example, Value 5,
                // addv 1 and Value2 30 give strength 6 for 30.
                var p = (Target.BindThing as Npc).AddModifier("Sys_FabaoPowerAdd", skilldef.Value + addv);
                p.Duration = skilldef.Value2;
                p.FightModifier = true;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Skill)
            {
                var p = (Target.BindThing as Npc).AddModifier("Sys_SkillPowerAdd", skilldef.Value + addv);
                p.Duration = skilldef.Value2;
                p.FightModifier = true;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Sheild)
            {
                var p = (Target.BindThing as Npc).AddModifier("Sys_SheildPowerAdd", skilldef.Value + addv);
                p.Duration = skilldef.Value2;
                p.FightModifier = true;
            }
        }

        /// <summary>
        /// Friend or Player casters map the Enemy team to the Enemy camp and any other team to
        /// Friend; other casters map Enemy to Friend and anything else to Enemy. Only the Enemy or
        /// Friend list is ever searched, so Player-camp bodies are not returned.
        /// </summary>
        public List<FightBody> GetFightBodyByRadius(g_emFightCamp npccamp,g_emFightSkillTargetTeam targetcamp,Vector3 pos,float r)
        {
            g_emFightCamp camp = g_emFightCamp.Enemy;
            if (npccamp == g_emFightCamp.Friend || npccamp == g_emFightCamp.Player)
            {
                camp = (g_emFightCamp)(targetcamp == g_emFightSkillTargetTeam.Enemy ? (int)g_emFightCamp.Enemy : (int)g_emFightCamp.Friend);
            }
            else
            {
                camp = (g_emFightCamp)(targetcamp == g_emFightSkillTargetTeam.Enemy ? (int)g_emFightCamp.Friend : (int)g_emFightCamp.Enemy);
            }
            return GetFightBodyByRadius(camp, pos, r);
        }
        /// <summary>
        /// Keeps bodies that are valid without an npc and whose ViewPos lies within r, a distance
        /// of exactly r included. It returns a new list, which is empty for an unknown camp.
        /// </summary>
        public List<FightBody> GetFightBodyByRadius(g_emFightCamp camp, Vector3 pos, float r)
        {
            List<FightBody> back = new List<FightBody>();
            List<FightBody> list = GetFightBodys(camp);
            if (list != null)
            {
                foreach (var i in list)
                {
                    if (!i.FB_IsVaild(null))
                        continue;
                    if (Vector3.Distance(pos, i.BindThing.ViewPos) > r)
                        continue;
                    back.Add(i);
                }
            }
            return back;
        }
    }
}
