/*
 * A treatment toil: the NPC faces the owner of the job's command and uses a drug given to the
 * constructor or held in its hand, working for 24 divided by work efficiency times TreatSpeed. On
 * leave, one unit of the drug is consumed regardless of outcome. A completed run that passes the
 * TreatSuccessChance roll sets the damage's treat duration and value from the drug, adds a timed
 * drug modifier to the patient and adds a ThankTreat favour toward the NPC. Any other outcome may
 * raise the damage's progress. Medicine experience and DoLoveJob apply either way, unless no
 * damage is known. The drug, patient and damage are saved as IDs and resolved again after load.
 */
using System;
using XiaWorld.UI;
using XiaWorld.SaveLoad;
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.Modifier;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilTreat : ToilBase
    {
        ItemThing drug;
        NpcBodyData.NpcDamage damage;

        public ToilTreat()
        {
        }

        public ToilTreat(NpcBodyData.NpcDamage d, ItemThing drugitem = null)
        {
            damage = d;
            drug = drugitem;
        }

        public override string ToilAnimation
        {
            get
            {
                return "assemble";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            if(drug != null)
                data.nP1 = drug.ID;
            if (damage != null)
            {
                // A damage is found again through its owner's body data, so both the owner ID and
                // the damage ID are stored.
                data.nP2 = damage.Part.Owner.ID;
                data.nP3 = damage.ID;
            }
            else
            {
                KLog.Err("OnGetSaveData errr");
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            drug = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as ItemThing;
            Npc owner = ThingMgr.Instance.FindThingByID(TempLoadData.nP2) as Npc;
            if(owner != null)
                damage = owner.PropertyMgr.BodyData.GetDamage(TempLoadData.nP3);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            Npc p = Job.CMD.OwnerThing as Npc;
            npc.view.Face2Pos(p.ViewPos, false);
            if (drug == null)
                drug = npc.ItemInHand;
            GException.G_Assert(drug != null);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            float s = 24f / (npc.GetWorkEfficiency(Job) * npc.GetProperty("TreatSpeed"));
            SetProgress(unit.keeptime / s);
            if (unit.keeptime >= s)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // The drug is used up before the damage check, so it is spent even if the toil failed
            // or the damage is gone.
            if (drug != null)
                drug.SubCount(1);
            if (damage == null)
                return;
            
            if (m_bDid && World.RandomRate(npc.GetProperty("TreatSuccessChance")))
            {
                if (drug != null)
                {
                    // Duration is the drug's Duration times 600, e.g. 2 gives 1200. The same value
                    // becomes the modifier's duration below.
                    damage.TreatDuration = drug.def.Item.Drug.Duration * 600f;
                    // The treat value is the drug's Value plus TreatmentExpectQuality scaled by a
                    // random fraction between the min and max quality percents.
                    damage.Treat = drug.def.Item.Drug.Value + npc.GetProperty("TreatmentExpectQuality")* World.RandomRange(npc.GetProperty("TreatmentRealQualityPercentMin"), npc.GetProperty("TreatmentRealQualityPercentMax"));

                    Npc owner = damage.Part.Owner;
                    ModifierBase p = owner.PropertyMgr.AddModifier("Sys_DrugTime");
                    p.Name = drug.def.ThingName;
                    p.Desc = string.Format(TFMgr.Get("{0}正在发挥药效"), drug.def.ThingName);
                    p.Duration = damage.TreatDuration;
                }
                damage.Part.Owner.AddFavour(npc, "ThankTreat");
            }
            else
            {
                // On failure there is a 0.6 chance that progress grows by up to 40% of itself,
                // capped at 0.9. For example, 0.5 becomes at most 0.7.
                if (World.RandomRate(0.6f))
                    damage.Progress = Mathf.Clamp(damage.Progress + damage.Progress * World.RandomRange(0f, 0.4f), 0f, 0.9f);
            }
            float extEXP = 1f;
            extEXP = npc.GetProperty("WorkKindEXPContent_Treat");

            // Experience is a flat 24 times the work-kind multiplier, independent of how long the
            // toil ran.
            npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Medicine, extEXP * 24f);
            Job.DoLoveJob();
        }
        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("治疗:{0}上的{1}"), damage.Part.def.DisplayName, damage.def.DisplayName);
        }
        public override string GetToilKey()
        {
            return "treat";
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Treat", npc, damage.Part.Owner, string.Format(TFMgr.Get("{0}的{1}"), damage.Part.Owner.GetName(), damage.Part.def.DisplayName));
        }
    }
}
