/*
 * Refines the item an NPC holds into a fabao. Entering records the item's ID, computes the time
 * required from its rate and ling value, and deducts ling at once. Steps only report progress
 * until that time passes. A successful leave calls MakeFaBao, which rolls a success chance and
 * creates, names and drops the fabao, or reports failure. An interrupted leave consumes one item
 * and reports failure. In both cases the newbie task 24 is finished when World.Instance.NewBee is
 * true.
 */
using System.Collections.Generic;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilRefining : ToilBase
    {
        [JsonProperty]
        private int itemID;
        [JsonProperty]
        private float costtime;

        public ToilRefining() { }

        public override string ToilAnimation
        {
            get
            {
                return "dazuo";
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // The item is tracked by ID, so later phases look it up again instead of relying on
            // ItemInHand.
            itemID = npc.ItemInHand.ID;
            var item = ThingMgr.Instance.FindThingByID(itemID) as ItemThing;
            // For example, Rate 2 and LingV 1000 give 160 + 10 = 170. Manual level 10 and no bonus
            // make the divisor 1.2, so about 141.7 seconds.
            costtime = (item.Rate * 80f + item.LingV / 100f) /
                (1f + 0.02f * npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual) + npc.GetProperty("FabaoMake_SpeedAddV"));

            // The ling cost is Rate² × 500, for example 4500 for Rate 3. It is paid at entry and
            // not refunded on interrupt.
            int needling = npc.ItemInHand.Rate * npc.ItemInHand.Rate * 500;
            npc.AddLing(-needling);
        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            SetProgress(unit.keeptime / costtime);
            if (unit.keeptime >= costtime)
            {
                m_bDid = true;
                unit.IsFinished = true;
                return;
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (m_bDid)
            {
                MakeFaBao();
            }
            else
            {
                // An interrupted refine still consumes one item.
                var item = ThingMgr.Instance.FindThingByID(itemID) as ItemThing;
                item.SubCount(1);

                if (!MessageMgr.UseOldMessage)
                {
                    MessageMgr.Instance.AddMessage(38, new List<Thing>() { npc }, null, 1);
                }
                else
                {
                    MsgMgr.Instance.AddMsg(2, npc);
                }
                if (npc.InBuilding.View != null)
                {
                    npc.InBuilding.View.OnWorkFinished(false);
                }
            }
            if (World.Instance.NewBee)
            {
                TeachMgr.Instance.FinishTask(24);
            }
        }

        public override string GetDesc()
        {
            return TFMgr.Get("炼器中");
        }
        public override string GetToilKey()
        {
            return "refining";
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Refining", npc, null, ThingMgr.Instance.FindThingByID(itemID).GetName());
        }

        //制造法宝
        private void MakeFaBao()
        {
            // This assumes the job's command is a CommandRefiningFabao.
            var kind = (Job.CMD as CommandRefiningFabao).kind;
            var item = ThingMgr.Instance.FindThingByID(itemID) as ItemThing;

            //成功率增加
            float qualityR = 0.6f - 0.4f* item.Rate+ 0.1f* npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual
                ) + GameDefine.MindState2Refining[npc.Needs.GetNeedLevel(g_emNeedType.MindState)]
                + npc.GetProperty("FabaoMake_SuccessRateAddV");

            if (World.RandomRate(
                qualityR
                ))//制作成功
            {
                //灵力继承的影响
                const float divisor = 1f; // 除数
                var bd = npc.InBuilding;
                // The luck term is Luck plus the building's FengShui bonus. With a term of 2,
                // LuckV ranges from 1 − 0.10 to 1 + 0.20.
                float FSQ = (npc.PropertyMgr.Luck * divisor + GameDefine.FengShuiRefining[(int)bd.FengShui]);
                //幸运乘区
                float LuckV = 1f + World.RandomRange((FSQ * -5), (FSQ * 10)) / 100f;

                float lingV = npc.GetProperty("FabaoMake_LingInheritRateAddV")
                    * GameDefine.MindState2RefiningRate[npc.Needs.GetNeedLevel(g_emNeedType.MindState)]
                    * LuckV;
                float addq = npc.GetProperty("FabaoMake_QualityAddV") + npc.GetProperty("MadeQualityAddValue")
                    + npc.GetProperty("ManufactureExpectQuality")* World.RandomRange(npc.GetProperty("ManufactureRealQualityPercentMin"), npc.GetProperty("ManufactureRealQualityPercentMax"));
                // The chance scales with the MindState need value, for example 0.1 × 50 / 50 =
                // 0.1.
                float added12 = npc.GetProperty("FabaoMake_TwelveRateChance") * npc.Needs.GetNeedValue(g_emNeedType.MindState) / 50f;
                var fb = ThingMgr.Instance.AddFaBao(item, kind, lingV, addq, added12);
                // The fabao copies the item's data before the item's count is reduced at the end
                // of the method.
                fb.CopyFSItemData(item);
                fb.SetName(ThingMgr.Instance.RandomFabaoName(item, SchoolMgr.Instance.PrestigeRank));
                fb.NeedClick = true;
                fb.Author = npc.GetName();
                npc.map.DropItem(fb, npc.Key, true, true);

                if (!MessageMgr.UseOldMessage)
                {
                    MessageMgr.Instance.AddMessage(38, new List<Thing>() { fb }, npc.GetName(), 0);
                }
                else
                {
                    MsgMgr.Instance.AddMsg(3, fb, npc.GetName());
                }

                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Fabao, 1);
                // Achievements unlock for rate 12 or above and for a quality of exactly 1.
                if (fb.Rate >= 12) GameWatch.Instance.Achievement.UnLockAchievement((int)g_emAchievementFlag.Refining2401Rate);
                if (fb.GetQuality() == 1f) GameWatch.Instance.Achievement.UnLockAchievement((int)g_emAchievementFlag.Refining1UpFab);
                // Tree experience is Rate² × 10, for example 90 for Rate 3.
                npc.PropertyMgr.Practice.AddTreeExp(fb.Rate * fb.Rate * 10);

                if (npc.InBuilding.View != null)
                {
                    npc.InBuilding.View.OnWorkFinished(true);
                }

                GameWatch.Instance.BuryingPoint(BuryingPointType.Refining, new Dictionary<string, object>
                {
                    {"Stuff", item.GetName() },
                    {"Rate", fb.Rate}
                });

                NpcMgr.Instance.TriggerNpcStory("RefiningSucceed", npc, null, fb.GetName());
            }
            else
            {

                npc.PropertyMgr.Practice.AddTreeExp(30);
                NpcMgr.Instance.TriggerNpcStory("RefiningFailed", npc, null, item.GetName());

                if (!MessageMgr.UseOldMessage)
                {
                    MessageMgr.Instance.AddMessage(38, new List<Thing>() { npc }, null, 1);
                }
                else
                {
                    MsgMgr.Instance.AddMsg(2, npc);
                }
                if (npc.InBuilding.View != null)
                {
                    npc.InBuilding.View.OnWorkFinished(false);
                }

                GameWatch.Instance.BuryingPoint(BuryingPointType.Refining, 0);
            }
            // The attempt count and the item's consumption apply to success and failure alike.
            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Refining_Count, 1);
            item.SubCount(1);
        }
    }
}
