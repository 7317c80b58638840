/*
 * Runs one step of an NPC job. Each instance wraps a single-unit KStateQ whose enter, step and
 * leave callbacks are EnterToil, StepToil and LeaveToil, and these call virtual On* hooks that
 * subclasses override. The owner sets npc and Job, advances the toil with Step(dt), and may end it
 * early with FinishToil or InterruptToil. Entering sets State to Runing. Each step first re-checks
 * that the NPC and the job's command are still valid. Leaving turns m_bDid into Succeeded or
 * Interrupt and raises FinishEvent. Saving stores the queue in SL_Toil.State, and loading goes
 * LoadSaveData first, then AfterLoad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ToilBase : SLClassDataAddion<SL_Toil>
    {
        /// <summary>
        /// Success flag that LeaveToil reads to choose Succeeded over Interrupt. It is serialized
        /// so that a loaded toil keeps its outcome.
        /// </summary>
        [JsonProperty]
        protected bool m_bDid = false;

        protected KStateQ aji;

        public Npc npc { get; set; }
        public JobBase Job { get; set; }
        [JsonProperty]
        public g_emJobToilState State { get; private set; }
        [JsonProperty]
        public string Flag { get; set; }
        [JsonProperty]
        public float NpcStoryP { get; private set; }

        public float Progress { get; private set; }
        public virtual bool AlwaysSave
        {
            get
            {
                return false;
            }
        }

        public bool IsFinished
        {
            get
            {
                // Both outcomes count as finished. Only Runing and the initial state do not.
                return State == g_emJobToilState.Succeeded || State == g_emJobToilState.Interrupt;
            }
        }

        public virtual string ToilAnimation
        {
            get
            {
                return null;
            }
        }
        public ToilBase()
        {
            // The single unit routes the queue's enter, step and leave callbacks into this class's
            // private wrappers.
            aji = new KStateQ(new List<KStateQUnit>
            {
                new KStateQUnit
                {
                    EnterState = EnterToil,
                    StateStep = StepToil,
                    LeaveState = LeaveToil
                }
            }, true);
        }

        public Npc GetActor()
        {
            return npc;
        }

        public ToilBase SetFlag(string name)
        {
            Flag = name;
            return this;
        }

        #region Save&Load
        public System.Action<ToilBase, g_emJobToilState> FinishEvent;
        /// <summary>
        /// A failing subclass hook is logged, so the data holding the queue state is still
        /// returned.
        /// </summary>
        public override SL_Toil GetSaveData()
        {
            SL_Toil sL_Toil = new SL_Toil();
            sL_Toil.State = aji;
            try
            {
                OnGetSaveData(sL_Toil);
            }
            catch (System.Exception ex)
            {
                KLog.Err(ex.ToString());
            }
            return sL_Toil;
        }

        public void SetProgress(float p)
        {
            Progress = Mathf.Clamp(p, 0f, 1f);

            // This compares the unclamped p. For example, with NpcStoryP 0.4, a p of 0.45 triggers
            // the story and sets NpcStoryP to 0, so later calls never trigger again.
            if(NpcStoryP > 0f && p >= NpcStoryP)
            {
                NpcStoryP = 0f;
                OnNpcStoryTrigger();
            }
        }

        protected SL_Toil TempLoadData;

        /// <summary>
        /// TempLoadData keeps the data until AfterLoad. Subclasses resolve thing IDs there, once
        /// other objects exist.
        /// </summary>
        public override void LoadSaveData(SL_Toil data)
        {
            TempLoadData = data;
            aji.LoadFrom(data.State);
            OnLoadSaveData(data);
        }

        public void AfterLoad()
        {
            OnAfterLoad(TempLoadData);
            TempLoadData = null;
        }

        protected virtual void OnAfterLoad(SL_Toil data)
        {

        }
        protected virtual void OnGetSaveData(SL_Toil data)
        {

        }
        protected virtual void OnLoadSaveData(SL_Toil data)
        {

        }
        #endregion

        public virtual void OnAdd2Job() { }

        public void Step(float dt)
        {
            aji.Step(dt);
        }

        //能否继续
        private bool CheckCondition()
        {
            try
            {
                bool can = true;
                // A null npc throws here, and the catch below turns that into false.
                if (!npc.IsValid)
                {
                    can = false;
                }
                // A job's command only blocks the toil when the job says it needs one.
                if(Job != null && Job.CMD != null && Job.NeedCMD && !Job.CMD.IsValid())
                {
                    can = false;
                }    

                if (!can)
                {
                    return false;
                }
                can = OnCheckCondition();
                return can;
            }
            catch(Exception ex)
            {
                KLog.Err(ex.ToString());
                return false;
            }
        }

        protected virtual bool OnCheckCondition()
        {
            return true;
        }
        protected virtual void OnEnterToil(KStateQUnit unit)
        {

        }
        protected virtual void OnStepToil(float dt, KStateQUnit unit)
        {
            unit.IsFinished = true;
            m_bDid = true;
        }
        protected virtual void OnLeaveToil(KStateQUnit unit)
        {

        }
        protected virtual void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Normal", npc);
        }

        private void EnterToil(KStateQUnit unit)
        {
            // This skips setup when State is already Runing, for example when it was restored from
            // serialized data, so the animation, story threshold and OnEnterToil are not redone.
            if (State == g_emJobToilState.Runing)
            {
                return;
            }
            npc.IsSleeping = false;

            if (!string.IsNullOrEmpty(ToilAnimation))
            {
                npc.PlayAnimation(ToilAnimation, true);
            }
            State = g_emJobToilState.Runing;

            NpcStoryP = World.RandomRange(0.1f, 0.9f);

            OnEnterToil(unit);
        }
        private void StepToil(float dt, KStateQUnit unit)
        {
            // A failed condition ends the toil as not done, so LeaveToil records Interrupt.
            if (!CheckCondition())
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            try
            {
                OnStepToil(dt, unit);
            }
            catch (Exception ex)
            {
                // LeaveToil is called directly so that FinishEvent fires with Interrupt before the
                // wrapped exception propagates.
                m_bDid = false;
                LeaveToil(unit);
                unit.IsFinished = true;
                throw new ArgumentException("StepToil", ex);
            }
        }

        public void InterruptToil()
        {
            // Unlike FinishToil, this leaves m_bDid as it is.
            aji.Jump2End();
        }
        public void FinishToil(bool did = true)
        {
            m_bDid = did;
            aji.Jump2End();
        }

        private void LeaveToil(KStateQUnit unit)
        {
            // The guard makes a second leave, for example after the exception path in StepToil, a
            // no-op that does not fire FinishEvent again.
            if (State != g_emJobToilState.Runing)
            {
                return;
            }
            OnLeaveToil(unit);

            State = m_bDid ? g_emJobToilState.Succeeded : g_emJobToilState.Interrupt;
            if(FinishEvent != null)
            {
                FinishEvent(this, State);
            }
            // ToilAnimation is evaluated again here. The NPC is only put back to Idle when the
            // toil has an animation.
            if (!string.IsNullOrEmpty(ToilAnimation))
            {
                npc.PlayAnimation("Idle", true);
            }
        }

        public virtual string GetDesc()
        {
            return this.ToString();
        }

        public virtual string GetToilKey()
        {
            return "toil";
        }
    }

}
