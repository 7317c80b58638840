// Stands in for DOTween (DG.Tweening): the settings chained on tweens and the DO* shortcuts on
// Unity objects that the game calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        /// <summary>
        /// Here Complete always kills the tween. In DOTween, a tween with autokill turned off stays
        /// alive at its end.
        /// </summary>
        public static void Complete(this Tween t) { t.Kill(true); }

        /// <summary>Rewinds and plays from the start (a killed tween stays dead); with INCLUDEDELAY the delay runs again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed) return;
            t.Rewind();
            t.delayElapsed = includeDelay ? 0f : t.delay;
            t.playing = true;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Vector(Object target, float duration, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end)
        {
            return DOTween.Add(new Tweener(target, duration, () => get(), (from, _, p, loop) =>
            {
                Vector3 a = (Vector3)from;
                Vector3 step = end - a;
                set(a + step * (p + loop));
            }));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the values to whole
        /// numbers when it is true. DOLocalMove and DOLocalJump ignore it as well.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        /// <summary>Moves to ENDVALUE in NUMJUMPS hops of height JUMPPOWER (up and back down on y).</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            if (numJumps < 1) numJumps = 1;
            var seq = DOTween.Sequence();
            seq.target = target;
            seq.Insert(0f, DOTween.Add(new Tweener(target, duration, () => target.localPosition, (from, _, p, loop) =>
            {
                Vector3 a = (Vector3)from;
                float hop = p * numJumps;
                hop -= (int)hop;
                if (p >= 1f) hop = 0f;
                float y = a.y + (endValue.y - a.y) * p + jumpPower * 4f * hop * (1f - hop);
                target.localPosition = new Vector3(a.x + (endValue.x - a.x) * p, y, a.z + (endValue.z - a.z) * p);
            }).SetEase(Ease.Linear)));
            return seq;
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, duration, () => target.volume, (from, _, p, loop) =>
            {
                float a = (float)from;
                target.volume = a + (endValue - a) * (p + loop);
            }));
        }

        /// <summary>Kills every tween on TARGET (a component or its transform); answers how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
