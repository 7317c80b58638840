/*
 * Runs a practice session of one of three kinds: Faba, Shield or Skill. Entering picks a random
 * length, sets the practice behaviour and special flags, and starts the effects of the chosen
 * kind. Each step advances practice and tree experience and drains the Practice need. The session
 * ends when the need level reaches Normal or the length has passed. Leaving recalls any fabaos,
 * closes the shield and undoes the entry changes in reverse. The kind also selects the toil key
 * and description.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.Fight;
using DG.Tweening;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilPracticeSkill : ToilBase
    {
        [JsonProperty]
        float keeptime;
        [JsonProperty]
        int kind = 0;
        [JsonProperty]
        int fabaoid = 0;
        /// <summary>
        /// IDs of the fabaos created on entry for the Faba kind, kept so that OnLeaveToil can
        /// recall them.
        /// </summary>
        [JsonProperty]
        List<int> fabaoIds = null;

        public ToilPracticeSkill() { }

        public ToilPracticeSkill(int k)
        {
            kind = k;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // 0.8 to 1.2 times 600 gives a session of 480 to 720 seconds.
            keeptime = World.RandomRange(0.8f, 1.2f) * 600f;
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Skill);

            if (kind == (int)g_emPracticeType.Faba)
            {
                fabaoIds = new List<int>();
                // Each attack-fabao equipment slot that holds an item launches one fabao in
                // practice mode.
                foreach (var type in GameDefine.AtkFabaoEquipTypes)
                {
                    var item = npc.Equip.GetEquip(type);
                    if(item != null)
                    {
                        var fabao = FightMgr.Instance.FabaoMgr.CreateFaBao(item, npc, 0, g_emFaBaoMode.Practice);
                        BuildingThing targetBuild = null;
                        // There is a 30% chance of looking for an AtkPractice building with a
                        // range argument of 30. Without one, the fabao targets the NPC's own fight
                        // body.
                        if (World.RandomRate(0.3f))
                        {
                            targetBuild = npc.map.Things.FindBuilding(npc, 30, "AtkPractice");
                        }
                        if (targetBuild != null)
                        {
                            fabao.SetTarget(targetBuild.FightBody);
                        }
                        else
                        {
                            fabao.SetTarget(npc.FightBody);
                        }
                        fabaoIds.Add(fabao.ID);
                    }
                }
                npc.PlayAnimation("Fabao", true);
            }
            else if (kind == (int)g_emPracticeType.Shield)
            {
                if (npc.view != null)
                {
                    npc.view.OpenShield();
                }
                npc.PlayAnimation("chuangong1", true);
            }
            else if (kind == (int)g_emPracticeType.Skill)
            {
                // A tiny countdown, so the first cast happens on one of the next steps.
                castskill = 0.01f;
            }

            npc.map.AddHotFreePoint(npc.Key);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye);
        }
        protected override void OnAfterLoad(SL_Toil data)
        {

        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // The session stops early once the Practice need level has reached Normal.
            if (npc.Needs.GetNeedLevel(g_emNeedType.Practice) >= (int)g_emTryStudyLimitNeedLevel.Normal)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }

            // For example, a dt of 0.5 gives 0.125 practice and 1.5 tree experience.
            npc.PropertyMgr.Practice.DoPractice(dt * 0.25f, true);
            npc.PropertyMgr.Practice.AddTreeExp(dt * 3f);
            npc.Needs.AddNeedValue(g_emNeedType.Practice, -npc.PropertyMgr.Practice.GetPracticeCost() * npc.GetProperty("DeepPracticeSpeedSpecialCoefficient") * dt);

            SetProgress(unit.keeptime / keeptime);
            if (kind == (int)g_emPracticeType.Shield)
            {
                // hit is not serialized and starts at 0, so the first step drives it below zero
                // and shows a hit at once. The next hit is then 0.2 to 1 second away.
                if (hit >= 0f)
                {
                    hit -= dt;
                    if (hit <= 0f)
                    {
                        if (npc.view != null)
                        {
                            npc.view.OpenShield();
                            npc.view.ShieldHit(null, false);
                        }
                        hit = World.RandomRange(0.2f, 1f);
                    }
                }
            }
            else if (kind == (int)g_emPracticeType.Skill)
            {
                if (castskill >= 0f)
                {
                    castskill -= dt;
                    if (castskill <= 0f)
                    {
                        // A random cast animation is played. 1% of casts pick an AOE effect and
                        // the rest a single-target effect, both matching the Gong's element.
                        var aniname = CastAni[World.RandomRange(0, CastAni.Length)];
                        npc.PlayAnimation(aniname, true);

                        int ef = 0;
                        if (World.RandomRate(0.01f))
                        {
                            ef = EffectPool.Instance.RandomEffect(g_emSkillShape.Aoe, g_emFightSkillTargetTeam.None,
                        npc.PropertyMgr.Practice.Gong.ElementKind);
                        }
                        else
                        {
                            ef = EffectPool.Instance.RandomEffect(g_emSkillShape.Single, g_emFightSkillTargetTeam.None,
                        npc.PropertyMgr.Practice.Gong.ElementKind);
                        }
                        // Without a view no effect is spawned, but the cast timer below is still
                        // reset.
                        if (npc.view != null)
                        {
                            var g = EffectPool.Instance.GetEffect(ef, npc.ViewHitPos);
                            g.transform.SetParent(npc.view.RotHandle);
                        }
                        // The next cast waits for the length of the animation just played.
                        castskill = NpcMgr.Instance.AniData.GetAnimationData(aniname).length;
                    }
                }
            }

            if (unit.keeptime >= keeptime)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
        }

        private string[] CastAni = new string[]{"LJjineng7","LJjineng8",
            "LJjineng9","LJjineng10","LJjineng11"};
        float castskill = 0f;
        float hit = 0f;

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (fabaoid > 0)
            {
                var fabao = FightMgr.Instance.FabaoMgr.GetFaBao(fabaoid);
                if (fabao != null)
                {
                    fabao.Recall();
                }
            }

            // The list is cleared after recall, so a second leave does not recall the fabaos
            // again.
            if (fabaoIds != null)
            {
                foreach (var id in fabaoIds)
                {
                    var fabao = FightMgr.Instance.FabaoMgr.GetFaBao(id);
                    if (fabao != null)
                    {
                        fabao.Recall();
                    }
                }
                fabaoIds = null;
            }

            if (kind == (int)g_emPracticeType.Shield)
            {
                if (npc.view != null)
                {
                    npc.view.CloseShield();
                }
            }
            npc.map.RemoveHotFreePoint(npc.Key);
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.None);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye);
        }
        public override string GetToilKey()
        {
            if (kind == (int)g_emPracticeType.Skill) return "practiceskill1";
            if (kind == (int)g_emPracticeType.Shield) return "practiceskill2";
            if (kind == (int)g_emPracticeType.Faba) return "practiceskill3";

            // Unknown kinds fall back to the Skill key, while GetDesc returns an empty string for
            // them.
            return "practiceskill1";
        }
        public override string GetDesc()
        {
            if (kind == (int)g_emPracticeType.Skill) return TFMgr.Get("术法");
            if (kind == (int)g_emPracticeType.Shield) return TFMgr.Get("护体");
            if (kind == (int)g_emPracticeType.Faba) return TFMgr.Get("御物");
            return string.Empty;
        }
    }
}
