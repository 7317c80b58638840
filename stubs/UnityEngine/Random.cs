// Stands in for Unity: UnityEngine.Random, a seedable xorshift128 generator whose state can be saved and restored.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal int s0;
            [SerializeField] internal int s1;
            [SerializeField] internal int s2;
            [SerializeField] internal int s3;
        }

        private static uint s_0, s_1, s_2, s_3;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        /// <summary>Seeds the generator: the same seed gives the same sequence.</summary>
        public static void InitState(int seed)
        {
            s_0 = (uint)seed;
            s_1 = s_0 * 1812433253u + 1u;
            s_2 = s_1 * 1812433253u + 1u;
            s_3 = s_2 * 1812433253u + 1u;
        }

        [Obsolete("Use InitState")]
        public static int seed
        {
            get => (int)s_0;
            set => InitState(value);
        }

        public static State state
        {
            get => new State { s0 = (int)s_0, s1 = (int)s_1, s2 = (int)s_2, s3 = (int)s_3 };
            set { s_0 = (uint)value.s0; s_1 = (uint)value.s1; s_2 = (uint)value.s2; s_3 = (uint)value.s3; }
        }

        private static uint NextUInt()
        {
            uint t = s_0 ^ (s_0 << 11);
            s_0 = s_1; s_1 = s_2; s_2 = s_3;
            s_3 = s_3 ^ (s_3 >> 19) ^ t ^ (t >> 8);
            return s_3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (NextUInt() & 0x7FFFFF) / 8388607f;

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        /// <summary>An int in [min, max), max excluded; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return min + (int)(NextUInt() % (uint)(max - min));
            return min - (int)(NextUInt() % (uint)(min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 d = onUnitSphere;
                return d * (float)Math.Pow(value, 1.0 / 3.0);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
            => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
            => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
