// Stands in for DOTween (DG.Tweening): tweens, tweeners and sequences, ticked on the frame loop
// (UnityPlayer.AfterFrame) by Time.deltaTime, reaching their end values and calling OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object target;
        public object id;
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        public TweenCallback onKill;
        public TweenCallback onStart;

        internal Ease ease = Ease.OutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool unscaled;
        internal bool autoKill = true;
        internal bool playing = true;
        internal bool killed;
        internal bool complete;
        internal bool started;
        internal bool nested;
        internal float delayElapsed;
        /// <summary>Time into the whole tween (all loops), after the delay.</summary>
        internal float elapsed;

        /// <summary>Length of one loop.</summary>
        public abstract float Duration();

        /// <summary>Sets what the tween drives to its state at LOOPTIME into loop LOOP.</summary>
        internal abstract void Apply(float loopTime, int loop);

        /// <summary>Reads start values; called once, when the tween first runs past its delay.</summary>
        internal virtual void Startup() { }

        public bool IsActive() { return !killed; }
        public bool IsPlaying() { return playing && !killed && !complete; }
        public bool IsComplete() { return complete; }
        public int Loops() { return loops; }

        internal void Begin()
        {
            if (started) return;
            started = true;
            Startup();
            onStart?.Invoke();
        }

        /// <summary>Moves to TOTAL seconds after the delay; finishes the tween at its end.</summary>
        internal void GotoTime(float total)
        {
            Begin();
            float d = Duration();
            bool infinite = loops < 0;
            float end = infinite ? float.PositiveInfinity : d * loops;
            elapsed = Math.Min(total, end);
            if (d <= 0f)
            {
                Apply(0f, Math.Max(0, loops - 1));
            }
            else if (elapsed >= end)
            {
                Apply(d, loops - 1);
            }
            else
            {
                int loop = (int)(elapsed / d);
                Apply(elapsed - loop * d, loop);
            }
            onUpdate?.Invoke();
            if (!infinite && elapsed >= end && !complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill && !nested) Kill(false);
            }
        }

        /// <summary>One frame of DT seconds.</summary>
        internal void Tick(float dt)
        {
            if (killed || !playing || complete) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            GotoTime(elapsed + dt);
        }

        internal float LoopProgress(float loopTime, int loop)
        {
            float d = Duration();
            float t = d <= 0f ? 1f : loopTime / d;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            return EaseCurve.Evaluate(ease, t);
        }

        /// <summary>Ends the tween; with COMPLETE it first jumps to its end.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && !this.complete)
            {
                if (loops < 0) loops = Math.Max(1, (int)(elapsed / Math.Max(Duration(), 1e-6f)) + 1);
                GotoTime(Duration() * loops);
            }
            if (killed) return;
            killed = true;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        /// <summary>A yield instruction that waits until the tween is complete or killed.</summary>
        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitForTween(this);
        }

        private sealed class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween tween;
            public WaitForTween(Tween tween) { this.tween = tween; }
            public override bool keepWaiting { get { return !tween.killed && !tween.complete; } }
        }

        /// <summary>Back to the start: not complete, no time run, what it drives at its start value.</summary>
        internal virtual void Rewind()
        {
            complete = false;
            elapsed = 0f;
            if (started) Apply(0f, 0);
        }
    }

    /// <summary>A tween from a start value (read when it starts) to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly float duration;
        private readonly Func<object> read;
        private readonly Action<object, object, float, int> write;
        private object from;

        /// <summary>READ gives the current value; WRITE(from, loopStartOffset, easedProgress, loop) sets it.</summary>
        internal Tweener(object target, float duration, Func<object> read, Action<object, object, float, int> write)
        {
            this.target = target;
            this.duration = duration;
            this.read = read;
            this.write = write;
        }

        public override float Duration() { return duration; }

        internal override void Startup()
        {
            from = read();
        }

        internal override void Apply(float loopTime, int loop)
        {
            write(from, null, LoopProgress(loopTime, loop), loopType == LoopType.Incremental ? loop : 0);
        }
    }

    /// <summary>Tweens placed one after another (Append) or at set times (Insert, Join).</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        private readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        private float lastStart;
        private float duration;
        private float lastLoopTime = -1f;
        private int lastLoop;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public override float Duration() { return duration; }

        private void Place(float at, Tween t)
        {
            if (t == null) return;
            DOTween.Remove(t);
            t.nested = true;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastStart = at;
            duration = Math.Max(duration, at + t.delay + t.Duration() * Math.Max(1, t.loops));
        }

        public Sequence Append(Tween t) { Place(duration, t); return this; }
        public Sequence Join(Tween t) { Place(lastStart, t); return this; }
        public Sequence Insert(float atPosition, Tween t) { Place(atPosition, t); return this; }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback)); return this; }
        public Sequence InsertCallback(float atPosition, TweenCallback callback) { callbacks.Add(new KeyValuePair<float, TweenCallback>(atPosition, callback)); duration = Math.Max(duration, atPosition); return this; }

        internal override void Apply(float loopTime, int loop)
        {
            float time = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - loopTime : loopTime;
            if (loop != lastLoop)
            {
                // A new loop starts its children over.
                foreach (var item in items) item.Value.complete = false;
                lastLoopTime = -1f;
                lastLoop = loop;
            }
            foreach (var item in items)
            {
                Tween t = item.Value;
                float local = time - item.Key - t.delay;
                if (local < 0f) continue;
                t.GotoTime(local);
            }
            foreach (var cb in callbacks)
            {
                if (cb.Key > lastLoopTime && cb.Key <= time) cb.Value?.Invoke();
            }
            lastLoopTime = time;
        }

        internal override void Rewind()
        {
            // Later children first, so where two drive the same value the earliest start holds.
            for (int i = items.Count - 1; i >= 0; i--) items[i].Value.Rewind();
            lastLoopTime = -1f;
            lastLoop = 0;
            complete = false;
            elapsed = 0f;
        }
    }
}
