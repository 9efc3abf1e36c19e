using System;
using System.Runtime.InteropServices;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Physical memory figures of the machine, read from psapi's GetPerformanceInfo. Both figures
    /// are in MiB; 0 is returned when the system call fails.
    /// </summary>
    public static class PerformanceInfo
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct PerformanceInformation
        {
            public int Size;
            public IntPtr CommitTotal;
            public IntPtr CommitLimit;
            public IntPtr CommitPeak;
            public IntPtr PhysicalTotal;
            public IntPtr PhysicalAvailable;
            public IntPtr SystemCache;
            public IntPtr KernelTotal;
            public IntPtr KernelPaged;
            public IntPtr KernelNonPaged;
            public IntPtr PageSize;
            public int HandlesCount;
            public int ProcessCount;
            public int ThreadCount;
        }

        [DllImport("psapi.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetPerformanceInfo(out PerformanceInformation performanceInformation, int size);

        private const long BytesInMiB = 1024 * 1024;

        /// <summary>
        /// Physical memory that is free now, in MiB.
        /// </summary>
        public static long GetPhysicalAvailableMemoryInMiB()
        {
            PerformanceInformation info;
            if (!GetPerformanceInfo(out info, Marshal.SizeOf(typeof(PerformanceInformation))))
                return 0;
            // The figures are counted in pages, so they are multiplied by the page size.
            return info.PhysicalAvailable.ToInt64() * info.PageSize.ToInt64() / BytesInMiB;
        }

        /// <summary>
        /// All physical memory of the machine, in MiB.
        /// </summary>
        public static long GetTotalMemoryInMiB()
        {
            PerformanceInformation info;
            if (!GetPerformanceInfo(out info, Marshal.SizeOf(typeof(PerformanceInformation))))
                return 0;
            return info.PhysicalTotal.ToInt64() * info.PageSize.ToInt64() / BytesInMiB;
        }
    }
}
