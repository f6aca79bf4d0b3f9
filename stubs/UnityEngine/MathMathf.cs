// Stand-in for UnityEngine's Mathf and Random (Unity is not available here).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        // Seeds the generator (tests use it for repeatable runs).
        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>
        /// Never returns 1, since NextDouble stays below 1, whereas Unity's Random.value can return
        /// 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();

        // Both ends included, as in Unity.
        public static float Range(float min, float max) => min + (float)Math.Min(1.0, rng.NextDouble() * (1.0 + 1e-7)) * (max - min);

        // max excluded, as in Unity; min when the range is empty.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}
