/*
 * Runs one NPC's job loop. FindJob sorts the NPC's behaviours by priority and returns the first
 * job an eligible behaviour produces. BeginJob or BeginChildJob registers that job with JobMgr,
 * makes it CurJob and subscribes OnEventCurJobFinish, which clears CurJob and, for child jobs,
 * either resumes or interrupts the parent. BehaviouSetting keeps a signed main priority per work
 * kind: positive when enabled, negative when disabled. It is saved with CurJobID, BehaviouBan and
 * VipWork so AfterLoad can rebuild the job chain.
 */
using System;
using System.Collections.Generic;
using XiaWorld;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JobNpcEngine
    {
        /// <summary>
        /// The NPC is held by ID rather than by reference, so the Npc property resolves it through
        /// ThingMgr on every read; 0 means no NPC.
        /// </summary>
        [JsonProperty]
        int NpcID;

        /// <summary>
        /// Kept in step with the live job by the CurJob setter and saved, so AfterLoad can look the
        /// job up again in JobMgr.
        /// </summary>
        [JsonProperty]
        public int CurJobID;
        public bool Inited = false;

        [JsonProperty]
        public Dictionary<g_emBehaviourWorkKind, int> BehaviouSetting = new Dictionary<g_emBehaviourWorkKind, int>();

        [JsonProperty]
        public List<int> BehaviouBan = new List<int>();

        [JsonProperty]
        public g_emBehaviourWorkKind VipWork { get; private set; }

        public JobBase CurJob
        {
            get { return _curjob; }
            private set
            {
                _curjob = value;
                if (_curjob != null)
                {
                    CurJobID = _curjob.ID;
                }
                else
                {
                    CurJobID = 0;
                }
            }
        }

        public Npc Npc
        {
            get
            {
                if (NpcID == 0)
                {
                    return null;
                }
                return ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            }
            set
            {
                if (value == null)
                {
                    NpcID = 0;
                }
                else
                {
                    NpcID = value.ID;
                }

            }
        }

        JobBase _curjob;

        List<BehaviourBase> m_lisBehaviours = new List<BehaviourBase>();


        public JobNpcEngine(Npc npc)
        {
            Npc = npc;
        }

        /// <summary>
        /// Makes kind the single favoured work. The previous VipWork drops back to priority 3, and
        /// kind is set to 2 if it has a setting; Carry pulls Clean along in both directions.
        /// Returns false only when kind is already VipWork; None or a kind without a setting just
        /// clears VipWork.
        /// </summary>
        public bool SetVipWork(g_emBehaviourWorkKind kind)
        {
            if (VipWork == kind)
            {
                return false;
            }
            if (VipWork != g_emBehaviourWorkKind.None)
            {
                SetWorkMainPriority(VipWork, 3);
                if (VipWork == g_emBehaviourWorkKind.Carry)
                {
                    SetWorkMainPriority(g_emBehaviourWorkKind.Clean, 3);
                }
            }

            if (BehaviouSetting.ContainsKey(kind) && kind != g_emBehaviourWorkKind.None)
            {
                SetWorkMainPriority(kind, 2);
                VipWork = kind;
                if (VipWork == g_emBehaviourWorkKind.Carry)
                {
                    SetWorkMainPriority(g_emBehaviourWorkKind.Clean, 2);
                }
            }
            else
            {
                VipWork = g_emBehaviourWorkKind.None;
            }
            return true;
        }

        /// <summary>
        /// Sets main priority v on every behaviour of this kind and stores v with the existing sign
        /// kept; for example, a disabled kind at -3 set to 2 becomes -2.
        /// </summary>
        void SetWorkMainPriority(g_emBehaviourWorkKind kind, int v)
        {
            for (int i = 0; i < m_lisBehaviours.Count; ++i)
            {
                if (m_lisBehaviours[i].BehaviourWorkKind == kind)
                {
                    m_lisBehaviours[i].ChangeMainPriority(v);
                }
                int flag = 1;
                if (BehaviouSetting.ContainsKey(kind) && BehaviouSetting[kind] < 0)
                {
                    flag = -1;
                }
                BehaviouSetting[kind] = v * flag;
            }
        }

        /// <summary>
        /// Rebuilds runtime links after a load. The saved CurJobID is resolved, the finish handler
        /// is resubscribed, and the job is restarted with LoadStart and registered before its
        /// ancestors are handled through ParentAfterLoad. VipWork's priority is then reapplied.
        /// </summary>
        public void AfterLoad()
        {
            // 加载记录中的任务
            if (CurJobID > 0)
            {
                CurJob = JobMgr.Instance.FindJobByID(CurJobID);
            }
            if (CurJob != null)
            {
                // 将当前任务继续执行下去
                CurJob.EventJobFinish += OnEventCurJobFinish;
                CurJob.LoadStart(Npc);
                JobMgr.Instance.RegisterJob(CurJob);

                ParentAfterLoad(CurJob);
            }
            if (VipWork != g_emBehaviourWorkKind.None)
            {
                SetWorkMainPriority(VipWork, 2);
            }
        }

        public bool IsInJob(string name)
        {
            if (CurJob == null || CurJob.jobdef == null)
            {
                return false;
            }
            return CurJob.jobdef.Name == name;
        }

        /// <summary>
        /// Walks the ParentJobID chain upward, resubscribing, registering and restarting each
        /// ancestor, so a child that finishes later can hand control back to its parent.
        /// </summary>
        void ParentAfterLoad(JobBase job)
        {
            if (job.ParentJobID > 0)
            {
                var p = JobMgr.Instance.FindJobByID(job.ParentJobID);
                p.EventJobFinish += OnEventCurJobFinish;
                JobMgr.Instance.RegisterJob(p);
                p.LoadStart(Npc);
                ParentAfterLoad(p);
            }
        }


        /// <summary>
        /// 清除所有行为
        /// </summary>
        public void ClearBehaviour(bool clearjob = false)
        {
            if (clearjob && CurJob != null)
            {
                InterruptJob("System", true);
            }
            m_lisBehaviours.Clear();
            BehaviouSetting.Clear();
        }

        /// <summary>
        /// Appends a behaviour with a child priority equal to its 1-based position. Outside
        /// loading, the behaviour's MainPriority overwrites the setting. While loading, the saved
        /// setting and ban list are applied to the behaviour instead.
        /// </summary>
        public void AddBehaviour(BehaviourBase bh)
        {
            m_lisBehaviours.Add(bh);
            bh.ChangeChildPriority(m_lisBehaviours.Count);
            if (!WorldMgr.Instance.IsLoading)
            {
                BehaviouSetting[bh.BehaviourWorkKind] = bh.MainPriority;
            }
            if (WorldMgr.Instance.IsLoading)
            {
                if (BehaviouSetting.ContainsKey(bh.BehaviourWorkKind))
                {
                    bh.IsEnable = BehaviouSetting[bh.BehaviourWorkKind] > 0;
                }
                if (BehaviouBan.Contains((int)bh.BehaviourWorkKind))
                {
                    bh.IsBan = true;
                }
            }
        }

        /// <summary>
        /// Flips the sign of the stored priority, which toggles enable without losing the
        /// magnitude. A kind with no setting, or one already in the wanted state, returns early
        /// without calling CheckWorkFree.
        /// </summary>
        public void ChangeBehaviourEnable(g_emBehaviourWorkKind kind, bool v = true)
        {
            if (!BehaviouSetting.ContainsKey(kind))
            {
                return;
            }
            if (!v && BehaviouSetting[kind] < 0)
            {
                //当前不启用
                return;
            }
            if (v && BehaviouSetting[kind] > 0)
            {
                //当前想启用
                return;
            }
            BehaviouSetting[kind] *= -1;
            for (int i = 0; i < m_lisBehaviours.Count; ++i)
            {
                if (m_lisBehaviours[i].BehaviourWorkKind == kind)
                {
                    m_lisBehaviours[i].IsEnable = v;
                }
            }
            NpcMgr.Instance.CheckWorkFree();
        }

        /// <summary>
        /// Unlike enabling, banning needs no existing setting, and a kind is never added to
        /// BehaviouBan twice.
        /// </summary>
        public void ChangeBehaviourBan(g_emBehaviourWorkKind kind, bool v = true)
        {
            if (v)
            {
                if (!BehaviouBan.Contains((int)kind))
                {
                    BehaviouBan.Add((int)kind);
                }
            }
            else
            {
                BehaviouBan.Remove((int)kind);
            }
            for (int i = 0; i < m_lisBehaviours.Count; ++i)
            {
                if (m_lisBehaviours[i].BehaviourWorkKind == kind)
                {
                    m_lisBehaviours[i].IsBan = v;
                }
            }
            NpcMgr.Instance.CheckWorkFree();
        }

        public bool CheckBehaviourEnable(g_emBehaviourWorkKind kind)
        {
            if (!BehaviouSetting.ContainsKey(kind))
            {
                return true;
            }
            return BehaviouSetting[kind] > 0;
        }

        public bool CanInterruptJob()
        {
            if (CurJob != null)
            {
                return CurJob.CanInterruptJob();
            }
            return true;
        }

        public bool CheckBehaviourBan(g_emBehaviourWorkKind kind)
        {
            return BehaviouBan.Contains((int)kind);
        }

        public int EnableBehaviourCount()
        {
            int count = 0;
            for (int i = 0; i < m_lisBehaviours.Count; ++i)
            {
                if (m_lisBehaviours[i].IsEnable || m_lisBehaviours[i].IsBan)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 开启子任务
        /// </summary>
        public void BeginChildJob(JobBase job, JobBase parent = null)
        {
            if (parent == null)
            {
                parent = CurJob;
            }
            if (parent == null)
            {
                BeginJob(job);
                return;
            }
            JobMgr.Instance.RegisterJob(job);
            CurJob = job;
            CurJob.SetParentJob(parent);
            CurJob.EventJobFinish += OnEventCurJobFinish;
            CurJob.Start(Npc);
        }

        /// <summary>
        /// 直接开启任务，不执行 Check 判断
        /// </summary>
        public void BeginJobImmediately(JobBase job)
        {
            if (!Npc.CanDoAction)
            {
                return;
            }
            BeginJob(job);
        }

        /// <summary>
        /// A current job that refuses the BeginNew interrupt keeps running, and the new job is
        /// neither registered nor started.
        /// </summary>
        public void BeginJob(JobBase job)
        {
            if (CurJob != null && !CurJob.InterruptJob("BeginNew", true))
            {
                return;
            }
            JobMgr.Instance.RegisterJob(job);
            CurJob = job;
            CurJob.EventJobFinish += OnEventCurJobFinish;
            CurJob.Start(Npc);
        }

        /// <summary>
        /// The finished job is unregistered. If it was a child and was interrupted, the interrupt
        /// spreads to its parent. Any other ending makes the parent CurJob again and plays the
        /// child's ParentAni, or the parent's current toil animation when ParentAni is empty.
        /// </summary>
        void OnEventCurJobFinish(JobBase finishjob, g_emJobToilState state)
        {
            if (CurJob != null)
            {
                CurJob.EventJobFinish -= OnEventCurJobFinish;
                CurJob = null;
            }
            JobMgr.Instance.RemoveJob(finishjob);
            if (finishjob.ParentJobID > 0)
            {
                if (state == g_emJobToilState.Interrupt)
                {
                    var pjob = JobMgr.Instance.FindJobByID(finishjob.ParentJobID);
                    if (pjob != null)
                    {
                        pjob.InterruptJob("Interrupt", true);
                    }
                }
                else
                {
                    CurJob = JobMgr.Instance.FindJobByID(finishjob.ParentJobID);
                    if (!string.IsNullOrEmpty(finishjob.ParentAni))
                    {
                        Npc.PlayAnimation(finishjob.ParentAni);
                    }
                    else
                    {
                        Npc.PlayAnimation(CurJob.GetCurToil().ToilAnimation);
                    }
                }
            }
        }

        /// <summary>
        /// An exception from the job is logged, and the job is interrupted without its check and
        /// dropped, so later steps of this NPC keep running.
        /// </summary>
        public void Step(float dt)
        {
            if (CurJob != null)
            {
                try
                {
                    CurJob.Step(dt);
                    if (CurJob != null && CurJob.IsFinished)
                    {
                        CurJob = null;
                    }
                }
                catch(Exception e)
                {
                    KLog.Err(e.ToString());
                    if (CurJob != null)
                    {
                        CurJob.InterruptJob("Catch", false);
                        CurJob = null;
                    }
                }
            }
        }

        public void InterruptJob(string msg = "System", bool checkInterrupt = true)
        {
            if (CurJob != null)
            {
                // Child jobs keep CurJob here; clearing it is left to OnEventCurJobFinish.
                var bhav = CurJob.ParentJobID > 0;
                if (CurJob.InterruptJob(msg, checkInterrupt))
                {
                    if (!bhav)
                    {
                        CurJob = null;
                    }
                }
            }
        }

        /// <summary>
        /// Bypasses the job's interrupt check and clears CurJob even when the job was a child.
        /// </summary>
        public void ClearJob()
        {
            InterruptJob("ClearJob", false);
            CurJob = null;
        }

        /// <summary>
        /// Returns the first job produced by an eligible behaviour in ascending Priority order. A
        /// behaviour is skipped when it is disabled or banned, or when tryfind is set and its
        /// Priority is not below the current job's BehavioursSort. It is also skipped when it is
        /// Magic and a Disciple cannot do magic, when health is not Normal and it is not Need, or
        /// when Operation or Movement is zero or less and it is not Need, Free or Magic. An
        /// exception in Check is logged and treated as no job.
        /// </summary>
        JobBase FindJob(bool tryfind = false)
        {
            if (!Npc.CanDoAction)
            {
                return null;
            }
            // 排序优先级
            m_lisBehaviours.Sort((BehaviourBase a, BehaviourBase b) => {
                return a.Priority.CompareTo(b.Priority);
            });

            float op = Npc.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Operation);
            float mov = Npc.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Movement);
            bool mag = true;
            if (Npc.Rank == g_emNpcRank.Disciple)
            {
                mag = Npc.CanDoMagic();
            }
            for (int i = 0; i < m_lisBehaviours.Count; ++i)
            {
                var bh = m_lisBehaviours[i];
                if (!bh.IsEnable || bh.IsBan)
                {
                    continue;
                }
                //静默试运行，不能打断已有
                if (tryfind && CurJob != null)
                {
                    if (bh.Priority >= CurJob.BehavioursSort)
                    {
                        continue;
                    }
                }

                if (!mag && bh.BehaviourKind == g_emBehaviourKind.Magic)
                {
                    continue;
                }

                if (Npc.HealthState != g_emNpcHealthState.Normal && bh.BehaviourKind != g_emBehaviourKind.Need)
                {
                    continue;
                }

                //行动能力为0 只能部分行为
                if (bh.BehaviourKind != g_emBehaviourKind.Need
                    && bh.BehaviourKind != g_emBehaviourKind.Free
                    && bh.BehaviourKind != g_emBehaviourKind.Magic
                    && (op <= 0 || mov <= 0))
                {
                    continue;
                }
                JobBase job = null;
                try
                {
                    job = bh.Check(Npc);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }

                if (job != null)
                {
                    // Records the kind and priority on the job so that later tryfind passes can
                    // compare against BehavioursSort.
                    job.BehaviourWorkKind = bh.BehaviourWorkKind;
                    job.BehavioursSort = bh.Priority;
                    return job;
                }
            }
            return null;
        }

        /// <summary>
        /// A probe that returns only a job whose priority is below the running job's
        /// BehavioursSort, and never starts it.
        /// </summary>
        public JobBase TryFindJob()
        {
            JobBase job = FindJob(true);
            if (job != null)
            {
                return job;
            }
            return null;
        }

        /// <summary>
        /// Returns true once a job is found, even if the running job then refuses the interrupt
        /// inside BeginJob.
        /// </summary>
        public bool FindAndStartJob()
        {
            JobBase job = FindJob(false);
            if (job != null)
            {
                BeginJob(job);
                return true;
            }
            return false;
        }

        public void Destroy()
        {
            InterruptJob("Destroy", false);
        }
    }
}
