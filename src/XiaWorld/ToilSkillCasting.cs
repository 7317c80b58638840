/*
 * ToilSkillCast takes FightBody.WaitCast into Casting and moves through three phases on the toil's
 * keeptime. Sing lasts until SingTime; Cast releases the skill at SingTime plus a weapon hit-point
 * offset; CastEnd finishes at the skill's cast time plus that offset plus 0.1. For normal attacks
 * a random weapon attack animation is chosen, and its index drives both the animation and the
 * offsets. OnLeaveToil clears the sing flag, returns to Idle and empties Casting. ToilSkillSing
 * only waits out the SingTime of a named skill.
 */
using System;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    //施放技能
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ToilSkillCast : ToilBase
    {
        [Newtonsoft.Json.JsonPropertyAttribute]
        bool casted = false;

        /// <summary>
        /// Saved so a loaded toil resumes in the same phase; skilldef is not saved and is rebuilt
        /// in OnAfterLoad.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute]
        emSkillState CastState = emSkillState.None;

        [Newtonsoft.Json.JsonPropertyAttribute]
        ThingDef WeaponDef;

        FightSkillDef skilldef;

        [Newtonsoft.Json.JsonPropertyAttribute]
        int normalAtkIndex = -1;

        public ToilSkillCast() { }

        public ToilSkillCast(string skill)
        {

        }

        protected override bool OnCheckCondition()
        {
            // The toil's condition holds only while a skill is being cast.
            if (npc.FightBody.Casting == null) return false;

            return true;
        }

        protected override void OnAfterLoad(SaveLoad.SL_Toil data)
        {
            if (npc.FightBody.Casting == null) return;
            skilldef = FightMgr.Instance.SkillTemplate.GetDef(npc.FightBody.Casting.Skill);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // WaitCast is cleared as it is taken, so a queued skill is picked up by only one toil.
            npc.FightBody.Casting = npc.FightBody.WaitCast;
            npc.FightBody.WaitCast = null;

            if(npc.FightBody.Casting == null)
            {
                unit.IsFinished = true;
                return;
            }

            skilldef = FightMgr.Instance.SkillTemplate.GetDef(npc.FightBody.Casting.Skill);

            if (npc.FightBody.Casting.Skill == npc.FightBody.NormalAttack)
            {
                WeaponDef = npc.Equip.GetWeapon().def;

                var atkAnis = WeaponDef.Item.Equip.AtkAnis;

                if (atkAnis != null)
                {
                    normalAtkIndex = World.RandomRange(0, atkAnis.Count);
                }

                if (atkAnis != null && npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
                {
                    // With LostHand at 2 or more, the index is forced. For example, 5 animations
                    // give index 3 and 2 animations give index 1. An empty list makes the clamp
                    // return -1, which turns weapon animation off.
                    normalAtkIndex = Mathf.Clamp(3, 0, atkAnis.Count - 1);
                }
            }

            SingBegin();
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // While a NormalFabao skill runs, the caster turns toward its fabao on every step.
            if (skilldef.Name == "NormalFabao")
            {
                var fb = FightMgr.Instance.FabaoMgr.GetFaBao(npc.FightBody.FabaoID);
                if (fb != null)
                {
                    npc.view.Face2Pos(fb.Pos, false);
                }
            }

            // The shield shows only for NormalShield and is hidden on every step of any other
            // skill.
            if(skilldef.Name == "NormalShield")
            {
                npc.view.OpenShield();
            }
            else
            {
                npc.view.HideShield();
            }

            switch (CastState)
            {
                case emSkillState.Sing:
                    SingStep(dt, unit);

                    break;
                case emSkillState.Cast:
                    CastStep(dt, unit);
                    break;
                case emSkillState.CastEnd:
                    CastEndStep(dt, unit); break;
            }
        }

        void SingBegin()
        {
            // Ling is paid when singing starts, before the skill is released.
            npc.FightBody.CostSkillLing(npc.FightBody.Casting.Skill);
            CastState = emSkillState.Sing;
            npc.AddSpecialFlag(g_emNpcSpecailFlag.SkillSing);

            if (!string.IsNullOrEmpty(skilldef.SingAni))
            {
                npc.PlayAnimation(skilldef.SingAni, true, 0);
            }
        }

        void SingStep(float dt, KStateQUnit unit)
        {
            // For example, 0.6 into a 1.5 sing gives progress 0.4.
            SetProgress(unit.keeptime / skilldef.SingTime);

            // CastBegin switches the state, so CastStep first runs on the next step.
            if (unit.keeptime >= skilldef.SingTime)
            {
                CastBegin();
            }
        }

        void CastBegin()
        {
            npc.SubSpecialFlag(g_emNpcSpecailFlag.SkillSing);

            CastState = emSkillState.Cast;

            // A chosen weapon animation takes priority over the skill's CastAni.
            if (normalAtkIndex >= 0)
            {
                var atkAnis = WeaponDef.Item.Equip.AtkAnis;
                npc.PlayAnimation(atkAnis[normalAtkIndex].Name, true, 0);
            }
            else if (!string.IsNullOrEmpty(skilldef.CastAni))
            {
                npc.PlayAnimation(skilldef.CastAni, true, 0);
            }
        }

        void CastStep(float dt, KStateQUnit unit)
        {
            //需要计算基于面板的出击时间
            float extrastart = 0;

            Vector3? bipposition = null;

            EquipData.AtkAniData atkData = null;
            if (normalAtkIndex >= 0)
            {
                atkData = WeaponDef.Item.Equip.AtkAnis[normalAtkIndex];
                // For example, HitPoint 12 adds about 0.4, so with SingTime 1.0 the skill is
                // released once keeptime reaches 1.4.
                extrastart = atkData.HitPoint * 0.033333f;
            }

            if (unit.keeptime >= skilldef.SingTime + extrastart)
            {
                if(atkData != null && !string.IsNullOrEmpty(atkData.Bip))
                {
                    // The bone position becomes the skill's starting position.
                    bipposition = npc.GetBipPosition(atkData.Bip);
                }
                Cast(npc,0, bipposition);
                CastEndBegin();
            }
        }

        void CastEndBegin()
        {
           
            CastState = emSkillState.CastEnd;
        }

        void CastEndStep(float dt, KStateQUnit unit)
        {
            float extrastart = 0;
            if (normalAtkIndex >= 0)
            {
                var atkAnis = WeaponDef.Item.Equip.AtkAnis;
                // For example, a cast time of 1.2 with HitPoint 12 finishes at keeptime 1.2 + 0.4
                // + 0.1 = 1.7.
                extrastart = atkAnis[normalAtkIndex].HitPoint * 0.033333f + 0.1f;
            }

            if (unit.keeptime >= FightMgr.Instance.GetSkillCastTime(skilldef.Name, npc) + extrastart)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        /// <summary>
        /// Recovers the skill's CD, then casts FightBody.Casting, so Casting must be set before the
        /// call.
        /// </summary>
        public static void Cast(Npc npc,int fid = 0, Vector3? beginpos = null)
        {
            npc.FightBody.RecoverCD(npc.FightBody.Casting.Skill);
            npc.FightBody.DoCastSkill(npc.FightBody.Casting, null,fid,beginpos);
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // Runs on every exit, interrupted or not, so the sing flag and Casting never outlive
            // the toil.
            npc.SubSpecialFlag(g_emNpcSpecailFlag.SkillSing);
            npc.PlayAnimation("Idle", true, 0);
            npc.FightBody.Casting = null;
        }

        public override string GetDesc()
        {
            return TFMgr.Get("施放");
        }
    }

    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ToilSkillSing : ToilBase
    {
        /// <summary>
        /// Only the name is saved; skilldef is looked up from it again after a load.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute]
        private string skillname;

        FightSkillDef skilldef;

        public ToilSkillSing() { }

        public ToilSkillSing(string skill)
        {
            skillname = skill;
            skilldef = FightMgr.Instance.GetSkillDef(skillname);
        }

        public override string ToilAnimation
        {
            get
            {
                return skilldef.SingAni;
            }
        }

        protected override void OnAfterLoad(SaveLoad.SL_Toil data)
        {
            skilldef = FightMgr.Instance.GetSkillDef(skillname);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {

        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // Completes once keeptime reaches SingTime, without releasing any skill.
            if (unit.keeptime >= skilldef.SingTime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {

        }

        public override string GetDesc()
        {
            return TFMgr.Get("聚气");
        }
    }
}
