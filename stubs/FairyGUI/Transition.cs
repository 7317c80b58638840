// Stands in for FairyGUI: Transition, an animation of a component; nothing is drawn, so a play
// ends on the next frame with its completion callback.
using System;

namespace FairyGUI
{
    /// <summary>
    /// Nothing animates here. A play with times above zero calls its completion callback once,
    /// after the delay, however many times were asked, and PlayReverse plays like Play.
    /// </summary>
    public delegate void PlayCompleteCallback();
    public delegate void TransitionHook();

    public class Transition
    {
        public string name = string.Empty;
        public GComponent owner { get; internal set; }
        public float timeScale = 1;
        public bool ignoreEngineTimeScale;
        public bool invalidateBatchingEveryFrame;
        public bool playing { get; private set; }
        public bool paused { get; private set; }

        PlayCompleteCallback _onComplete;
        int _times;
        int _playId;

        public Transition() { }

        public Transition(GComponent owner)
        {
            this.owner = owner;
        }

        public void Play() { Play(1, 0, null); }
        public void Play(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }
        public void Play(int times, float delay, PlayCompleteCallback onComplete) { Play(times, delay, 0, -1, onComplete); }

        public void Play(int times, float delay, float startTime, float endTime, PlayCompleteCallback onComplete)
        {
            Stop(true, true);
            _times = times;
            _onComplete = onComplete;
            playing = true;
            paused = false;
            int playId = ++_playId;
            // times <= 0 plays forever: it only ends on Stop.
            if (times > 0)
                Timers.inst.Add(Math.Max(0, delay), 1, _ => Finish(playId));
        }

        public void PlayReverse() { Play(1, 0, null); }
        public void PlayReverse(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }
        public void PlayReverse(int times, float delay, PlayCompleteCallback onComplete) { Play(times, delay, onComplete); }

        public void ChangePlayTimes(int value) { _times = value; }

        public void SetAutoPlay(bool value, int times, float delay)
        {
            if (value)
                Play(times, delay, null);
        }

        void Finish(int playId)
        {
            if (!playing || playId != _playId)
                return;
            playing = false;
            PlayCompleteCallback cb = _onComplete;
            _onComplete = null;
            cb?.Invoke();
        }

        public void Stop() { Stop(true, false); }

        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!playing)
                return;
            _playId++;
            playing = false;
            PlayCompleteCallback cb = _onComplete;
            _onComplete = null;
            if (processCallback)
                cb?.Invoke();
        }

        public void SetPaused(bool value) { paused = value; }

        /// <summary>
        /// These do nothing here, so hooks never fire and labels change nothing, unlike FairyGUI.
        /// </summary>
        public void SetValue(string label, params object[] aParams) { }
        public void SetHook(string label, TransitionHook callback) { }
        public void ClearHooks() { }
        public void SetTarget(string label, GObject newTarget) { }
        public void SetDuration(string label, float value) { }
        /// <summary>
        /// Always 0 here, where FairyGUI gives the label's place in the timeline.
        /// </summary>
        public float GetLabelTime(string label) { return 0; }
        public float totalDuration { get { return 0; } }

        public void Dispose() { Stop(false, false); }

        /// <summary>Plays times times (-1: on until Stop).</summary>
        public void Play(int times) { Play(times, 0, null); }
    }
}
