// Stands in for FairyGUI: Timers, callbacks run by the frame loop after a delay or every frame.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    /// <summary>
    /// Keeps one timer per callback delegate, so adding the same delegate again only resets its
    /// interval, repeat count, parameter and elapsed time. Update walks a snapshot in the order
    /// timers were added, so a callback added during a frame waits for the next frame, and one
    /// removed during a frame is skipped by its deleted flag.
    /// </summary>
    public delegate void TimerCallback(object param);

    public class Timers
    {
        class TimerItem
        {
            public float interval;
            public int repeat;
            public TimerCallback callback;
            public object param;
            public float elapsed;
            public bool deleted;
        }

        static Timers _inst;
        public static Timers inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new Timers();
                    // The frame loop ticks the timers once a frame, by real (unscaled) time.
                    UnityEngine.UnityPlayer.AfterFrame += () => _inst.Update(UnityEngine.Time.unscaledDeltaTime);
                }
                return _inst;
            }
        }

        public static int repeat;
        public static float time;

        readonly Dictionary<TimerCallback, TimerItem> _items = new Dictionary<TimerCallback, TimerItem>();
        readonly List<TimerItem> _order = new List<TimerItem>();

        /// <summary>Calls back after interval seconds, repeat times (0: forever), with param.</summary>
        public void Add(float interval, int repeat, TimerCallback callback) { Add(interval, repeat, callback, null); }

        public void Add(float interval, int repeat, TimerCallback callback, object callbackParam)
        {
            if (callback == null)
                return;
            if (_items.TryGetValue(callback, out TimerItem t))
            {
                t.interval = interval;
                t.repeat = repeat;
                t.param = callbackParam;
                t.elapsed = 0;
                return;
            }
            t = new TimerItem { interval = interval, repeat = repeat, callback = callback, param = callbackParam };
            _items[callback] = t;
            _order.Add(t);
        }

        /// <summary>Calls back once, on the next frame.</summary>
        public void CallLater(TimerCallback callback) { Add(0.001f, 1, callback); }
        public void CallLater(TimerCallback callback, object callbackParam) { Add(0.001f, 1, callback, callbackParam); }

        /// <summary>Calls back every frame.</summary>
        public void AddUpdate(TimerCallback callback) { Add(0, 0, callback); }
        public void AddUpdate(TimerCallback callback, object callbackParam) { Add(0, 0, callback, callbackParam); }

        public bool Exists(TimerCallback callback) { return callback != null && _items.ContainsKey(callback); }

        public void Remove(TimerCallback callback)
        {
            if (callback != null && _items.TryGetValue(callback, out TimerItem t))
            {
                t.deleted = true;
                _items.Remove(callback);
                _order.Remove(t);
            }
        }

        /// <summary>One frame of dt seconds: every due callback runs once.</summary>
        public void Update(float dt)
        {
            time += dt;
            foreach (TimerItem t in _order.ToArray())
            {
                if (t.deleted)
                    continue;
                t.elapsed += dt;
                if (t.elapsed < t.interval)
                    continue;
                t.elapsed -= t.interval;
                if (t.elapsed < 0 || t.elapsed > 0.01f)
                    t.elapsed = 0;
                if (t.repeat > 0)
                {
                    t.repeat--;
                    if (t.repeat == 0)
                        Remove(t.callback);
                }
                repeat = t.repeat;
                t.callback(t.param);
            }
        }
    }
}
