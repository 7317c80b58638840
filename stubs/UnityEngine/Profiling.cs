// Stands in for Unity: UnityEngine.Profiling's Profiler; samples are not measured here.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void EndSample() { }
        public static long GetTotalAllocatedMemoryLong() => System.GC.GetTotalMemory(false);
    }
}
