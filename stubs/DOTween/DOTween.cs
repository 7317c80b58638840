// Stands in for DOTween (DG.Tweening): the DOTween manager, which ticks every playing tween after
// each frame (UnityPlayer.AfterFrame).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        private static readonly List<Tween> active = new List<Tween>();
        private static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                UnityPlayer.AfterFrame += Update;
            }
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            active.Remove(t);
        }

        private static void Update()
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed) { active.Remove(t); continue; }
                // A tween whose target object was destroyed ends with it.
                if (t.target is Object o && o == null) { t.Kill(false); continue; }
                t.Tick(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(null, duration, () => getter(), (from, _, p, loop) => setter((float)from + (endValue - (float)from) * (p + loop))));
        }

        /// <summary>Kills every tween on TARGET; answers how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in active.ToArray())
            {
                if (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = active.Count;
            foreach (var t in active.ToArray()) t.Kill(complete);
            return n;
        }

        public static int TotalPlayingTweens()
        {
            return active.FindAll(t => t.IsPlaying()).Count;
        }
    }
}
