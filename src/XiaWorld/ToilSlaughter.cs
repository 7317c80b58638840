/*
 * A slaughter toil: the NPC plays the slaughter animation for 24 divided by work efficiency times
 * ButcherSpeed. After a completed run it calls DoSlaughter on the target, passing the NPC. The
 * target is saved by ID and looked up again after load.
 */
using XiaWorld.UI;
using UnityEngine;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilSlaughter : ToilBase
    {
        Npc target;

        public ToilSlaughter()
        {
        }

        public ToilSlaughter(Npc npc)
        {
            target = npc;
        }
        public override string ToilAnimation
        {
            get
            {
                return "slaughter";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            data.nP1 = target.ID;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            target = (ThingMgr.Instance.FindThingByID(data.nP1) as Npc);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // Example: efficiency 1.5 and ButcherSpeed 2 give 24 / 3 = 8 units of keeptime.
            float s = 24f / (npc.GetWorkEfficiency(Job) * npc.GetProperty("ButcherSpeed"));
            SetProgress(unit.keeptime / s);
            if (unit.keeptime >= s)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // An interrupted toil leaves the target untouched.
            if(m_bDid)
                target.DoSlaughter(npc);
        }
        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("屠宰"));
        }

        public override string GetToilKey()
        {
            return "slaughter";
        }
    }
}
