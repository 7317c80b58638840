/*
 * Runs as one step of a job. OnEnterToil checks and pays the costs and sets the flags, and
 * OnStepToil waits out the channel and calls Draw. OnLeaveToil then undoes the caster's flags and
 * the target's link whatever the outcome. Only the target's ID is saved, so after loading the
 * target and the magic are looked up again and the target's WantSee link is restored.
 */
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.Modifier;

namespace XiaWorld
{
    /// <summary>
    /// Draws another's gong (the order's magic, named by WorkParam3, CMD.def.Param the way): the
    /// caster pays the magic's costs on entry, channels for the magic's Param1 seconds while the
    /// target is held facing it, and then takes the share Param2 of the target's cultivation (a
    /// disciple's stage value, anyone else's foundation) into its own. Ways 5 and 6 instead bind
    /// the target to keep giving: a modifier on the target passes its gains on to the caster day
    /// by day. Moods, flags and the sight of it go as for drawing ling (ToilAbsorbLing).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilAbsorbGong : ToilBase
    {
        [JsonProperty]
        private int targetid;

        private Npc target;
        private MagicDef magic;

        public ToilAbsorbGong()
        {
        }

        public ToilAbsorbGong(Npc t)
        {
            target = t;
            targetid = t != null ? t.ID : 0;
        }

        public override string ToilAnimation
        {
            get
            {
                return "chuangong1";
            }
        }

        private int Way
        {
            get
            {
                // Way is read from the command's def on each use and is never stored.
                return Job.CMD.def.Param;
            }
        }

        protected override void OnAfterLoad(SaveLoad.SL_Toil data)
        {
            if (targetid > 0)
            {
                target = ThingMgr.Instance.FindThingByID(targetid) as Npc;
            }
            magic = PracticeMgr.Instance.GetMagicDef((string)Job.CMD.WorkParam3);
            if (target != null && target != npc)
            {
                target.WantSee = Job.CMD as CommandCanSeeBase;
                target.WantSee.Caster = npc;
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            GException.G_Assert(Job.CMD.WorkParam3 != null);
            magic = PracticeMgr.Instance.GetMagicDef((string)Job.CMD.WorkParam3);
            GException.G_Assert(magic != null);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Practice);

            // All three costs are checked before any is paid, so a failed check leaves the caster
            // as it was and ends the step undone. Example: with CostAge 10 and MaxAge minus Age of
            // 8, the step stops at once.
            if (npc.LingV < magic.CostLing || npc.MaxAge - npc.Age < magic.CostAge
                || npc.PropertyMgr.Practice.StageValue < magic.CostGong)
            {
                m_bDid = false;
                unit.IsFinished = true;
                return;
            }
            // From here the costs, penalty and school scores are all applied in full, with no
            // refund if the channel later fails.
            npc.AddLing(-magic.CostLing);
            npc.PropertyMgr.AddMaxAge(-magic.CostAge);
            npc.PropertyMgr.Practice.AddPractice(-magic.CostGong);

            npc.PropertyMgr.Practice.AddPenalty(magic.Penalty);
            SchoolMgr.Instance.BaseScore += magic.ScoreBase;
            SchoolMgr.Instance.BadScore += magic.ScoreBad;
            SchoolMgr.Instance.GoodScore += magic.ScoreGood;

            // A caster aimed at itself gets no facing, target flag, mood or WantSee link.
            if (target != null && target != npc)
            {
                npc.view.Face2Pos(target.ViewPos, false);
                target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING);
                PracticeMgr.Instance.AddMagicMood(magic, target, npc);
                target.WantSee = Job.CMD as CommandCanSeeBase;
                target.WantSee.Caster = npc;
            }
            if (!string.IsNullOrEmpty(magic.Ani))
            {
                npc.PlayAnimation(magic.Ani);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.MagicCast, npc, magic.Name);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // A target that vanishes or dies ends the step undone, after the costs were already
            // paid.
            if (target == null || !target.IsValid || target.IsDeath)
            {
                m_bDid = false;
                unit.IsFinished = true;
                return;
            }
            // The channel lasts at least one second. Example: Param1 of 0.4 gives keep 1, while
            // Param1 of 5 gives keep 5, so at keeptime 2 the progress is 0.4 and the step goes on.
            float keep = Mathf.Max(1f, magic.Param1);
            SetProgress(unit.keeptime / keep);
            if (unit.keeptime < keep)
            {
                return;
            }
            Draw();
            m_bDid = true;
            unit.IsFinished = true;
        }

        /// <summary>
        /// The drawing itself, once the channel is complete.
        /// </summary>
        private void Draw()
        {
            if (Way == 5 || Way == 6)
            {
                // Nothing is drawn at once for these ways; only a modifier of the matching type is
                // given the caster's ID.
                ModifierBase m = target.AddModifier(Way == 5 ? "Modifier_AbsorbGong_5" : "Modifier_AbsorbGong_6");
                if (m is Modifier_AbsorbGong_5)
                {
                    (m as Modifier_AbsorbGong_5).npcid = npc.ID;
                }
                else if (m is Modifier_AbsorbGong_6)
                {
                    (m as Modifier_AbsorbGong_6).npcid = npc.ID;
                }
                return;
            }
            NpcPractice from = target.PropertyMgr.Practice;
            // The share is clamped to 0..1, so the target never loses more than its whole value.
            // Example: a disciple with StageValue 200 and Param2 0.25 loses 50, and the caster
            // gains 50 practice and 50 tree experience.
            float share = Mathf.Clamp01(magic.Param2);
            float v;
            if (target.IsDisciple)
            {
                v = from.StageValue * share;
                from.AddPractice(-v);
            }
            else
            {
                v = from.ZhuJiValue * share;
                from.AddZhuJi(-v);
            }
            // When nothing is drawn, as with a zero share or a zero value, the caster gains
            // nothing and the target gets no last-hit mark.
            if (v <= 0f)
            {
                return;
            }
            npc.PropertyMgr.Practice.AddPractice(v);
            npc.PropertyMgr.Practice.AddTreeExp(v);
            target.FightBody.SetLastHit(npc);
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // The caster's flags are added before the cost check, so removing them here matches
            // even after an early finish.
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.None);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
            if (target != null && target != npc)
            {
                target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING);
                if (target.WantSee != null)
                {
                    target.WantSee.Caster = null;
                }
                target.WantSee = null;
            }
            // The school's magic count rises on every leave, done or not, while achievements and
            // tracking count only a done cast by a player's npc that is not a visitor.
            SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Magic, 1);
            if (m_bDid && magic != null && npc.IsPlayerThing && !npc.IsVistor)
            {
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.UseMagic, 0, magic.Name);
                GameWatch.Instance.BuryingPoint(BuryingPointType.Magic, magic.Name);
            }
        }

        public override string GetToilKey()
        {
            return "absorbgong";
        }

        public override string GetDesc()
        {
            if (magic != null)
            {
                return magic.Desc;
            }
            return TFMgr.Get("吸功");
        }
    }
}
