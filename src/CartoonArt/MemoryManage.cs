using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CartoonArt
{
    /// <summary>
    /// Gives memory back to the system after large pictures.
    /// </summary>
    public static class MemoryManage
    {
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

        /// <summary>
        /// Collects garbage and trims the process's working set.
        /// </summary>
        public static void minimizeMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
        }
    }
}
