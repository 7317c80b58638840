/*
 * Carries the NPC owned by a move-NPC command to the command's Target cell. The worker locks the
 * NPC, walks to touch it, locks again with the final flag, picks it up, walks onto the target
 * cell, and ends with a ToilPickUpNpc given null and the put-down flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveNpc : JobBase
    {
        
        public JobMoveNpc()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
			List<ToilBase> tlist = new List<ToilBase>();

            tlist.Add(new ToilLockThing(this.CMD.OwnerThing));
            tlist.Add(ToilGoto.GotoThing(this.CMD.OwnerThing, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")));
            tlist.Add(new ToilLockThing(this.CMD.OwnerThing, 0, true));
            tlist.Add(new ToilPickUpNpc(this.CMD.OwnerThing as Npc));
            tlist.Add(ToilGoto.GotoGrid((CMD as CommandMoveNpc).Target, g_emPathEndMode.OnPos));
            tlist.Add(new ToilPickUpNpc(null, true));

            return tlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The command is finished on every leave, with no Did check.
            CMD.FinishCommand();
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    };
}
