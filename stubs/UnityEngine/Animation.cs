// Stands in for Unity: Animator, Animation and clips; they hold their state and parameters and play nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
    }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private string m_Playing;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Stays true until Stop is called, because nothing advances time in this stub. A clip
        /// played once never ends by itself here, unlike Unity, where isPlaying turns false when
        /// the clip finishes.
        /// </summary>
        public bool isPlaying => m_Playing != null;

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.name == name) return s;
                return null;
            }
        }

        public int GetClipCount() => m_States.Count;

        public AnimationClip GetClip(string name) => this[name]?.clip;

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
        }

        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);
        public void RemoveClip(AnimationClip clip) => m_States.RemoveAll(s => s.clip == clip);

        public bool Play() => Play(clip != null ? clip.name : (m_States.Count > 0 ? m_States[0].name : null));

        public bool Play(string animation)
        {
            if (animation == null || this[animation] == null) return false;
            m_Playing = animation;
            this[animation].time = 0f;
            return true;
        }

        public bool Play(string animation, PlayMode mode) => Play(animation);
        /// <summary>
        /// Cross-fades switch at once and ignore fade length and mode, just as Play(string,
        /// PlayMode) ignores its mode.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
        public bool IsPlaying(string name) => m_Playing == name;
        public void Stop() => m_Playing = null;
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
        public void Sample() { }
        public IEnumerator GetEnumerator() => m_States.GetEnumerator();
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time;
        public float normalizedTime => m_Time;
        public float length => 1f;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public int shortNameHash => m_Hash;
        public int fullPathHash => m_Hash;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        private int m_State;
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized => true;

        /// <summary>
        /// Hashes with string.GetHashCode, not Unity's own hash. The ids therefore differ from
        /// those Unity gives and may change from one run of the process to the next.
        /// </summary>
        public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();

        private T Get<T>(int id) => m_Parameters.TryGetValue(id, out object v) && v is T t ? t : default(T);

        public void SetBool(string name, bool value) => m_Parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => m_Parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => m_Parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Parameters[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        /// <summary>
        /// A trigger stays set until ResetTrigger is called, because no state machine runs here to
        /// consume it as Unity's does.
        /// </summary>
        public void SetTrigger(string name) => m_Parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Parameters[id] = true;
        public void ResetTrigger(string name) => m_Parameters.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Parameters.Remove(id);

        public void Play(string stateName) => m_State = StringToHash(stateName);
        public void Play(string stateName, int layer) => m_State = StringToHash(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => m_State = StringToHash(stateName);
        public void Play(int stateNameHash) => m_State = stateNameHash;
        public void Play(int stateNameHash, int layer) => m_State = stateNameHash;
        public void Play(int stateNameHash, int layer, float normalizedTime) => m_State = stateNameHash;
        public void CrossFade(string stateName, float transitionDuration) => m_State = StringToHash(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => m_State = StringToHash(stateName);
        /// <summary>
        /// Gives the last state played, with normalizedTime always 0 and length always 1, whatever
        /// the layer. Unity reports the playing clip's real progress and length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = m_State, m_Time = 0f };
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out float w) ? w : (layerIndex == 0 ? 1f : 0f);
        public void Update(float deltaTime) { }
        public void Rebind() { }
    }

    [System.Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    /// <summary>A curve through keys, evaluated with Hermite interpolation on the keys' tangents.</summary>
    [System.Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public void RemoveKey(int index) => m_Keys.RemoveAt(index);

        /// <summary>
        /// Ignores preWrapMode and postWrapMode and always clamps to the end keys. In Unity, Loop
        /// or PingPong repeats the curve outside its keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            Keyframe last = m_Keys[m_Keys.Count - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }
}
