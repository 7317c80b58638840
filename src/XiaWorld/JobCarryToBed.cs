using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 送去休息: a worker answers someone else's MoveToBed order (one who cannot walk there): he
    /// walks to him, lifts him, carries him to the bed the order's search chose (WorkParam0),
    /// lays him down and puts him into it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCarryToBed : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;

        [JsonProperty]
        private int BedID;
        [JsonProperty]
        private int WorkSpace;

        public JobCarryToBed()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            BedID = 0;
            WorkSpace = 0;
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!Ready)
            {
                return false;
            }
            Npc him = CMD != null ? CMD.OwnerThing as Npc : null;
            return him != null && him.IsValid && Worker.CanDoAction;
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            Npc him = CMD != null ? CMD.OwnerThing as Npc : null;
            BuildingThing bed = CMD != null ? CMD.WorkParam0 as BuildingThing : null;
            if (him == null || bed == null || !bed.IsValid || him.InBuilding == bed)
            {
                return null;
            }
            WorkSpace = bed.CheckWorkSpace();
            if (WorkSpace <= 0)
            {
                return null;
            }
            BedID = bed.ID;
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilLockWorkSpace(bed, WorkSpace));
            list.Add(ToilGoto.GotoThing(him, g_emPathEndMode.Touch));
            list.Add(new ToilPickUpNpc(him));
            list.Add(ToilGoto.GotoThing(bed, g_emPathEndMode.Touch, WorkSpace));
            list.Add(new ToilPickUpNpc(null, true).SetFlag("Lay"));
            Ready = true;
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Lay")
            {
                return;
            }
            Npc him = CMD.OwnerThing as Npc;
            BuildingThing bed = ThingMgr.Instance.FindThingByID(BedID) as BuildingThing;
            if (him != null && him.IsValid && bed != null && bed.IsValid)
            {
                him.JumpInBuilding(bed, WorkSpace, true);
                CMD.FinishCommand();
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Whoever is still on his shoulders is laid down where he stands.
            if (Worker.NpcInHand != null)
            {
                Npc him = Worker.NpcInHand;
                Worker.PutDownNpc();
                him.SetPostion(Worker.Key, true, true, true);
            }
        }
    }
}
