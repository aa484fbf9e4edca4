// Stand-in for the Unity engine (UnityEngine.Profiling.Profiler): sampling calls do nothing; memory queries give a
// rough managed-size figure.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
        /// <summary>
        /// Any live object reports a fixed 64 bytes, unlike Unity, which measures its real memory.
        /// </summary>
        public static long GetRuntimeMemorySizeLong(Object o) { return o == null ? 0 : 64; }
        public static int GetRuntimeMemorySize(Object o) { return (int)GetRuntimeMemorySizeLong(o); }
        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }
        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
        public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
        public static long GetMonoHeapSizeLong() { return GC.GetTotalMemory(false); }
    }
}
