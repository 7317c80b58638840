// Stands in for Unity: coroutines and what they yield (Coroutine, YieldInstruction, WaitFor*, WaitUntil/WaitWhile, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, Realtime, FixedUpdate, EndOfFrame, Routine, Async }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_IsInvoke;
        internal bool m_Done;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal Coroutine m_WaitRoutine;
        internal AsyncOperation m_WaitAsync;

        internal Coroutine() { }

        /// <summary>True when what the coroutine waits for is over in this phase of the frame.</summary>
        internal bool Ready(UnityPlayer.Phase phase)
        {
            switch (m_Wait)
            {
                case Wait.None: return true;
                case Wait.FixedUpdate: return phase == UnityPlayer.Phase.Fixed;
                case Wait.EndOfFrame: return phase == UnityPlayer.Phase.EndOfFrame;
            }
            if (phase != UnityPlayer.Phase.Update) return false;
            switch (m_Wait)
            {
                case Wait.NextFrame: return Time.frameCount > m_Frame;
                case Wait.Seconds: return Time.time >= m_Until && Time.frameCount > m_Frame;
                case Wait.Realtime: return Time.realtimeSinceStartup >= m_Until && Time.frameCount > m_Frame;
                case Wait.Routine: return m_WaitRoutine == null || m_WaitRoutine.m_Done;
                case Wait.Async: return m_WaitAsync == null || m_WaitAsync.isDone;
            }
            return true;
        }

        /// <summary>Runs the coroutine on until it yields something to wait for, or ends.</summary>
        internal void Run()
        {
            while (!m_Done && m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    m_Done = true;
                    Debug.LogException(e);
                    return;
                }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                m_Wait = Wait.None;
                m_Frame = Time.frameCount;
                switch (y)
                {
                    case null:
                        m_Wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        m_Wait = Wait.Seconds;
                        m_Until = Time.time + w.m_Seconds;
                        return;
                    case WaitForSecondsRealtime w:
                        m_Wait = Wait.Realtime;
                        m_Until = Time.realtimeSinceStartup + w.waitTime;
                        return;
                    case WaitForFixedUpdate _:
                        m_Wait = Wait.FixedUpdate;
                        return;
                    case WaitForEndOfFrame _:
                        m_Wait = Wait.EndOfFrame;
                        return;
                    case Coroutine c:
                        m_Wait = Wait.Routine;
                        m_WaitRoutine = c;
                        if (c.m_Done) continue;
                        return;
                    case AsyncOperation a:
                        m_Wait = Wait.Async;
                        m_WaitAsync = a;
                        if (a.isDone) continue;
                        return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        m_Stack.Push(cy);
                        m_Wait = Wait.NextFrame;
                        return;
                    case IEnumerator e:
                        m_Stack.Push(e);
                        continue;
                    default:
                        m_Wait = Wait.NextFrame;
                        return;
                }
            }
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Something to wait for while keepWaiting is true, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntilTime = -1f;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) m_WaitUntilTime = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>Work done over frames (scene and resource loads): done when isDone, then completed is raised.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_Done;
        private Action<AsyncOperation> m_Completed;

        public bool isDone => m_Done;
        /// <summary>
        /// Progress here is set by the flags alone (0, 0.9 or 1), while Unity reports the real load
        /// progress and holds at 0.9 only while scene activation is disallowed.
        /// </summary>
        public float progress => m_Done ? 1f : (allowSceneActivation ? 0f : 0.9f);
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_Done) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Finish()
        {
            if (m_Done) return;
            m_Done = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }
}
