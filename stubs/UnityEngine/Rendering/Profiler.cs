// Stand-in for the Unity engine (UnityEngine.Profiling): plain working replacement, not Unity's code.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        // A texture counts width * height * 4 bytes; any other object a small fixed size.
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            if (o == null) return 0;
            Texture t = o as Texture;
            return t != null ? (long)t.width * t.height * 4 : 256;
        }

        public static long GetTotalAllocatedMemoryLong()
        {
            return GC.GetTotalMemory(false);
        }
    }
}
