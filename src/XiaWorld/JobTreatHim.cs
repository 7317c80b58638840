/*
 * Treats one damage on a patient Npc, who is the command's owner. The worker optionally fetches
 * and picks up a drug item, walks to the patient, runs ToilTreat, then stores items with
 * ToilMoveItemToBag. The damage is looked up by the ID in WorkParam0, and the drug comes from
 * WorkParam1. Saving here writes only the patient and damage IDs. Drug is neither saved nor
 * restored by these hooks, and while it is null no drug toils are queued.
 */
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobTreatHim : JobBase
    {

        private NpcBodyData.NpcDamage Damage;
        private ItemThing Drug;
        private Npc npc;

        public JobTreatHim() { }

        protected override void OnInit(params object[] objs)
        {

            npc = CMD.OwnerThing as Npc;
            Damage = npc.PropertyMgr.BodyData.GetDamage((int)CMD.WorkParam0);
            Drug = CMD.WorkParam1 as ItemThing;
        }
        protected override bool OnCheckFaildCondition()
        {
            // Fails once the patient is invalid or a corpse, or once the damage is missing or its
            // body part's integrity has reached 0.
            Npc n = CMD.OwnerThing as Npc;
            if (!n.IsValid || n.IsCorpse)
            {
                return false;
            }
            if (Damage == null || Damage.Part.Integrity == 0)
            {
                return false;
            }

            return true;
        }
        protected override void OnGetSaveData(SaveLoad.SL_Job data)
        {
            if (npc != null)
            {
                data.nP1 = npc.ID;
            }

            if (Damage != null)
            {
                data.nP2 = Damage.ID;
            }
            else
            {
                // With no damage there is no ID to store, so the error is logged and the job is
                // finished during the save itself.
                KLog.Err("OnGetSaveData errr");
                FinishJob();
            }
        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            npc = ThingMgr.Instance.FindThingByID(data.nP1) as Npc;
            Damage = npc.PropertyMgr.BodyData.GetDamage(data.nP2);
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> ret = new List<ToilBase>();

            if (Drug != null)
            {
                // The drug steps run in this order: a lock, a walk only when the drug lies on the
                // ground (AtG), a second lock with the extra true flag, then a pickup of one unit.
                // The pickup's last argument is 1 for ground items and 0 otherwise.
                ret.Add(new ToilLockThing(Drug, 1));
            }

            if (Drug != null && Drug.AtG)
            {
                ret.Add(ToilGoto.GotoThing(Drug, g_emPathEndMode.Touch));
            }

            if (Drug != null)
            {
                ret.Add(new ToilLockThing(Drug, 1, true));
                ret.Add(new ToilPickUp(Drug, 1, Drug.AtG ? 1 : 0));
            }

            bool b = false;
            // A patient other than the worker, who can act and is idle (no current job, or
            // JobFree), is held in a facing pose before the worker walks over; b records this.
            if (CMD.OwnerThing != Worker)
            {
                Npc npc = CMD.OwnerThing as Npc;
                if (npc.CanDoAction)
                {
                    if (npc.JobEngine.CurJob == null || npc.JobEngine.CurJob.jobdef == JobMgr.Instance.GetDef("JobFree"))
                    {
                        ToilFaceIdle toil = new ToilFaceIdle(CMD.OwnerThing.ID, Worker.ID, 9999, TFMgr.Get("接受治疗"), true, null, null);
                        ret.Add(toil);
                        b = true;
                    }
                }
            }

            // The worker stops within 0.5 of the patient, even when treating itself.
            ret.Add(ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch, 0, true).SetMinDis(0.5f));
            // If the patient was not held beforehand and is not inside a building, the facing pose
            // is added after arrival instead, with false in place of true.
            if (!b && CMD.OwnerThing != Worker)
            {
                Npc n = CMD.OwnerThing as Npc;
                if (n.InBuilding == null)
                {
                    ToilFaceIdle toil = new ToilFaceIdle(CMD.OwnerThing.ID, Worker.ID, 9999, TFMgr.Get("接受治疗"), false, null, null);
                    ret.Add(toil);
                }
            }
            ret.Add(new ToilTreat(Damage));
            ret.Add(new ToilMoveItemToBag());
            return ret;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {

            }

        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }

    }

}
