/*
 * Carries out the player's answer to a waiting visitor, who is the command's owner. The worker
 * walks up, greets it face to face, then plays an animation whose kind and length depend on the
 * command definition's Param. When the job ends after having run, the same Param decides the
 * result: 1 takes the visitor in, 2 helps it, 3 sends it away, and 4 rolls a persuasion check to
 * keep it. The helper type that JobWaitHelp stored on the visitor is read on entry and changes how
 * taking it in plays out.
 */
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobWalkerHelp : JobBase
    {
        /// <summary>
        /// Serialized copy of the visitor's HelperType flag, refreshed in OnEnterJob. A value of 3
        /// selects the temporary-worker branch of Param 1.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute]
        private int helptype = 0;

        public JobWalkerHelp() { }

        protected override void OnInit(params object[] objs)
        {
        }
        
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();

            retlist.Add(ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch, 0, true).SetMoveLock(true).SetMinDis(1f));

            // Param sets the closing animation and the duration of both the greeting and that
            // animation: 1 and 3 last 5, 2 lasts 10, and 4 lasts 20. Any other value plays ksXL
            // for 5.
            string aniname = "ksXL";
            float dur = 5;
            switch (CMD.def.Param)
            {
                case 1: aniname = "kskd"; break;
                case 2: aniname = "ksXL"; dur = 10; break;
                case 3: aniname = "ksjujue"; break;
                case 4:dur = 20;aniname = "ksXL"; break;
            }

            retlist.Add(new ToilFaceIdle(CMD.OwnerThing.ID, Worker.ID, dur, TFMgr.Get("交流"), true, "ksYH"));
            // The Doing flag triggers the talk bubbles in OnToilBegin.
            retlist.Add(new ToilIdle(dur, false, null, aniname).SetFlag("Doing"));
            return retlist;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            helptype = (CMD.OwnerThing as Npc).CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Outcomes apply only when the job Did run. The command is finished first, and CMD.def
            // is still read afterwards for the switch.
            if (Did && CMD != null)
            {
                Npc npc = CMD.OwnerThing as Npc;
                CMD.FinishCommand(cleancommand: false);
                switch (CMD.def.Param)
                {
                    case 1:
                        // With helper type 3, the visitor becomes a temporary worker with a
                        // visitor modifier of 300 to 3000 and the WaitHelping flag, for 2 good
                        // score. Any other helper type becomes a full worker that loses the
                        // visitor flag, for 1 good score.
                        if (helptype == 3)
                        {
                            npc.AddModifier("SysVistorModifier").Duration = World.RandomRange(0.5f, 5f) * 600;
                            npc.SetCamp(Fight.g_emFightCamp.Player);
                            npc.ChangeRank(g_emNpcRank.Worker, true, true);
                            npc.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                            npc.view.fogunit.enabled = true;
                            SchoolMgr.Instance.GoodScore += 2;
                        }
                        else
                        {

                            npc.SetCamp(Fight.g_emFightCamp.Player);
                            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR);
                            npc.ChangeRank(g_emNpcRank.Worker, true);
                            npc.AddMood("JoinSchool");
                            SchoolMgr.Instance.GoodScore++;
                            npc.view.fogunit.enabled = true;
                        }

                        EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, npc);
                        break;
                    case 2:
                        // Helping ends the visitor's current job with reason NotNeed and records
                        // one help in the school data.
                        npc.JobEngine.InterruptJob("NotNeed");
                        SchoolMgr.Instance.GoodScore++;
                        npc.AddMood("WalkerBeHelp");
                        SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Help, 1);
                        break;
                    case 3:
                        // A non-visitor is only interrupted. A visitor is downgraded to Joiner in
                        // the Friend camp, and its fog unit is disabled when it has a view.
                        if (!npc.IsVistor)
                        {
                            npc.JobEngine.InterruptJob("NotNeed");
                            npc.AddMood("WalkerBeKick");
                   
                        }
                        else
                        {
                            npc.ChangeRank(g_emNpcRank.Joiner, true);
                            npc.SetCamp(Fight.g_emFightCamp.Friend);
                            if (npc.view != null)
                            {
                                npc.view.fogunit.enabled = false;
                            }
                            npc.AddMood("WalkerBeKick");
                        }
                        break;
                    case 4:


                        // Persuasion odds fall with the square of the practice stage: v is stage
                        // squared times 25, and a v of 0 is raised to 1 to avoid dividing by zero.
                        // For example, stage 2 gives v 100; with base success 0.5 and mood 80, the
                        // rate is 0.5 * 80 / 100 = 0.4.
                        float v = npc.PropertyMgr.Practice.LogicStage * npc.PropertyMgr.Practice.LogicStage * 25;
                        if(v == 0) { v = 1;  }
                        float rate = Worker.GetProperty("SocialContactBaseSuccess")
                            * npc.PropertyMgr.MoodData.RealMoodValue / v;
                        if (World.RandomRate(rate))
                        {
                            // On success, the visitor modifier is marked Join before it is
                            // removed. The rank becomes Disciple, with a belonging step and a
                            // master adjustment, for disciples, and Worker for everyone else.
                            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR);
                            Modifier.Modifier_Vistor modifier = npc.PropertyMgr.FindModifier("SysVistorModifier") as Modifier.Modifier_Vistor;

                            if (modifier != null)
                            {
                                modifier.Join = true;
                            }
                            npc.RemoveModifier("SysVistorModifier");
                            if (npc.IsDisciple)
                            {
                                npc.ChangeRank(g_emNpcRank.Disciple, true, false, false);
                                npc.AddStep(new ThingStep.BelongSenseStep() { gong = npc.PropertyMgr.Practice.Gong.Name });
                                npc.PropertyMgr.Practice.AdjustSetCampNpcMasterRank();
                            }
                            else
                            {
                                npc.ChangeRank(g_emNpcRank.Worker, true, false, false);
                            }

                            npc.view.fogunit.enabled = true;

                            // The new message system uses variant 0 on success and 1 on failure;
                            // the old one uses IDs 49 and 50.
                            if (MessageMgr.UseOldMessage)
                            {
                                MsgMgr.Instance.AddMsg(49, npc, null, 0, true);
                            }
                            else
                            {
                                MessageMgr.Instance.AddMessage(18, new List<Thing>() { npc }, null, 0);
                            }
                            npc.SetCamp(Fight.g_emFightCamp.Player);
                            SchoolMgr.Instance.UpdateCount();
                            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, npc);
                            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Persuade_Count, 1);
                            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
                        }
                        else
                        {
                            //失败
                            if (!npc.IsVistor)
                            {
                                // On failure only a non-visitor has its job interrupted; a
                                // visitor's job is left running.
                                npc.JobEngine.InterruptJob("NotNeed");
                            }

                            if (MessageMgr.UseOldMessage)
                            {
                                MsgMgr.Instance.AddMsg(50, npc, null, 0, true);
                            }
                            else
                            {
                                MessageMgr.Instance.AddMessage(18, new List<Thing>() { npc }, null, 1);
                            }

                        }
                        break;


                }
                // Clears the waiting flag once the exchange is done, except for a helper type 3
                // visitor just taken in, who keeps it.
                if (!(CMD.def.Param == 1 && helptype == 3))
                    npc.SubSpecialFlag(g_emNpcSpecailFlag.WaitHelping);

            }

        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            // When the closing animation starts, the worker and the visitor each get a talk
            // bubble, provided it has a view.
            if (toil.Flag == "Doing")
            {
                if (Worker.view != null)
                {
                    Worker.view.AddTalk(false);
                }
                var npc = CMD.OwnerThing as Npc;
                if (npc != null && npc.view != null)
                {
                    npc.view.AddTalk(false);
                }
            }

           
        }

        public override string GetDesc()
        {
            // Labels the job by Param; any other value uses the base description.
            switch (CMD.def.Param)
            {
                case 1: return TFMgr.Get("收留");
                case 2: return TFMgr.Get("提供帮助");
                case 3: return TFMgr.Get("驱逐");
                case 4: return TFMgr.Get("劝说留下");
                default:
                    return base.GetDesc();
            }
        }

    }

}
