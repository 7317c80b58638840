/*
 * Replays enabling or disabling one work kind for an Npc through its JobEngine. The Npc object
 * itself is held; OnWrite stores its ID and OnRead resolves that ID back through FindThingByID.
 */
using System.IO;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandNpcJob : ReplayData
    {
        private Npc npc;
        private g_emBehaviourWorkKind work;
        private bool enable;

        public ReplayCommandNpcJob()
        {
        }

        public ReplayCommandNpcJob(Npc n, g_emBehaviourWorkKind w, bool e) : base(g_emReplayDataType.NpcJob)
        {
            npc = n;
            work = w;
            enable = e;
        }

        public override void Do()
        {
            npc.JobEngine.ChangeBehaviourEnable(work, enable);
        }

        /// <summary>
        /// The Npc is resolved while reading, so it must already exist in ThingMgr at that point,
        /// not only when Do runs.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            int id = br.ReadInt32();
            npc = ThingMgr.Instance.FindThingByID(id) as Npc;
            work = (g_emBehaviourWorkKind)br.ReadInt32();
            enable = br.ReadBoolean();
        }

        protected override void OnWrite(BinaryWriter bw)
        {
            bw.Write(npc.ID);
            bw.Write((int)work);
            bw.Write(enable);
        }
    }
}
