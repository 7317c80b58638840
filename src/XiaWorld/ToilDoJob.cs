/*
 * A job step that starts a child job through the npc's job engine on entry and ends once that
 * child finishes. It succeeds only if the child's state is Succeeded. The child is saved by ID and
 * found again through JobMgr after loading.
 */
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Runs another job as a child of this one and waits for it; the step succeeds when the child
    /// did.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilDoJob : ToilBase
    {
        [JsonProperty]
        private int ChildID;

        private JobBase m_Child;

        public ToilDoJob()
        {
        }

        public ToilDoJob(JobBase job)
        {
            m_Child = job;
            ChildID = job != null ? job.ID : 0;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            m_Child = JobMgr.Instance.FindJobByID(ChildID);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // A missing child, including one not found again after loading, ends the step at once
            // as failed.
            if (m_Child == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            npc.JobEngine.BeginChildJob(m_Child, Job);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (m_Child == null || m_Child.IsFinished)
            {
                unit.IsFinished = true;
                m_bDid = m_Child != null && m_Child.State == g_emJobToilState.Succeeded;
            }
        }

        public override string GetDesc()
        {
            // The step describes itself by the child's short description while it has a child.
            return m_Child != null ? m_Child.GetSimpleDesc() : base.GetDesc();
        }
    }
}
