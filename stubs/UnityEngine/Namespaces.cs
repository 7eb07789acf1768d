// Stand-in for UnityEngine.Profiling (Unity engine): memory figures from the GC and the live
// textures' pixel bytes. UnityEngine.Rendering and UnityEngine.SceneManagement are only imported.
// Not the real engine.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetAllocatedMemoryForGraphicsDriver() => Texture2D.allocatedBytes;
    }
}

namespace UnityEngine.Rendering
{
}

namespace UnityEngine.SceneManagement
{
}
