/*
 * Plays a short exchange between the worker and a target Npc. A talk is a three-second idle with a
 * random animation. A fight is a walk to touch the target followed by a three-second attack
 * animation. The target and the fight flag come from the init arguments; only the target's ID is
 * saved and looked up again after a load. The job fails once the target is invalid, dead or unable
 * to act.
 */
using System;
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobTalk : JobBase
    {
        /// <summary>
        /// Repeated entries weight the random pick: with a uniform index, ksXL comes up in 5 of 9
        /// male picks and 5 of 12 female picks.
        /// </summary>
        private static List<string> anisM = new List<string>() { "kskd", "ksYH", "ksjujue", "ksLRDL", "ksXL", "ksXL", "ksXL", "ksXL", "ksXL" };
        private static List<string> anisF = new List<string>() { "kskd", "ksYH", "ksjujue", "ksLRDL", "ksXL", "ksXL", "ksXL", "ksXL", "ksXL", "kssq@F", "kscry1@F", "kshx1@F" };
        private static List<string> fightanis = new List<string>() { "kszdjidao1", "kszdpugong2", "kszdpugong3", "kszdpugong1", "kszdpugong4" };
        private Npc target;
        private bool fight;

        public JobTalk() { }

        protected override void OnInit(params object[] objs)
        {
            target = objs[0] as Npc;
            // objs[1] must be a boxed bool, or the cast throws.
            fight = (bool)objs[1];
            GException.G_Assert(target != null, null);
        }

        protected override void OnGetSaveData(SaveLoad.SL_Job data)
        {
            // The fight flag is not written into the save data here and carries no JsonProperty.
            data.nP1 = target.ID;
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            target = ThingMgr.Instance.FindThingByID(data.nP1) as Npc;
        }
        protected override bool OnCheckFaildCondition()
        {
            if (!target.IsValid
                || target.IsDeath
                || !target.CanDoAction)
            {
                return false;
            }
            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> ret = new List<ToilBase>();
            if (!fight)
            {
                if (Worker.Sex == g_emNpcSex.Female)
                {
                    // The talk animation follows the worker's sex, not the target's, and in a talk
                    // the worker does not move toward the target.
                    ret.Add(new ToilIdle(3, false, TFMgr.Get("交流"), anisF[World.RandomRange(0, anisF.Count)]));
                }
                else
                {
                    ret.Add(new ToilIdle(3, false, TFMgr.Get("交流"), anisM[World.RandomRange(0, anisM.Count)]));
                }
            }
            else
            {
                ret.Add(ToilGoto.GotoThing(target, g_emPathEndMode.TouchOnly, 0, true));
                ret.Add(new ToilIdle(3, false, TFMgr.Get("打架"), fightanis[World.RandomRange(0, fightanis.Count)]));
            }
            return ret;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // Turns the worker toward the target once, on entry.
            Worker.view.Face2Pos(target.ViewPos);
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }

}
