/*
 * Runs one unit of work for an Npc as an ordered list of toils, stepped one at a time inside a
 * single-unit state queue whose enter, step and leave callbacks are EnterJob, StepJob and
 * LeaveJob. Instances are pooled and reused, so Init resets every field before Start attaches the
 * worker and toils; LoadSaveData followed by AfterLoad and LoadStart rebuilds a saved job instead.
 * StepJob moves curTolisIndex forward as toils succeed. When the last toil succeeds, or a failure
 * check, interrupt or exception ends the unit, LeaveJob turns the Did flag into the final
 * Succeeded or Interrupt state and raises EventJobFinish. Subclasses supply the toils and extra
 * behaviour through the virtual On* hooks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class JobBase : SaveLoad.SLClassDataAddion<SaveLoad.SL_Job>
    {
        /// <summary>
        /// Toils run in list order. After a load, entries can be null, because GetSaveData writes
        /// finished toils as null slots so that positions still match curTolisIndex.
        /// </summary>
        protected List<ToilBase> m_lisToils = new List<ToilBase>();
        [JsonProperty]
        protected int curTolisIndex;
        [JsonProperty]
        protected int m_nAddOffset = 1;

        public JobBase()
        {
            // A queue holding a single unit, so the whole job is one state whose lifecycle lives
            // in the three callbacks.
            state = new KStateQ(new List<KStateQUnit>
                {
                    new KStateQUnit
                    { EnterState = EnterJob,
                        StateStep = StepJob,
                        LeaveState = LeaveJob}
                },false);
        }

        [JsonProperty]
        public g_emJobToilState State { get; private set; }

        [JsonProperty]
        public bool NeedCMD { get; set; }

        [JsonProperty]
        public int ID { get; private set; }
        /// <summary>
        /// ID of the enclosing job, or 0 for none. CanInterruptJob follows it upward, and Start
        /// copies the worker's current animation into ParentAni when it is set.
        /// </summary>
        [JsonProperty]
        public int ParentJobID;
        [JsonProperty]
        public int BehavioursSort { get; set; }

        [JsonProperty]
        public g_emBehaviourWorkKind BehaviourWorkKind { get; set; }
        /// <summary>
        /// Refuses checked InterruptJob calls, both for this job and for child jobs whose
        /// ParentJobID chain reaches it.
        /// </summary>
        [JsonProperty]
        public bool CantInterruptJob { get; set; }

        /// <summary>
        /// When true, LeaveJob leaves the worker's hand items in place.
        /// </summary>
        [JsonProperty]
        public bool DontDrop { get; set; }
        //给job任务配置的动画
        [JsonProperty]
        public string ParentAni;
        /// <summary>
        /// When true, LeaveJob skips UnLockCommand, so the lock taken in EnterJob is not released
        /// there.
        /// </summary>
        [JsonProperty]
        public bool LockerFixByOther;

       
        [JsonProperty]
        protected bool Did { get; private set; }

        public Command CMD;

        private Npc _Worker;

        [JsonProperty]
        public JobDef jobdef { get; private set; }

        /// <summary>
        /// Saved in place of the Npc reference. AfterLoad resolves it back to an Npc, and 0 means
        /// no worker.
        /// </summary>
        [JsonProperty]
        public int WorkerId { get; private set; }

        public KStateQ state { get; protected set; }
        /// <summary>
        /// Setting the worker keeps WorkerId in step, so saving only needs the ID.
        /// </summary>
        public Npc Worker
        {
            get {
                return _Worker;
            }
            set {
                if(value == null) {
                    WorkerId = 0;
                    _Worker = null;
                } else {
                    WorkerId = value.ID;
                }
                _Worker = value;
            }
        }

        public bool IsFinished
        {
            get { return State == g_emJobToilState.Succeeded || State == g_emJobToilState.Interrupt; }
        }

        /// <summary>
        /// Extra failure check that runs after the worker and command checks. Returning false ends
        /// the job as interrupted. The default passes.
        /// </summary>
        protected virtual bool OnCheckFaildCondition()
        {
            return true;
        }

        /// <summary>
        /// Toils for Start to run. Null keeps the current list, and if the list ends up empty a
        /// single ToilIdle is used.
        /// </summary>
        protected virtual List<ToilBase> GetToilList()
        {
            return null;
        }

        protected virtual void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

        protected virtual void OnToilBegin(ToilBase toil)
        {
        }


        /// <summary>
        /// Receives the extra arguments given to Init, after all fields have been reset.
        /// </summary>
        protected virtual void OnInit(params object[] objs)
        {
        }




        protected virtual void OnEnterJob(KStateQUnit unit)
        {
        }

        protected virtual void OnStepJob(float dt, KStateQUnit unit)
        {
        }

        protected virtual void OnLeaveJob(KStateQUnit unit)
        {
        }

        protected virtual void OnPreStart(Npc npc)
        {

        }

        /// <summary>
        /// Resets every field so an instance pooled by JobMgr can be reused. Clearing Worker and
        /// EventJobFinish drops the links and listeners from its previous use.
        /// </summary>
        public void Init(JobDef def, int id, params object[] objs)
        {
            m_lisToils = new List<ToilBase>();
            curTolisIndex = 0;
            State = g_emJobToilState.Pause;
            NeedCMD = false;
            BehavioursSort = 0;
            BehaviourWorkKind = g_emBehaviourWorkKind.None;
            CantInterruptJob = false;
            Did = false;
            m_nAddOffset = 1;
            ParentJobID = 0;
            Worker = null;
            EventJobFinish = null;
           
            state.Restart();
            jobdef = def;
            NeedCMD = true;
            ID = id;
            OnInit(objs);
        }

        /// <summary>
        /// Runs after LoadSaveData. It relinks the worker by ID and hands the kept record to
        /// OnAfterLoad. It then binds each non-null toil to this job and worker and resubscribes
        /// ToilFinish, since LoadSaveData only copies the toil objects.
        /// </summary>
        public void AfterLoad()
        {
            if(WorkerId > 0) {
                Worker = ThingMgr.Instance.FindThingByID(WorkerId) as Npc;
            }
            try {
                OnAfterLoad(TempLoadData);
                TempLoadData = null;
                for(int i = 0; i < m_lisToils.Count; i++) {
                    if(m_lisToils[i] != null) {
                        m_lisToils[i].npc = Worker;
                        m_lisToils[i].Job = this;
                        m_lisToils[i].FinishEvent += ToilFinish;
                        m_lisToils[i].AfterLoad();
                    }
                }
                
            } catch(Exception ex) {
                // Any restore failure is logged and the job is interrupted with the
                // interruptibility check skipped.
                KLog.Err(ex.ToString());
                InterruptJob("error", false);
            }
            
        }

        /// <summary>
        /// Forces success. It finishes the current toil with true and ends the state unit, so
        /// LeaveJob records Succeeded.
        /// </summary>
        public void FinishJob()
        {
            Did = true;
            if(!m_lisToils[curTolisIndex].IsFinished) {
                m_lisToils[curTolisIndex].FinishToil(true);
            }
            if(!state.CurState.IsFinished) {
                state.Jump2End();
            }
        }

        protected virtual void OnAfterLoad(XiaWorld.SaveLoad.SL_Job data)
        {

        }

        protected virtual void OnGetSaveData(XiaWorld.SaveLoad.SL_Job data)
        {

        }

        /// <summary>
        /// False if this job or any ancestor reached through ParentJobID has CantInterruptJob set.
        /// A parent ID that JobMgr no longer knows counts as interruptible.
        /// </summary>
        public bool CanInterruptJob()
        {
            if(CantInterruptJob) {
                return false;
            }
            if(ParentJobID > 0) {
                JobBase pjob = JobMgr.Instance.FindJobByID(ParentJobID);
                if(pjob != null) {
                    if(!pjob.CanInterruptJob()) {
                        return false;
                    }
                }

            }
            return true;
            
        }

        public void SetParentJob(JobBase job)
        {
            ParentJobID = job.ID;
        }

        public override XiaWorld.SaveLoad.SL_Job GetSaveData()
        {
            // The command is stored by ID, and LoadStart looks it up again after a load.
            XiaWorld.SaveLoad.SL_Job data = new XiaWorld.SaveLoad.SL_Job();
            if(CMD != null) {
                data.CMD = CMD.ID;
            }
            data.State = state;
            foreach(var toil in m_lisToils) {
                if(toil == null) {
                    
                    data.Toils.Add(null);
                } else {
                    // Finished toils without AlwaysSave are written as null, so the list keeps its
                    // length and curTolisIndex still points at the right slot.
                    if(toil.IsFinished && !toil.AlwaysSave) {
                        data.Toils.Add(null);
                    }else { 
                        data.Toils.Add(toil);
                    }
                }
            }

            try {
                OnGetSaveData(data);
            } catch(Exception ex) {
                // A subclass error while adding its data is logged and the job is forced to
                // finish.
                KLog.Err(ex.ToString());
                FinishJob();
            }

            return data;
        }

        SaveLoad.SL_Job TempLoadData;

        int loadcmdid;

        /// <summary>
        /// Appends the saved toils and restores the queue. The command ID and the whole record are
        /// kept for later: LoadStart resolves the command and AfterLoad passes the record to
        /// OnAfterLoad.
        /// </summary>
        public override void LoadSaveData(XiaWorld.SaveLoad.SL_Job data)
        {
            foreach(var toil in data.Toils) {
                m_lisToils.Add(toil);
            }
            loadcmdid = data.CMD;
            
            state.LoadFrom(data.State);
            TempLoadData = data;
        }

        public void LoadStart(Npc npc)
        {
            if(loadcmdid > 0) {
                CMD = CommandMgr.Instance.FindCommandByID(loadcmdid);
            }
            
        }

        public void Start(Npc npc)
        {
            Worker = npc;
            try {
                if(ParentJobID > 0) {
                    ParentAni = npc.CurAni;
                }
                OnPreStart(npc);
                // A non-null list replaces the current toils, and each toil is bound to this job
                // and worker.
                List<ToilBase> toilList = GetToilList();
                if(toilList != null) {
                    m_lisToils = toilList;
                    for(int i = 0; i < m_lisToils.Count; i++) {
                        m_lisToils[i].npc = npc;
                        m_lisToils[i].Job = this;
                        m_lisToils[i].FinishEvent += ToilFinish;
                    }
                }
                // Guarantees at least one entry for the curTolisIndex lookup right after.
                if(m_lisToils.Count == 0) {
                    m_lisToils.Add(new ToilIdle());
                }
            } catch(Exception ex) {
                KLog.Err(ex.ToString());
                // State is set to Runing first because InterruptJob returns without doing anything
                // while the job is Pause.
                State = g_emJobToilState.Runing;
                InterruptJob("Error", false);
                return;
            }
            OnToilBegin(m_lisToils[curTolisIndex]);
            state.Run();
        }

        private void ToilFinish(ToilBase toil, g_emJobToilState state)
        {
            OnToilFinish(toil, state);
            
        }

        public void Step(float dt)
        {
            // A finished job is no longer stepped.
            if(IsFinished) {
                return;
            }
            if(state.CurState == null) {
                State = g_emJobToilState.Runing;
                InterruptJob("state.CurState == null");
            }
            state.Step(dt);
        }

        /// <summary>
        /// Locks the command for the worker with 1; UnLockCommand passes the same value back from
        /// LeaveJob.
        /// </summary>
        protected virtual void LockCommand()
        {
            if(CMD != null) {
                CMD.Lock(Worker, 1);
            }
        }

        protected virtual void UnLockCommand()
        {
            if(CMD != null) {
                CMD.UnLock(Worker, 1);
            }
        }


        /// <summary>
        /// False when the job should stop: the worker is invalid, or NeedCMD is set and the command
        /// or its owner is invalid, or the subclass hook fails. A thrown exception, such as from a
        /// null Worker, also counts as failure.
        /// </summary>
        bool CheckFaildCondition()
        {
            try {
                bool ret = true;
                if(!Worker.IsValid) {
                    ret = false;
                } else if(CMD != null && NeedCMD) {
                    if(!CMD.IsValid() || (CMD.OwnerThing != null && !CMD.OwnerThing.IsValid)) {
                        ret = false;
                    }
                }
                if(!ret) {
                    return false;
                }
                ret = OnCheckFaildCondition();
                return ret;
            } catch(Exception ex) {
                KLog.Err(ex.ToString());
                return false;
            }
            
        }

        public void RandomDamage()
        {
            // Does nothing without damages or a valid worker. Otherwise damage is scaled by a
            // random factor between 0.1 and 0.5.
            if(jobdef.Damages == null || jobdef.Damages.Count == 0 || Worker == null || !Worker.IsValid) {
                return;
            }
            GameDefine.RandomDamage(Worker, jobdef.Damages, World.RandomRange(0.1f, 0.5f), jobdef.DisplayName);
        }

        public string GetDebugLog()
        {
            string stateName = jobdef.Name + ":" + State.ToString();
            stateName += " Toil: " + m_lisToils[curTolisIndex].ToString() + " State:" + m_lisToils[curTolisIndex].State;
            return stateName;
        }

        /// <summary>
        /// Must be called while Runing. If the current toil is finished and not AlwaysSave, the new
        /// toil takes its slot and begins at once. Otherwise it is inserted m_nAddOffset places
        /// ahead, clamped to the list end. Example: index 1, offset 1 and two toils give an insert
        /// at slot 2, with the offset becoming 2. Errors are logged and the toil is still returned.
        /// </summary>
        public ToilBase AddToil(ToilBase toil)
        {
            GException.G_Assert(State == g_emJobToilState.Runing);
            try {
                if(m_lisToils[curTolisIndex].IsFinished && !m_lisToils[curTolisIndex].AlwaysSave) {
                    m_lisToils[curTolisIndex] = toil;
                    OnToilBegin(toil);
                } else {
                    int addindex = curTolisIndex + m_nAddOffset;
                    if(addindex > m_lisToils.Count) {
                        addindex = m_lisToils.Count;
                    }
                    m_lisToils.Insert(addindex, toil);
                    m_nAddOffset++;
                }
                
                toil.npc = Worker;
                toil.Job = this;
                toil.FinishEvent += ToilFinish;
                toil.OnAdd2Job();
            } catch(Exception ex) {
                KLog.Err(ex.ToString());
            }
            return toil;
        }


        /// <summary>
        /// Marks the job running, registers the worker on the command and locks it before the first
        /// failure check. A failed check ends the unit with Did false, which LeaveJob records as
        /// Interrupt.
        /// </summary>
        private void EnterJob(KStateQUnit unit)
        {
            State = g_emJobToilState.Runing;
            if(CMD != null) {
                CMD.AddWorkOn(Worker);
            }
            OnEnterJob(unit);
            LockCommand();
            if(!CheckFaildCondition()) {
                unit.IsFinished = true;
                Did = false;
                return;
            }

        }

        /// <summary>
        /// Only swaps Runing and Pause. While paused, StepJob skips the toils but still calls
        /// OnStepJob.
        /// </summary>
        public void PauseOrContinue()
        {
            if(State == g_emJobToilState.Runing) {
                State = g_emJobToilState.Pause;
            } else if(State == g_emJobToilState.Pause) {
                State = g_emJobToilState.Runing;
            }
        }

        private void StepJob(float dt, KStateQUnit unit)
        {
            try {
                if(State == g_emJobToilState.Runing) {
                    // Reset on each running step so toils added during this step land right after
                    // the current one.
                    m_nAddOffset = 1;
                    if(!CheckFaildCondition()) {
                        unit.IsFinished = true;
                        Did = false;
                        // The current toil is interrupted too, so it does not stay running after
                        // the job stops.
                        if(!m_lisToils[curTolisIndex].IsFinished) {
                            m_lisToils[curTolisIndex].InterruptToil();
                        }
                        return;
                    }
                    m_lisToils[curTolisIndex].Step(dt);
                    // Within one tick, runs through every toil that succeeds or is a null slot,
                    // beginning and stepping the next each time. It stops when one stays running
                    // or GoNextToil finishes the unit after the last toil.
                    while(!unit.IsFinished &&
                         (m_lisToils[curTolisIndex] == null || m_lisToils[curTolisIndex].State == g_emJobToilState.Succeeded) &&
                         State == g_emJobToilState.Runing) {
                        GoNextToil();
                        if(!unit.IsFinished) {
                            OnToilBegin(m_lisToils[curTolisIndex]);
                            m_lisToils[curTolisIndex].Step(dt);
                        }

                    }
                    // A toil that ended by interruption ends the whole job as interrupted.
                    if(m_lisToils[curTolisIndex].State == g_emJobToilState.Interrupt) {
                        unit.IsFinished = true;
                        Did = false;
                        return;
                    }
                }

                OnStepJob(dt, unit);
            } catch(Exception ex) {
                KLog.Err(ex.ToString());
                // Exceptions interrupt the job, subject to CanInterruptJob.
                InterruptJob("StepError");
            }

        }



        private void GoNextToil()
        {
            // At the last index it marks success and finishes the unit instead of moving past the
            // list end.
            if(curTolisIndex == m_lisToils.Count - 1) {
                Did = true;
                state.CurState.IsFinished = true;
            } else {
                curTolisIndex++;
            }
        }

        /// <summary>
        /// For work kinds linked to a skill the worker has a nonzero love for, this adds Fun need
        /// and tiredness for that skill. Love 1 gives a 1.2 multiplier and Work mood, love 2 gives
        /// 3 and FavoriteWork mood, and any other nonzero value gives 1 with no mood. Example: love
        /// 2 with tired 2 adds 0.16 × 3 × (1 − 0.2) = 0.384 Fun, then 0.075 more tiredness.
        /// </summary>
        public void DoLoveJob()
        {
            if(GameDefine.BehaviourLinkSkill.ContainsKey(BehaviourWorkKind)) {
                var nskill = GameDefine.BehaviourLinkSkill[BehaviourWorkKind];
                var love = Worker.PropertyMgr.SkillData.GetSkillLove(nskill);
                if(love != 0) {
                    float mult = 1;
                    if(love == 1) {
                        mult = 1.2f;
                        Worker.AddMood("Work", jobdef.DisplayName);
                    } else if(love == 2) {
                        mult = 3;
                        Worker.AddMood("FavoriteWork", jobdef.DisplayName);
                    }
                    var tired = Worker.Fun.GetTired(nskill.ToString());

                    Worker.Needs.AddNeedValue(g_emNeedType.Fun,
                        0.16f * mult * (1 - 0.1f * tired));


                    Worker.Fun.AddTired(nskill.ToString(), 0.075f);
                    
                }
            }
        }


        private void LeaveJob(KStateQUnit unit)
        {
            // Returns early once the outcome is set, for example when InterruptJob's error path
            // has already released the command, so cleanup is not repeated.
            if(State == g_emJobToilState.Succeeded || State == g_emJobToilState.Interrupt) {
                return;
            }
            try {
                if(CMD != null) {
                    CMD.RemoveWorkOn(Worker);
                }

            } catch(Exception ex) {
                KLog.Err(ex.ToString());
            }

            

            try {
                OnLeaveJob(unit);
            } catch(Exception ex) {
                KLog.Err(ex.ToString());
            }
            if(!LockerFixByOther) {
                UnLockCommand();
            }
            // Did decides the outcome that EventJobFinish listeners receive.
            State = Did ? g_emJobToilState.Succeeded : g_emJobToilState.Interrupt;
            // JobFaceIdle skips the Idle animation, hand clearing and the Down animation.
            if(!(this is JobFaceIdle)) {
                Worker.PlayAnimation("Idle", true);
            }
            
            if(EventJobFinish != null) {
                EventJobFinish.Invoke(this, State);
            }
            if(!(this is JobFaceIdle)) {
                if(!DontDrop) {
                    Worker.ClearHand();
                }
                // A comatose or downed worker is switched to the Down animation after Idle.
                if(Worker.CheckHealthState(g_emNpcHealthState.Coma) ||
                    Worker.CheckHealthState(g_emNpcHealthState.Downed)) {
                    Worker.PlayAnimation("Down", false);

                }
            }
        }

        public Action<JobBase, g_emJobToilState> EventJobFinish;

        /// <summary>
        /// Returns false if the interrupt is refused by the interruptibility check or because the
        /// job is paused or already interrupted. Otherwise it interrupts the current toil and ends
        /// the unit so LeaveJob runs.
        /// </summary>
        public bool InterruptJob(string msg = null, bool checkInterrupt = true)
        {
            if(checkInterrupt && !CanInterruptJob()) {
                return false;
            }

            if(State == g_emJobToilState.Pause || State == g_emJobToilState.Interrupt) {
                return false;
            }
            try {
                if(curTolisIndex < m_lisToils.Count) {
                    if(!m_lisToils[curTolisIndex].IsFinished) {
                        m_lisToils[curTolisIndex].InterruptToil();
                    }
                }
                if(!state.CurState.IsFinished){
                    state.Jump2End();
                }

            } catch(Exception ex) {
                // On failure, the job is marked interrupted and the command is released here,
                // because LeaveJob skips its cleanup once State is Interrupt.
                KLog.Err(ex.ToString());
                State = g_emJobToilState.Interrupt;
                if(CMD != null) {
                    CMD.RemoveWorkOn(Worker);
                }
                UnLockCommand();
            }            
            return true;
        }

        public ToilBase GetCurToil()
        {
            if(curTolisIndex < m_lisToils.Count) {
                return m_lisToils[curTolisIndex];
            }
            return null;
        }

        /// <summary>
        /// The job's display name followed by the current toil's description, or just the name when
        /// there is no toil at that index.
        /// </summary>
        public virtual string GetDesc()
        {
            if(jobdef == null) {
                return string.Empty;
            }
            if(curTolisIndex < m_lisToils.Count && m_lisToils[curTolisIndex] != null) {
                return string.Format("({0}){1}..", jobdef.DisplayName, m_lisToils[curTolisIndex].GetDesc());
            }

            return jobdef.DisplayName;
        }

        public virtual string GetSimpleDesc()
        {
            if(jobdef == null) {
                return string.Empty;
            }
            if(curTolisIndex < m_lisToils.Count) {
                return m_lisToils[curTolisIndex].GetDesc();
            }

            return string.Empty;
        }
    }


}
