/*
 * Runs a named skill as a toil through a SkillActionHelper, moving through the Singing, Cast and
 * Casting states. Entering binds the NPC, plays the skill's animation and calls Enter. Each step
 * waits out the sing time, calls Cast once, then calls Step until it reports an end. Leaving calls
 * Leave with the outcome, destroys the helper and fires a CastSkill fight-driver event. The
 * constructor parameters are kept as serialized fields and the helper's own data goes into sP1 of
 * the save, so after loading the helper is rebuilt with the same parameters and its saved data.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Linq;
using XiaWorld.UI;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;
using XiaWorld.ThingStep;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilSkillAction : ToilBase
    {
        [JsonProperty]
        public string skillname;
        [JsonProperty]
        public SkillActionState state;

        /// <summary>
        /// Constructor parameters, saved so OnAfterLoad can give a fresh helper the same values.
        /// </summary>
        [JsonProperty]
        public string sP1;
        [JsonProperty]
        public string sP2;
        [JsonProperty]
        public float fP1;
        [JsonProperty]
        public float fP2;
        [JsonProperty]
        public int F;
        [JsonProperty]
        public int Fkey;

        /// <summary>
        /// Not serialized. It is created by the constructor or by OnAfterLoad and set to null on
        /// leave.
        /// </summary>
        SkillActionHelper Skill;
        NpcFightDriver Driver;

        public ToilSkillAction()
        {
        }

        public ToilSkillAction(string name, float fp1 = 0f, float fp2 = 0f, string sp1 = "", string sp2 = "", int from = 0, int fkey = 0)
        {
            skillname = name;
            Skill = new SkillActionHelper();
            Skill.Init(skillname);
            fP1 = fp1;
            fP2 = fp2;
            sP1 = sp1;
            sP2 = sp2;
            F = from;
            Fkey = fkey;
            Skill.Set("fParam1", fP1);
            Skill.Set("fParam2", fP2);
            Skill.Set("sParam1", sP1);
            Skill.Set("sParam2", sP2);
            Skill.Set("EventFromID", F);
            Skill.Set("EventFromKey", Fkey);
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            // The helper's state is written into sP1 before the base save runs.
            data.sP1 = Skill.GetSaveData();
            base.OnGetSaveData(data);
        }

        protected override void OnLoadSaveData(SL_Toil data)
        {
            base.OnLoadSaveData(data);
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            // The parameters and the bind to the NPC are set before LoadData, so the saved state
            // is applied to a helper initialised like the one the constructor built.
            Skill = new SkillActionHelper();
            Skill.Init(skillname);
            Skill.Set("bind",npc);
            Skill.Set("fParam1", fP1);
            Skill.Set("fParam2", fP2);
            Skill.Set("sParam1", sP1);
            Skill.Set("sParam2", sP2);
            Skill.Set("EventFromID", F);
            Skill.Set("EventFromKey", Fkey);

            Skill.LoadData(data.sP1);
            Driver = npc.GetStep<NpcFightDriver>();
        }

        /// <summary>
        /// A value of -1 means the sing time has not been read yet; it is fetched from the helper
        /// on the first step. It is not serialized, so it is read again after loading.
        /// </summary>
        private float casttime = -1f;
        protected override void OnEnterToil(KStateQUnit unit)
        {
            Driver = npc.GetStep<NpcFightDriver>();
            // Any exception while entering ends the toil as failed instead of propagating.
            try
            {
                Skill.Set("bind", npc);
                string s = Skill.GetAnimation();
                if (!string.IsNullOrEmpty(s))
                {
                    npc.PlayAnimation(s);
                }
                state = SkillActionState.Singing;
                Skill.Enter();
            }catch(Exception e)
            {
                KLog.Err("skillaction Enter:{0}\n{1}",skillname, e.Message);
                m_bDid = false;
                unit.IsFinished = true;
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            try
            {
                // Unless this toil's Flag is die, a dying fight driver ends the skill and counts
                // it as done.
                if(Flag != "die" && Driver.Dying)
                {
                    m_bDid = true;
                    unit.IsFinished = true;
                    return;
                }
                if (casttime == -1f)
                    casttime = Skill.GetSingTime();
                // States can advance within a single step. Singing becomes Cast, Cast calls
                // Skill.Cast once and becomes Casting, and Casting steps the helper in the same
                // call.
                if (state == SkillActionState.Singing && unit.keeptime >= casttime)
                {
                    state = SkillActionState.Cast;
                }

                if (state == SkillActionState.Cast)
                {
                    Skill.Cast();
                    state = SkillActionState.Casting;
                }
                if (state == SkillActionState.Casting)
                {
                    // Step returns 0 to continue, -1 for failure, and any other value for success.
                    int ret = Skill.Step(dt, unit.keeptime);
                    if (ret == 0)
                        return;
                    if(ret == -1)
                    {
                        m_bDid = false;
                        unit.IsFinished = true;
                    }
                    else
                    {
                        m_bDid = true;
                        unit.IsFinished = true;
                    }
                }
            }catch(Exception e)
            {
                KLog.Err("skillaction Step:{0}\n{1}",skillname,e.Message);
                m_bDid = false;
                unit.IsFinished = true;
            }
        }
        public override string GetDesc()
        {
            if (Skill != null)
                return Skill.GetName();
            return base.GetDesc();
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            try
            {
                if (Skill != null)
                {
                    // The helper is torn down once and then cleared. The CastSkill event fires
                    // whether or not a helper existed.
                    Skill.Leave(m_bDid);
                    Skill.Destory();
                    Skill = null;
                }
                EventMgr.Instance.FightDriverEventTrigger(g_emFightDriverEvent.CastSkill, npc, 0f, 0f, skillname);
            }catch(Exception e)
            {
                KLog.Err("skillaction Level:{0}\n{1}", skillname, e.Message);
            }
        }

        public enum SkillActionState
        {
            None,
            Singing,
            Cast,
            Casting,
        }
    }
}
