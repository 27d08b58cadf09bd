// Stand-in for Unity's UnityEngine.Mathf and UnityEngine.Random: float math helpers, and random
// numbers with Unity's ranges (int maximum excluded, float maximum included).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Floor(float f) => MathF.Floor(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static readonly System.Random s_random = new System.Random();

        /// <summary>An int in [min, max); min when max is not above min.</summary>
        public static int Range(int min, int max) => max > min ? s_random.Next(min, max) : min;

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) =>
            min + (max - min) * (float)(s_random.Next(0, (1 << 24) + 1) / (double)(1 << 24));
    }
}
