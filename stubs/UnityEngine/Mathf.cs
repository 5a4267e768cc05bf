// Stand-in for the Unity engine (UnityEngine): Mathf, Random and Color.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = 1.401298E-45f;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);

        /// <summary>1 for zero and positive values, -1 for negative ones (Unity's rule).</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);

        public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        /// <summary>Interpolation with t clamped to 0..1.</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Math.Sign(target - current) * maxDelta;
        }

        public static bool Approximately(float a, float b)
            => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);

        /// <summary>Smooth deterministic 2D gradient noise in 0..1.</summary>
        public static float PerlinNoise(float x, float y)
        {
            // The noise here differs from Unity's PerlinNoise at the same coordinates, and the
            // final clamp keeps it inside 0..1, where Unity's result can fall slightly outside
            // that range.
            int xi = (int)Math.Floor(x);
            int yi = (int)Math.Floor(y);
            float xf = x - xi;
            float yf = y - yi;
            float u = Fade(xf);
            float v = Fade(yf);
            float n00 = Gradient(xi, yi, xf, yf);
            float n10 = Gradient(xi + 1, yi, xf - 1f, yf);
            float n01 = Gradient(xi, yi + 1, xf, yf - 1f);
            float n11 = Gradient(xi + 1, yi + 1, xf - 1f, yf - 1f);
            float nx0 = n00 + (n10 - n00) * u;
            float nx1 = n01 + (n11 - n01) * u;
            float n = nx0 + (nx1 - nx0) * v;
            return Clamp01(0.5f + n * 0.7071f);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        private static float Gradient(int ix, int iy, float dx, float dy)
        {
            uint h = (uint)ix * 0x8da6b343u ^ (uint)iy * 0xd8163841u;
            h ^= h >> 13;
            h *= 0x5bd1e995u;
            h ^= h >> 15;
            double angle = (h & 0xffff) / 65536.0 * 2.0 * Math.PI;
            return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
        }
    }

    /// <summary>The engine's random generator (xorshift128), reseeded by EngineHost.Reset.</summary>
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        static Random()
        {
            // The fixed seed 0 gives the same sequence on every run, unlike Unity, which seeds its
            // generator differently at each launch.
            InitState(0);
        }

        /// <summary>
        /// InitState is internal here, so only the host can reseed, while Unity's Random.InitState
        /// is public for game scripts.
        /// </summary>
        internal static void InitState(int seed)
        {
            uint s = (uint)seed;
            s0 = s = 1812433253u * (s ^ (s >> 30)) + 1u;
            s1 = s = 1812433253u * (s ^ (s >> 30)) + 2u;
            s2 = s = 1812433253u * (s ^ (s >> 30)) + 3u;
            s3 = 1812433253u * (s ^ (s >> 30)) + 4u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A number in 0..1, both ends included.</summary>
        public static float value => (Next() & 0x7fffff) / (float)0x7fffff;

        /// <summary>min inclusive, max exclusive; with max below min the result lies in (max, min].</summary>
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return min + (int)(Next() % (uint)(max - min));
            }
            if (max < min)
            {
                return min - (int)(Next() % (uint)(min - max));
            }
            return min;
        }

        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
    }
}
