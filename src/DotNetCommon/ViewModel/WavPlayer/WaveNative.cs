using System;
using System.Runtime.InteropServices;

namespace DotNetCommon.ViewModel.WavPlayer {
    /// <summary>
    /// The winmm waveOut calls the player uses. Every call returns an MMRESULT; the device handle
    /// comes from waveOutOpen and is used by all other calls.
    /// </summary>
    public static class WaveNative {
        private const string WinMM = "winmm.dll";

        /// <summary>
        /// waveOutOpen flag: dwCallback is a function that the driver calls for device messages.
        /// </summary>
        public const int CALLBACK_FUNCTION = 0x00030000;

        /// <summary>
        /// Message sent to the callback when the device has finished with a buffer; dwParam1 then
        /// points to that buffer's header.
        /// </summary>
        public const int WOM_DONE = 0x3BD;

        /// <summary>
        /// The device callback. It runs on a driver thread, so it may only signal: calling any
        /// waveOut function from inside it can deadlock.
        /// </summary>
        public delegate void WaveCallback(IntPtr hWaveOut, int uMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2);

        /// <summary>
        /// The WAVEHDR of one buffer. It must stay at the same address from waveOutPrepareHeader
        /// until waveOutUnprepareHeader, so it is kept in unmanaged memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WaveHdr {
            public IntPtr lpData;
            public int dwBufferLength;
            public int dwBytesRecorded;
            public IntPtr dwUser;
            public int dwFlags;
            public int dwLoops;
            public IntPtr lpNext;
            public IntPtr reserved;
        }

        [DllImport(WinMM)]
        public static extern MMRESULT waveOutOpen(out IntPtr hWaveOut, IntPtr uDeviceID, WaveFormat lpFormat, WaveCallback dwCallback, IntPtr dwInstance, int dwFlags);

        [DllImport(WinMM)]
        public static extern MMRESULT waveOutPrepareHeader(IntPtr hWaveOut, IntPtr lpWaveOutHdr, int uSize);

        [DllImport(WinMM)]
        public static extern MMRESULT waveOutUnprepareHeader(IntPtr hWaveOut, IntPtr lpWaveOutHdr, int uSize);

        [DllImport(WinMM)]
        public static extern MMRESULT waveOutWrite(IntPtr hWaveOut, IntPtr lpWaveOutHdr, int uSize);

        /// <summary>
        /// Stops playback and hands every queued buffer back as done.
        /// </summary>
        [DllImport(WinMM)]
        public static extern MMRESULT waveOutReset(IntPtr hWaveOut);

        [DllImport(WinMM)]
        public static extern MMRESULT waveOutClose(IntPtr hWaveOut);
    }
}
