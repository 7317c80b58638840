// Stands in for Steamworks.NET: SteamAPI and the call-result queue. A call made now is carried out
// and answered at the next SteamAPI.RunCallbacks (the game's SteamManager runs it each frame).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool initialized;

        /// <summary>Starts the local, offline store: always there on this machine.</summary>
        public static bool Init()
        {
            initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
            Dispatch.Clear();
        }

        public static bool IsSteamRunning()
        {
            return initialized;
        }

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        /// <summary>Carries out the calls made since the last run and hands out their results.</summary>
        public static void RunCallbacks()
        {
            Dispatch.Run();
        }
    }

    internal interface IPendingCallResult
    {
        void Deliver(SteamAPICall_t call, object result);
    }

    internal interface ICallbackListener
    {
        Type ResultType { get; }
        void Deliver(object result);
    }

    /// <summary>The queue between a call and its CallResult or Callback.</summary>
    internal static class Dispatch
    {
        private static ulong nextCall = 1;
        private static List<KeyValuePair<ulong, Func<object>>> pending = new List<KeyValuePair<ulong, Func<object>>>();
        private static readonly Dictionary<ulong, IPendingCallResult> waiting = new Dictionary<ulong, IPendingCallResult>();
        internal static readonly List<ICallbackListener> Listeners = new List<ICallbackListener>();

        /// <summary>Queues WORK; its result goes to the CallResult set on the returned handle.</summary>
        public static SteamAPICall_t Queue(Func<object> work)
        {
            ulong call = nextCall++;
            pending.Add(new KeyValuePair<ulong, Func<object>>(call, work));
            return new SteamAPICall_t(call);
        }

        /// <summary>Queues WORK whose result goes to every Callback of its type.</summary>
        public static void QueueBroadcast(Func<object> work)
        {
            pending.Add(new KeyValuePair<ulong, Func<object>>(0, work));
        }

        public static void Wait(SteamAPICall_t call, IPendingCallResult target)
        {
            waiting[call.m_SteamAPICall] = target;
        }

        public static void Forget(SteamAPICall_t call, IPendingCallResult target)
        {
            if (waiting.TryGetValue(call.m_SteamAPICall, out var t) && t == target)
            {
                waiting.Remove(call.m_SteamAPICall);
            }
        }

        public static void Clear()
        {
            pending.Clear();
            waiting.Clear();
        }

        public static void Run()
        {
            var batch = pending;
            pending = new List<KeyValuePair<ulong, Func<object>>>();
            foreach (var entry in batch)
            {
                object result = entry.Value();
                if (result == null) continue;
                if (entry.Key == 0)
                {
                    foreach (var l in Listeners.ToArray())
                    {
                        if (l.ResultType == result.GetType()) l.Deliver(result);
                    }
                }
                else if (waiting.TryGetValue(entry.Key, out var target))
                {
                    waiting.Remove(entry.Key);
                    target.Deliver(new SteamAPICall_t(entry.Key), result);
                }
            }
        }
    }

    public sealed class CallResult<T> : IPendingCallResult
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public CallResult(APIDispatchDelegate func = null)
        {
            m_Func = func;
        }

        /// <summary>Waits for HAPICALL; an earlier call still waiting is dropped.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            if (m_hAPICall != SteamAPICall_t.Invalid) Dispatch.Forget(m_hAPICall, this);
            m_hAPICall = hAPICall;
            if (hAPICall != SteamAPICall_t.Invalid) Dispatch.Wait(hAPICall, this);
        }

        public bool IsActive()
        {
            return m_hAPICall != SteamAPICall_t.Invalid;
        }

        public void Cancel()
        {
            if (m_hAPICall != SteamAPICall_t.Invalid) Dispatch.Forget(m_hAPICall, this);
            m_hAPICall = SteamAPICall_t.Invalid;
        }

        void IPendingCallResult.Deliver(SteamAPICall_t call, object result)
        {
            if (call != m_hAPICall) return;
            m_hAPICall = SteamAPICall_t.Invalid;
            m_Func?.Invoke((T)result, false);
        }
    }

    public sealed class Callback<T> : ICallbackListener
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_Func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public Callback(DispatchDelegate func)
        {
            m_Func = func;
            Dispatch.Listeners.Add(this);
        }

        public void Unregister()
        {
            Dispatch.Listeners.Remove(this);
        }

        Type ICallbackListener.ResultType { get { return typeof(T); } }

        void ICallbackListener.Deliver(object result)
        {
            m_Func?.Invoke((T)result);
        }
    }
}
