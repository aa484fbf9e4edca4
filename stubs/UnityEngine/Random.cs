// Stand-in for the Unity engine (UnityEngine.Random): a seedable pseudo-random generator (xorshift128, seeded like the
// engine with InitState/seed). Range(int,int) excludes max; Range(float,float) includes both ends.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Runs xorshift128 over four state words seeded from the tick count or InitState; value
    /// divides the low 23 bits by 8388607, so 0 and 1 can both come out, and the other helpers draw
    /// from it.
    /// </summary>
    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }

        static State s_State = Seeded(Environment.TickCount);
        static int s_Seed;

        static State Seeded(int seed)
        {
            State s;
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1; s_State.s1 = s_State.s2; s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        public static void InitState(int seed) { s_Seed = seed; s_State = Seeded(seed); }
        [Obsolete("Use InitState")]
        public static int seed { get { return s_Seed; } set { InitState(value); } }
        public static State state { get { return s_State; } set { s_State = value; } }

        /// <summary>In [0, 1].</summary>
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return min - (int)(Next() % (uint)(min - max));
            return min + (int)(Next() % (uint)(max - min));
        }

        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector2 insideUnitCircle
        {
            get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        public static Color ColorHSV() { return Color.HSVToRGB(value, value, value); }
    }
}
