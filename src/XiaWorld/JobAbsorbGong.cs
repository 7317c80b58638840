/*
 * Builds the toil sequence for a worker who absorbs from a target Npc named by a
 * CommandAbsorbGong. The worker walks up to the target, holds it in a facing pose whose animation
 * depends on the command definition's Param and on the target's sex and flags, then runs
 * ToilAbsorbGong. The target is copied from the command both on first init and after a load, so
 * the command remains the source of that reference. On entry, locks that this command holds on the
 * target are released, and on leaving, the command is finished without being cleaned.
 */
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobAbsorbGong : JobBase
    {
        private Npc target;

        public JobAbsorbGong() { }

        protected override void OnInit(params object[] objs)
        {
            CommandAbsorbGong cmd = CMD as CommandAbsorbGong;
            target = cmd.target;
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            CommandAbsorbGong cmd = CMD as CommandAbsorbGong;
            target = cmd.target;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            if (target != null)
            {
                target.Lock.UnLockAllByOwner(CMD);
            }

        }
        protected override bool OnCheckFaildCondition()
        {
            if (target != null && !target.IsValid)
            {
                return false;
            }
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();


            // When the target is null or is the worker itself, no walking or facing toils are
            // queued and only ToilAbsorbGong runs.
            if (target != null && target != Worker)
            {
                retlist.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch, 0, true).SetMinDis(1f));
                string ani = "dazuo";

                // Param 2 picks the animation from the target's sex and a flag. A female with
                // FLAG_OPPOSITESEXANI_F gets "Bodybuilding". For a male the flag test is inverted,
                // so a male without FLAG_OPPOSITESEXANI_M gets "Bodybuilding".
                if (CMD.def.Param == 2)
                {
                    bool showMe = false;
                    if (target.Sex == g_emNpcSex.Female)
                    {
                        showMe = target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_F);
                        ani = showMe ? "Bodybuilding" : "ksShowme@F";
                    }
                    else
                    {
                        showMe = target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_M);
                        ani = !showMe ? "Bodybuilding" : "ksShowme@F";
                    }
                }

                // Param 4 overrides any animation chosen above.
                if (CMD.def.Param == 4)
                {
                    ani = "kszdbeiji";
                }

                retlist.Add(new ToilFaceIdle(target.ID, Worker.ID, 99999, TFMgr.Get("被施法"), false,  ani));
            }

            retlist.Add(new ToilAbsorbGong(target));


            return retlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            CMD.FinishCommand(cleancommand: false);
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }

        public override string GetDesc()
        {
            // WorkParam3 must hold a magic definition name as a string; the description is that
            // definition's display name.
            var magic = PracticeMgr.Instance.GetMagicDef((string)CMD.WorkParam3);

            return magic.DisplayName;
        }
    }

}
