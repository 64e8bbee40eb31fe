/*
 * Reads the Mono garbage collector's heap size through a native call into the mono library and
 * returns it as an unsigned 32-bit value.
 */
using System.Runtime.InteropServices;

using UnityEngine;

namespace Syvelix.BravaVo
{
    public class ProfilerUtils
    {
        [DllImport("mono", EntryPoint = "mono_gc_get_heap_size")]
        private static extern long mono_gc_get_heap_size();

        // Constructor
        private ProfilerUtils()
        {
        }

        public static uint GetMonoHeapSize()
        {
            return (uint)mono_gc_get_heap_size();
        }
    }
}
