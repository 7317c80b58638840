/*
 * Lets one Npc teach the esoterica named by EId to the target Npc stored as NpcID. The target is
 * saved by ID and looked up again in OnAfterLoad. CouldBeFind rejects a seeker with FLAG_BEPICK
 * and any target that is missing, dead, invalid, busy with a job that can't be interrupted, or
 * exploring. It also rejects a target without enough TreeExp, then requires a path to the target.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandTeachHim : Command
    {
        [JsonProperty]
        public int NpcID;

        Npc npc;

        [JsonProperty]
        public string EId;


        public CommandTeachHim()
        {


        }

        public override int GridKey
        {
            get
            {
                if (npc != null)
                    return npc.Key;

                return base.GridKey;
            }
        }
        protected override bool CheckRemoveAble()
        {
            if (npc == null || !npc.IsValid)
                return true;

            return false;
        }

        public override void OnAfterLoad()
        {
            npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
        }

        protected override void OnInit(params object[] objs)
        {
            NpcID = (int)objs[0];
            npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            // objs must be the target ID as an int followed by the esoterica ID as a string.
            EId = (string)objs[1];
        }

        protected override void OnFinished(bool did)
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            // Here npc is the would-be teacher and shadows the field of the same name.
            if (npc == null || !npc.IsValid)
                return false;

            if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK))
                return false;

            Npc target = ThingMgr.Instance.FindThingByID(NpcID) as Npc;

            if (target == null || target.IsDeath || !target.IsValid)
                return false;

            //不可打断
            if (!target.JobEngine.CanInterruptJob() || target.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
                return false;

            var esp = EsotericaMgr.Instance.GetSysEsoterica(EId);
            // The experience requirement is scaled to 0.75, or to 0.5 when the teacher is the
            // target's master. If GetTreeExpNeed gives 1000, the need is 750, or 500 from the
            // master, so a target with 600 TreeExp can learn only from its master.
            float rate = 0.75f;
            if (target.PropertyMgr.Practice.MasterID == npc.ID)
                rate = 0.5f;


            var need = target.PropertyMgr.Practice.GetTreeExpNeed(esp.GetRealDifficulty(target.PropertyMgr.Practice.Gong.ElementKind)) * rate;
            if (need > target.PropertyMgr.Practice.TreeExp)
            {
                return false;
            }
            // GridKey is the target's cell while the field resolves, otherwise the base key.
            return npc.map.CheckPath(npc, GridKey, g_emPathEndMode.Touch, false, true) > 0;
        }
    }


}
