using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Buries a body that has a BuryMe order (BehaviourBuryHim; the order names the tomb): the
    /// worker claims the body, walks to it, picks it up, carries it to the tomb and lays it there;
    /// the dead then lies in the tomb (InTomb) as one of its owners, and the order ends.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBuryHim : JobBase
    {
        public JobBuryHim()
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            BuildingThing tomb = (CMD as CommandBuryMe).Building;
            return tomb != null && tomb.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            Npc body = CMD.OwnerThing as Npc;
            BuildingThing tomb = (CMD as CommandBuryMe).Building;
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilLockThing(body));
            list.Add(ToilGoto.GotoThing(body, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")));
            list.Add(new ToilLockThing(body, 0, true));
            list.Add(new ToilPickUpNpc(body));
            list.Add(ToilGoto.GotoThing(tomb, g_emPathEndMode.Touch));
            list.Add(new ToilPickUpNpc(null, true));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                Npc body = CMD.OwnerThing as Npc;
                BuildingThing tomb = (CMD as CommandBuryMe).Building;
                body.JumpInBuilding(tomb, 0);
                body.InTomb = true;
                tomb.AddOwner(body);
                CMD.FinishCommand();
            }
        }
    }
}
