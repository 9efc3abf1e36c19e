using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    /// <summary>
    /// Flashing of a window's caption and taskbar button, to draw the user's attention.
    /// </summary>
    public static class WindowExtensions
    {
        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Flashes caption and taskbar button count times.
        /// </summary>
        public static void FlashWindow(this Window window, uint count)
        {
            Flash(window, FLASHW_ALL, count);
        }

        /// <summary>
        /// Ends a flashing and restores the window's normal look.
        /// </summary>
        public static void StopFlashingWindow(this Window window)
        {
            Flash(window, FLASHW_STOP, 0);
        }

        private static void Flash(Window window, uint flags, uint count)
        {
            var info = new FLASHWINFO
            {
                hwnd = new WindowInteropHelper(window).Handle,
                dwFlags = flags,
                uCount = count,
                dwTimeout = 0
            };
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }
    }
}
