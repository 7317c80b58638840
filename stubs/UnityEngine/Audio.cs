// Stands in for Unity: AudioSource, AudioClip, AudioListener and UnityEngine.Audio's mixer; they hold their settings and play nothing.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        public bool LoadAudioData() => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    public enum AudioType
    {
        UNKNOWN = 0,
        OGGVORBIS = 14,
        WAV = 20,
        MPEG = 13,
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Playing until the clip's length has passed (for ever when looping).</summary>
        public bool isPlaying => m_Playing && (loop || clip == null || Time.unscaledTime - m_StartedAt < clip.length);

        public float time
        {
            get => m_Playing ? Time.unscaledTime - m_StartedAt : 0f;
            set => m_StartedAt = Time.unscaledTime - value;
        }

        public void Play()
        {
            m_Playing = true;
            m_StartedAt = Time.unscaledTime;
        }

        /// <summary>
        /// Both delay overloads start playback at once in this stub, while Unity waits out the
        /// delay first.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() => m_Playing = false;
        public void Pause() => m_Playing = false;
        /// <summary>
        /// UnPause here keeps the old start time, so time and isPlaying count the paused span too,
        /// while Unity resumes from the point where it paused.
        /// </summary>
        public void UnPause() => m_Playing = true;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { }
    }

    /// <summary>A mixer: exposed parameters are held; FindMatchingGroups gives a group for the path asked.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// Every path gives one cached group in this stub, made on first request, while Unity
        /// returns only the groups that match, possibly none.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = subPath ?? "";
            if (!m_Groups.TryGetValue(key, out AudioMixerGroup g))
            {
                string leaf = key.Contains("/") ? key.Substring(key.LastIndexOf('/') + 1) : key;
                g = new AudioMixerGroup { name = leaf.Length > 0 ? leaf : "Master", audioMixer = this };
                m_Groups[key] = g;
            }
            return new[] { g };
        }

        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };

        /// <summary>
        /// This stub stores any name and returns true, while Unity returns false for a parameter
        /// the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Parameters.TryGetValue(name, out value);

        public bool ClearFloat(string name) => m_Parameters.Remove(name);
    }
}
