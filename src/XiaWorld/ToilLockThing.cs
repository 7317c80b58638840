using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Reserves count units of a thing for the worker (0: all that are free), or with unlock set
    /// gives back what the worker holds on it (0: everything). Whatever the worker still holds
    /// when the job ends is given back then. With mustLock set the step fails when too few units
    /// are free.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilLockThing : ToilBase
    {
        [JsonProperty]
        private int ThingID;
        [JsonProperty]
        private int Count;
        [JsonProperty]
        private bool UnLock;
        [JsonProperty]
        private string Desc;
        [JsonProperty]
        private bool MustLock;

        private Thing m_Thing;

        public ToilLockThing()
        {
        }

        public ToilLockThing(Thing t, int count = 1, bool unlock = false, string desc = null, bool mustlock = true)
        {
            m_Thing = t;
            ThingID = t != null ? t.ID : 0;
            Count = count;
            UnLock = unlock;
            Desc = desc;
            MustLock = mustlock;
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
            m_Thing = ThingMgr.Instance.FindThingByID(ThingID);
            if (!UnLock && Job != null)
            {
                Job.EventJobFinish += OnJobFinish;
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            unit.IsFinished = true;
            if (m_Thing == null || !m_Thing.IsValid)
            {
                m_bDid = UnLock;
                return;
            }
            if (UnLock)
            {
                int held = m_Thing.Lock.UnLockAllByOwner(npc);
                if (Count > 0 && held > Count)
                {
                    m_Thing.Lock.Lock(npc, held - Count);
                }
                FreeSpaceKind();
                m_bDid = true;
                return;
            }
            int want = Count > 0 ? Count : m_Thing.Lock.FreeCount;
            if (want <= 0 || m_Thing.Lock.FreeCount < want)
            {
                m_bDid = !MustLock;
                return;
            }
            m_Thing.Lock.Lock(npc, want);
            if (Job != null)
            {
                Job.EventJobFinish += OnJobFinish;
            }
            m_bDid = true;
        }

        private void OnJobFinish(JobBase job, g_emJobToilState state)
        {
            job.EventJobFinish -= OnJobFinish;
            if (m_Thing != null && npc != null)
            {
                m_Thing.Lock.UnLockAllByOwner(npc);
                FreeSpaceKind();
            }
        }

        /// <summary>A storage cell left empty and reserved by no one is no longer kept for a kind; one with room is offered again.</summary>
        private void FreeSpaceKind()
        {
            SpaceThing space = m_Thing as SpaceThing;
            if (space != null && space.CurThing == null && space.Lock.LockCount == 0)
            {
                space.LockThingDef = null;
            }
            // A reservation given back leaves room in a cell PutInThing may have reported full.
            if (space != null && space.ParentArea != null && space.Lock.FreeCount > 0)
            {
                space.ParentArea.SpaceFree(space);
            }
        }

        public override string GetDesc()
        {
            return Desc;
        }
    }
}
