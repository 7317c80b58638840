using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Hunts the person or beast that has a Hunting order (BehaviourHunting): the worker fights
    /// it as a hunt, going after it as fighters do (JobFight with the hunting flag, so it is fought down to its death); the
    /// order ends once the quarry is dead.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobHunting : JobBase
    {
        public JobHunting()
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            Npc target = CMD.OwnerThing as Npc;
            return target != null && !target.IsDeath;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilDoJob(JobMgr.Instance.CreateJob("JobFight", null, CMD.OwnerThing.ID, true)));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (CMD != null && CMD.OwnerThing is Npc && (CMD.OwnerThing as Npc).IsDeath)
            {
                CMD.FinishCommand();
            }
        }
    }
}
