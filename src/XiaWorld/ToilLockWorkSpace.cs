using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Takes a work space (a cell key) of a building for the worker, or with unlock set gives it
    /// back. A space taken here and never jumped into is given back when the job ends.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilLockWorkSpace : ToilBase
    {
        [JsonProperty]
        private int BuildingID;
        [JsonProperty]
        private int WorkSpace;
        [JsonProperty]
        private bool UnLock;

        private BuildingThing m_Building;

        public ToilLockWorkSpace()
        {
        }

        public ToilLockWorkSpace(BuildingThing b, int workspace, bool unlock = false)
        {
            m_Building = b;
            BuildingID = b != null ? b.ID : 0;
            WorkSpace = workspace;
            UnLock = unlock;
        }

        public override bool AlwaysSave
        {
            get
            {
                return !UnLock;
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            m_Building = ThingMgr.Instance.FindThingByID(BuildingID) as BuildingThing;
            if (!UnLock && Job != null)
            {
                Job.EventJobFinish += OnJobFinish;
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            unit.IsFinished = true;
            // No free space (0 or below) leaves nothing to take; the walk then goes to the
            // building itself.
            if (m_Building == null || WorkSpace <= 0)
            {
                m_bDid = true;
                return;
            }
            if (!m_Building.IsValid)
            {
                m_bDid = false;
                return;
            }
            if (UnLock)
            {
                m_Building.LockWorkSpace(npc, WorkSpace, true);
                m_bDid = true;
                return;
            }
            if (!m_Building.CheckWorkSpaceVaild(WorkSpace) && !m_Building.NpcsInBuilding().Contains(npc))
            {
                m_bDid = false;
                return;
            }
            m_Building.LockWorkSpace(npc, WorkSpace);
            if (Job != null)
            {
                Job.EventJobFinish += OnJobFinish;
            }
            m_bDid = true;
        }

        private void OnJobFinish(JobBase job, g_emJobToilState state)
        {
            job.EventJobFinish -= OnJobFinish;
            if (m_Building != null && npc != null && npc.InBuilding != m_Building)
            {
                m_Building.LockWorkSpace(npc, WorkSpace, true);
            }
        }
    }
}
