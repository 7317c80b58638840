/*
 * Completes within a single OnEnterToil call. With PutDown set, it releases whatever npc the
 * worker carries and places it on the worker's tile. Otherwise it picks up the npc named by NpcID,
 * first taking it out of any building. After a load, the npc reference is rebuilt from NpcID.
 */
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Lifts an npc onto the worker's shoulders, or with putdown set lays the carried one down
    /// where the worker stands.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilPickUpNpc : ToilBase
    {
        [JsonProperty]
        private int NpcID;
        [JsonProperty]
        private bool PutDown;

        private Npc m_Npc;

        public ToilPickUpNpc()
        {
        }

        public ToilPickUpNpc(Npc him, bool putdown = false)
        {
            m_Npc = him;
            NpcID = him != null ? him.ID : 0;
            PutDown = putdown;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            m_Npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // Set first, so every return path below ends the toil in this one step.
            unit.IsFinished = true;
            if (PutDown)
            {
                // The held npc is taken before PutDownNpc, and this saved reference is the one
                // that gets placed.
                Npc him = npc.NpcInHand;
                npc.PutDownNpc();
                if (him != null && him.IsValid)
                {
                    him.SetPostion(npc.Key, true, true, true);
                }
                // The put-down counts as done even when nothing was carried.
                m_bDid = true;
                return;
            }
            // A missing or invalid npc, or the worker itself, is refused.
            if (m_Npc == null || !m_Npc.IsValid || m_Npc == npc)
            {
                m_bDid = false;
                return;
            }
            if (m_Npc.InBuilding != null)
            {
                m_Npc.JumpOutFromBuilding(false);
            }
            npc.PickNpc(m_Npc);
            m_bDid = true;
        }

        public override string GetDesc()
        {
            return PutDown ? TFMgr.Get("放下") : TFMgr.Get("背起");
        }
    }
}
